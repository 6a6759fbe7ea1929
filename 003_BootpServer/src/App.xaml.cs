/*
 * Sets the title from a resource string, starts the bootstrapper, reports UI-thread exceptions in
 * an error box instead of crashing, and saves user settings on exit.
 */
using System.Windows;
using System.Windows.Threading;
using BootpServer.Properties;
using BootpServer.Utilities;

namespace BootpServer
{
    public partial class App
    {
        static App()
        {
            Title = "Evnedor " + BootpServer.Properties.Resources.Title;
        }

        public App()
        {
            Dispatcher.UnhandledException += OnUnhandledException;
            Dispatcher.UnhandledExceptionFilter += OnUnhandledExceptionFilter;
        }

        public static string Title { get; }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            new AppBootstrapper().Start();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Persists user-scoped values changed during the session, such as the main window
            // size.
            Settings.Default.Save();
            base.OnExit(e);
        }

        private static void OnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            MessageBoxUtility.ShowError("Unhandled exception has occurred!\n" + e.Exception.Message);
            // Marking it handled keeps the application running after the message.
            e.Handled = true;
        }

        private static void OnUnhandledExceptionFilter(object sender, DispatcherUnhandledExceptionFilterEventArgs e)
        {
            e.RequestCatch = true;
        }
    }
}
