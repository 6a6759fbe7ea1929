/*
 * Application-wide locator through which views obtain view models. Its constructor registers view
 * model types with the default SimpleIoc container. Its properties resolve instances through the
 * common service locator on every read. The static Cleanup finds the locator stored as the
 * "Locator" resource and cleans up its main view model.
 */
using IOGuide2.ViewModel.ViewModels;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using IOGuide2.Core.Utilities;
using IOGuide2.Managers;
using IOGuide2.Properties;
using IOGuide2.ViewModel.WindowViewModels;

namespace IOGuide2.ViewModel
{
    public class ViewModelLocator : ObservableObject
    {
        /// <summary>
        /// Each read goes through ServiceLocator.Current, which must be set up before any of these
        /// properties is used.
        /// </summary>
        public MainViewModel MainViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<MainViewModel>();
        public UserManualViewModel UserManualViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<UserManualViewModel>();
        public SpecificationViewModel SpecificationViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<SpecificationViewModel>();
        public SerialScanSettingViewModel SerialScanSettingViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<SerialScanSettingViewModel>();
        public SplashScreenWindowViewModel SplashScreenWindowViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<SplashScreenWindowViewModel>();

        public ViewModelLocator()
        {
            // Register only records the type; SimpleIoc creates an instance when it is first
            // requested, not here.
            SimpleIoc.Default.Register<AboutViewModel>();
            SimpleIoc.Default.Register<ToolItemViewModel>();
            SimpleIoc.Default.Register<UpdateHistoryViewModel>();
            SimpleIoc.Default.Register<UpdateConfirmViewModel>();

            SimpleIoc.Default.Register<SerialScanSettingViewModel>();

            // Register for SplashScreenWindowViewModel
            SimpleIoc.Default.Register<SplashScreenWindowViewModel>();

            // Register for ManageExternalToolsViewModel
            SimpleIoc.Default.Register<ManageExternalToolsViewModel>();

            // Register for ImageViewModel
            SimpleIoc.Default.Register<ImageViewModel>();

            // Register for HomePageViewModel
            SimpleIoc.Default.Register<HomepageViewModel>();

            // Register for ParameterViewModel
            SimpleIoc.Default.Register<ParameterViewModel>();

            // Register for AddressMapViewModel
            SimpleIoc.Default.Register<AddressMapViewModel>();

            // Register for ProcessImageViewModel
            SimpleIoc.Default.Register<ProcessImageViewModel>();

            SimpleIoc.Default.Register<LogViewModel>();

            SimpleIoc.Default.Register<NAExplorerViewModel>();
            SimpleIoc.Default.Register<IOExplorerViewModel>();
            SimpleIoc.Default.Register<ProjectExplorerViewModel>();
        }

        public static void Cleanup()
        {
            // When no resource has that key, locator is null and nothing happens. Reading
            // MainViewModel resolves it through the service locator before Cleanup is called.
            var locator = AppManager.This.GetResource<ViewModelLocator>("Locator");
            locator?.MainViewModel?.Cleanup();
        }
    }
}
