/*
 * Starts the messenger through its bootstrapper and reports UI-thread exceptions in an error box instead of
 * crashing.
 */
using System.Windows;
using System.Windows.Threading;

namespace ModbusProtocolMessenger
{
    public partial class App
    {
        public App()
        {
            Dispatcher.UnhandledException += OnUnhandledException;
        }

        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            await new Bootstrapper().StartAsync();
        }

        private static void OnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            MessageBox.Show("Unhandled exception has occurred!\n" + e.Exception.Message, "Modbus Protocol Messenger", MessageBoxButton.OK, MessageBoxImage.Error);
            // Marking it handled keeps the application running after the message.
            e.Handled = true;
        }
    }
}
