using System;
using System.Collections.Specialized;
using WordExpander.Properties;

namespace WordExpander.Model
{
	/// <summary>
	/// The recently used data files, newest first, kept in Settings.RecentFiles.
	/// </summary>
	public static class RecentlyUsed
	{
		public static event EventHandler ListUpdated;

		public static void UseNow(string file)
		{
			if (Settings.Default.RecentFiles == null)
			{
				Settings.Default.RecentFiles = new StringCollection();
			}

			Settings.Default.RecentFiles.Remove(file);
			Settings.Default.RecentFiles.Insert(0, file);
			RaiseListUpdated();
		}

		public static void Remove(string file)
		{
			if (Settings.Default.RecentFiles != null)
			{
				Settings.Default.RecentFiles.Remove(file);
			}
			RaiseListUpdated();
		}

		private static void RaiseListUpdated()
		{
			if (ListUpdated != null) ListUpdated(null, EventArgs.Empty);
		}
	}
}
