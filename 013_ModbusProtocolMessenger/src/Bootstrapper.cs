/*
 * Fills the container (window manager, snackbar, the log service with its status-line and snackbar loggers, the
 * comm service, the main view model), points IoC and the platform provider at it and shows the main window.
 */
using System.Threading.Tasks;
using Caliburn.Micro;
using ModbusProtocolMessenger.Models;
using ModbusProtocolMessenger.Services;
using ModbusProtocolMessenger.ViewModels;
using Wpf.Ui;

namespace ModbusProtocolMessenger
{
    internal class Bootstrapper
    {
        private readonly SimpleContainer _container = new SimpleContainer();

        public Task StartAsync()
        {
            PlatformProvider.Current = new XamlPlatformProvider();
            IoC.GetInstance = _container.GetInstance;

            var snackbarService = new SnackbarService();
            var messageLogger = new MessageLogger();
            _container.Instance<IWindowManager>(new WindowManager());
            _container.Instance<ISnackbarService>(snackbarService);
            _container.Instance(messageLogger);
            _container.Instance<ILogService>(new LogService(messageLogger, new SnackbarLogger(snackbarService)));
            _container.Singleton<ICommService, CommService>();
            _container.Singleton<MainViewModel>();

            return _container.GetInstance<IWindowManager>().ShowWindowAsync(_container.GetInstance<MainViewModel>());
        }
    }
}
