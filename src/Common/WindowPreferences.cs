using System.Diagnostics;
using System.Windows;
using Common.Logging;
using WordExpander.Properties;

namespace WordExpander.Common
{
    /// <summary>
    /// Keeps a window's position, size and state in the settings.
    /// </summary>
    public class WindowPreferences
    {
        private readonly Window _window;

        public WindowPreferences(Window window)
        {
            _window = window;
        }

        /// <summary>
        /// A width of -1 means nothing is stored yet, and the window keeps its XAML size.
        /// </summary>
        public void Apply()
        {
            if (Settings.Default.WindowWidth > -1)
            {
                _window.WindowStartupLocation = WindowStartupLocation.Manual;
                _window.Left = Settings.Default.WindowLeft;
                _window.Top = Settings.Default.WindowTop;
                _window.Width = Settings.Default.WindowWidth;
                _window.Height = Settings.Default.WindowHeight;
            }

            if (Settings.Default.WindowMaximized)
            {
                _window.WindowState = WindowState.Maximized;
            }
        }

        /// <summary>
        /// RestoreBounds holds the normal size also while the window is minimized or maximized.
        /// </summary>
        public void Save()
        {
            Rect bounds = _window.RestoreBounds;
            if (bounds.IsEmpty)
            {
                return;
            }

            Settings.Default.WindowLeft = bounds.Left;
            Settings.Default.WindowTop = bounds.Top;
            Settings.Default.WindowWidth = bounds.Width;
            Settings.Default.WindowHeight = bounds.Height;
            Settings.Default.WindowMaximized = _window.WindowState == WindowState.Maximized;
        }

        public void WriteDebugStatus()
        {
            Logger.Write(string.Format("Window: Left {0}, Top {1}, Width {2}, Height {3}, State {4}, Visibility {5}",
                _window.Left, _window.Top, _window.Width, _window.Height, _window.WindowState, _window.Visibility), TraceEventType.Verbose);
        }
    }
}
