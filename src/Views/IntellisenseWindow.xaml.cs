using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Common.Keyboard;
using Common.WindowsInput;
using WordExpander.Keyboard;
using WordExpander.Model;
using WordExpander.Properties;
using WordExpander.ViewModels;

namespace WordExpander.Views
{
    /// <summary>
    /// The list of matching phrases, shown topmost and without focus near the caret of the program
    /// the user types in. It owns the keyboard hook and hands every key to the view model.
    /// </summary>
    public partial class IntellisenseWindow
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left, Top, Right, Bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct GUITHREADINFO
        {
            public int cbSize;
            public int flags;
            public IntPtr hwndActive, hwndFocus, hwndCapture, hwndMenuOwner, hwndMoveSize, hwndCaret;
            public RECT rcCaret;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int X, Y;
        }

        [DllImport("user32.dll")]
        private static extern bool GetGUIThreadInfo(uint threadId, ref GUITHREADINFO info);

        [DllImport("user32.dll")]
        private static extern bool ClientToScreen(IntPtr hWnd, ref POINT point);

        private readonly IntellisenseViewModel _viewModel;
        private readonly KeyboardHook _keyboardHook = new KeyboardHook();

        public IntellisenseWindow(IntellisenseViewModel viewModel)
        {
            InitializeComponent();
            DataContext = _viewModel = viewModel;

            _viewModel.PropertyChanged += ViewModel_PropertyChanged;
            // The replacement sends input, so it runs after the hook callback has returned.
            _viewModel.ReplaceWord = (word, text) => Dispatcher.BeginInvoke(new Action(() => ReplaceWord(word, text)));
            ApplicationFocusHandler.FocusChanged += (s, e) => _viewModel.EndWord();

            _keyboardHook.KeyDown += (s, e) => e.Handled = _viewModel.KeyDown(e.Key, e.Character);
            _keyboardHook.Hook();
            Closed += (s, e) => _keyboardHook.Dispose();
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Matches") return;

            if (_viewModel.Matches.Count == 0)
            {
                Hide();
                return;
            }

            MoveToCaret();
            Show();
        }

        /// <summary>
        /// Places the window below the caret of the foreground window, or below the mouse pointer
        /// where that window shows no caret.
        /// </summary>
        private void MoveToCaret()
        {
            var info = new GUITHREADINFO { cbSize = Marshal.SizeOf(typeof(GUITHREADINFO)) };
            var point = new POINT();
            if (GetGUIThreadInfo(0, ref info) && info.hwndCaret != IntPtr.Zero)
            {
                point.X = info.rcCaret.Left;
                point.Y = info.rcCaret.Bottom;
                ClientToScreen(info.hwndCaret, ref point);
            }
            else
            {
                point.X = System.Windows.Forms.Cursor.Position.X;
                point.Y = System.Windows.Forms.Cursor.Position.Y + 16;
            }

            var fromDevice = System.Windows.PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice;
            var position = fromDevice.Transform(new System.Windows.Point(point.X, point.Y));
            Left = position.X;
            Top = position.Y;
        }

        /// <summary>
        /// Erases the typed word with Backspace presses and types the text, with detection off
        /// meanwhile, as LibraryViewModel.ExecuteItem does.
        /// </summary>
        private static void ReplaceWord(string word, string text)
        {
            var detectionActive = Settings.Default.DetectionActive;
            try
            {
                Settings.Default.DetectionActive = false;
                for (int i = 0; i < word.Length; i++)
                {
                    InputSimulator.SimulateKeyPress(VirtualKeyCode.BACK);
                }
                PhraseReplacement.ExecutePhrase(text);
            }
            finally
            {
                Settings.Default.DetectionActive = detectionActive;
            }
        }
    }
}
