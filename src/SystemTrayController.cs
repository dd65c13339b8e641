using System;
using System.Windows.Forms;
using WordExpander.Properties;

namespace WordExpander
{
    /// <summary>
    /// The icon in the system tray: a click on it or on its balloon tip shows the main window, its
    /// menu opens the window or ends the program.
    /// </summary>
    public class SystemTrayController : IDisposable
    {
        public SystemTrayController(MainWindow window)
        {
            Icon = new NotifyIcon
            {
                Icon = Resources.wordexpander,
                Text = "WordExpander",
                Visible = true,
                ContextMenuStrip = new ContextMenuStrip()
            };
            Icon.ContextMenuStrip.Items.Add("Open", null, (s, e) => window.ShowWindow());
            Icon.ContextMenuStrip.Items.Add("Exit", null, (s, e) => window.RealShutdown());
            Icon.MouseClick += (s, e) =>
            {
                if (e.Button == MouseButtons.Left) window.ShowWindow();
            };
            Icon.BalloonTipClicked += (s, e) => window.ShowWindow();
        }

        public NotifyIcon Icon { get; private set; }

        public void Dispose()
        {
            Icon.Visible = false;
            Icon.Dispose();
        }
    }
}
