// Stand-in for the maker's shared Common library, which no registry serves: CSV import and export through CsvHelper.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CsvHelper;
using CsvHelper.Configuration;

namespace Common.Csv
{
	public static class CsvUtils
	{
		/// <summary>
		/// Reads a row an item, setting the properties named by the columns from the fields at their
		/// positions; fields past the columns are ignored.
		/// </summary>
		public static IEnumerable<T> Import<T>(string fileName, CsvSettings settings) where T : new()
		{
			var items = new List<T>();
			var configuration = new CsvConfiguration(CultureInfo.InvariantCulture) { HasHeaderRecord = false, MissingFieldFound = null, BadDataFound = null };
			using (var reader = new CsvReader(new StreamReader(fileName), configuration))
			{
				if (settings.FirstRowIsHeader)
				{
					reader.Read();
				}

				while (reader.Read())
				{
					var item = new T();
					for (int i = 0; i < settings.Columns.Length && i < reader.Parser.Count; i++)
					{
						typeof(T).GetProperty(settings.Columns[i]).SetValue(item, reader.GetField(i));
					}
					items.Add(item);
				}
			}

			return items;
		}

		/// <summary>
		/// Writes the columns' properties a row an item, the header first when FirstRowIsHeader;
		/// every field is followed by a comma.
		/// </summary>
		public static void Export<T>(IEnumerable<T> items, string fileName, CsvSettings settings)
		{
			using (var writer = new CsvWriter(new StreamWriter(fileName), CultureInfo.InvariantCulture))
			{
				if (settings.FirstRowIsHeader)
				{
					WriteRow(writer, settings.Columns);
				}

				foreach (var item in items)
				{
					WriteRow(writer, settings.Columns.Select(c => typeof(T).GetProperty(c).GetValue(item)));
				}
			}
		}

		private static void WriteRow(CsvWriter writer, IEnumerable<object> fields)
		{
			foreach (var field in fields)
			{
				writer.WriteField(field);
			}
			writer.WriteField(string.Empty);
			writer.NextRecord();
		}
	}
}
