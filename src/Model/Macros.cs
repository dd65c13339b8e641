using System;
using System.Text.RegularExpressions;

namespace WordExpander.Model
{
	/// <summary>
	/// The placeholders that PhraseDetailView inserts into a phrase.
	/// </summary>
	public static class Macros
	{
		private const string Date = "{#date#}";
		private const string Time = "{#time#}";
		private const string Cursor = "{#cursor#}";

		/// <summary>
		/// Puts today's date and the time of now in place of their placeholders.
		/// </summary>
		public static string ReplacePlaceholder(string text)
		{
			DateTime now = DateTime.Now;
			return text.Replace(Date, now.ToShortDateString()).Replace(Time, now.ToShortTimeString());
		}

		/// <summary>
		/// Removes the cursor placeholder and returns where it stood, -1 when there is none.
		/// </summary>
		public static int GetIndexOfCursorMacroAndRemovePlaceholder(ref string text)
		{
			int index = text.IndexOf(Cursor, StringComparison.Ordinal);
			if (index != -1)
			{
				text = text.Remove(index, Cursor.Length);
			}
			return index;
		}

		/// <summary>
		/// Removes every placeholder.
		/// </summary>
		public static string RemovePlaceholder(string text)
		{
			return Regex.Replace(text, @"\{#.*?#\}", string.Empty);
		}
	}
}
