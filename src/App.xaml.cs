/*
 * Sets up the per-user data folder, turns on file logging when Alt is held at launch, and hands
 * control to an already running copy of the same executable before shutting down. It then carries
 * settings over from a previous install and logs the start. On exit it records the first-start
 * time once and saves the settings. Unhandled UI-thread exceptions are logged as critical and
 * swallowed so the application keeps running.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using Common.WindowsInput;
using WordExpander.Common;
using WordExpander.Properties;

namespace WordExpander
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        /// <summary>
        /// Filled by InitLocalAppPath as the constructor's first step, before the log path below
        /// reads it.
        /// </summary>
        public static String LocalAppDataPath { get; private set; }
        public App()
        {
            InitLocalAppPath();
            DispatcherUnhandledException += App_DispatcherUnhandledException;
            Exit += App_Exit;
            
            // Holding Alt while launching creates WordExpander.log in the app data folder; without
            // Alt, Logger.Init is not called here.
            if (InputSimulator.IsKeyDown(VirtualKeyCode.MENU))
            {
                var logPath = LocalAppDataPath + "\\" + "WordExpander.log";
                global::Common.Logging.Logger.Init(logPath);
            }

            // A true result means the other instance has already been shown and activated;
            // Shutdown is requested, but the rest of the constructor still runs.
            if (CheckSingleInstanceApp())
            {
                global::Common.Logging.Logger.Write("WordExpander allready running... Terminate this process", TraceEventType.Information);
                Current.Shutdown();
            }

            //
            // By default the application settings will be lost when installing a new version.
            //
            if (Settings.Default.NeedUpgrade)
            {
                // Clearing the flag after Upgrade stops later starts from importing again; the
                // cleared value is persisted by the Save in App_Exit.
                Settings.Default.Upgrade();
                Settings.Default.NeedUpgrade = false;
            }

            global::Common.Logging.Logger.Write("---------------------------------------------", TraceEventType.Information);
            global::Common.Logging.Logger.Write("WordExpander started...", TraceEventType.Information);
        }

        private void App_Exit(object sender, ExitEventArgs e)
        {
            // The first-start timestamp is taken when the first session ends, and only once,
            // because FirstStartup is cleared in the same step.
            if (Settings.Default.FirstStartup)
            {
                Settings.Default.FirstStartTimeStamp = DateTime.Now;
                Settings.Default.FirstStartup = false;
            }

            Settings.Default.Save();
        }

        private static void HandleRunningInstance(Process instance)
        {
            // Shows the other instance's main window, then brings it to the foreground.
            global::Common.Hooks.WindowApi.ShowWindowAsync(instance.MainWindowHandle, 1);
            global::Common.Hooks.WindowApi.SetForegroundWindow(instance.MainWindowHandle);
        }

        void InitLocalAppPath()
        {
            try
            {
                var localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                var localAppDir = new DirectoryInfo(localAppData + "\\WordExpander");
                if(!localAppDir.Exists)
                {
                    localAppDir.Create();
                }

                LocalAppDataPath = localAppDir.FullName;
            }
            catch (Exception)
            {
                // If the subfolder cannot be found or created, the root local app data folder is
                // used so the path is not left unset.
                LocalAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            }
        }

        private static bool CheckSingleInstanceApp()
        {
            var currentProcess = Process.GetCurrentProcess();
            // Takes the first process with the same name and executable path as this one,
            // excluding this process itself.
            var runningProcess = (from process in Process.GetProcessesByName(currentProcess.ProcessName)
                                  where
                                    process.Id != currentProcess.Id &&
                                    Assembly.GetExecutingAssembly().Location.
                                      Replace("/", "\\") == process.MainModule.FileName
                                  select process).FirstOrDefault();
            // The path comparison above is an exact, case-sensitive string match after forward
            // slashes in this assembly's location become backslashes.
            if (runningProcess != null)
            {
                HandleRunningInstance(runningProcess);
                return true;
            }

            return false;
        }

        void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            global::Common.Logging.Logger.Write(e.Exception, TraceEventType.Critical);
            // Marking it handled keeps WPF from ending the application; the exception is only
            // logged.
            e.Handled = true;
        }
    }
}
