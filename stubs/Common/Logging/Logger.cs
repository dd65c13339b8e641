// Stand-in for the maker's shared Common library, which no registry serves: a plain log file writer.
using System;
using System.Diagnostics;
using System.IO;

namespace Common.Logging
{
	/// <summary>
	/// Appends timestamped lines to the file given to Init; does nothing while Init was never called.
	/// </summary>
	public static class Logger
	{
		private static readonly object _lock = new object();
		private static string _path;

		public static void Init(string path)
		{
			_path = path;
			Write("Log started", TraceEventType.Information);
		}

		public static void Write(string message, TraceEventType eventType)
		{
			if (_path == null) return;
			lock (_lock)
			{
				File.AppendAllText(_path, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}: {2}{3}", DateTime.Now, eventType, message, Environment.NewLine));
			}
		}

		public static void Write(Exception exception, TraceEventType eventType)
		{
			Write(exception.ToString(), eventType);
		}
	}
}
