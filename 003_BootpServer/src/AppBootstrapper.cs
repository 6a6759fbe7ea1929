/*
 * Started by App on start-up: fills the Caliburn.Micro container (window manager, snackbar service,
 * view models), points IoC at it, sets the WPF platform provider, loads the network adapters and
 * shows MainView.
 */
using BootpServer.Managers;
using BootpServer.ViewModels;
using Caliburn.Micro;
using Wpf.Ui;

namespace BootpServer
{
	public class AppBootstrapper
	{
		private readonly SimpleContainer _container = new SimpleContainer();

		public AppBootstrapper()
		{
			_container.Singleton<IWindowManager, WindowManager>();
			_container.Singleton<ISnackbarService, SnackbarService>();
			_container.PerRequest<MainViewModel>();
			_container.PerRequest<AboutViewModel>();
			IoC.GetInstance = _container.GetInstance;
		}

		public void Start()
		{
			PlatformProvider.Current = new XamlPlatformProvider();
			BootpManager.This.Update();
			IoC.Get<IWindowManager>().ShowWindowAsync(IoC.Get<MainViewModel>());
		}
	}
}
