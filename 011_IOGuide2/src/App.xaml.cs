/*
 * Registers the windows and their view models in SimpleIoc, and makes SimpleIoc the provider
 * behind ServiceLocator. It then parses the command line, picks one bootstrapper for the process
 * type, awaits its loading and only then runs it. On exit the bootstrapper gets to clean up.
 */
using System.Windows;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using IOGuide2.Bootstrappers;
using IOGuide2.Core.CommandLines;
using IOGuide2.Core.Models;
using IOGuide2.Utilities;
using IOGuide2.View.Windows;
using IOGuide2.ViewModel.WindowViewModels;

namespace IOGuide2
{
    /// <summary>
    /// Start of the three process types of IOGuide2.exe: the main program, the user-manual viewer and the
    /// specification viewer, chosen by --ProcessType (absent: the main program).
    /// </summary>
    public partial class App : Application
    {
        private IBootstrapper _bootstrapper;

        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // The locator provider is set before anything is resolved, so lookups through
            // ServiceLocator reach SimpleIoc.Default.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            SimpleIoc.Default.Register<MainWindow>();
            SimpleIoc.Default.Register<MainViewModel>();
            SimpleIoc.Default.Register<UserManualWindow>();
            SimpleIoc.Default.Register<UserManualViewModel>();
            SimpleIoc.Default.Register<SpecificationWindow>();
            SimpleIoc.Default.Register<SpecificationViewModel>();

            var processCommandLine = CommandLineUtility.Parse<ProcessCommandLine>(e.Args);
            _bootstrapper = processCommandLine.ProcessType switch
            {
                ProcessType.UserManual => new UserManualBootstrapper(processCommandLine, e.Args),
                ProcessType.Specification => new SpecificationBootstrapper(processCommandLine, e.Args),
                _ => new IOGuide2Bootstrapper(processCommandLine, e.Args),
            };

            // OnStartup is async void, so WPF carries on once this await starts; Run is only
            // called after loading has finished.
            await _bootstrapper.LoadAsync();
            _bootstrapper.Run(this);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // The bootstrapper is null if exit comes before it was assigned, so cleanup is skipped
            // then.
            _bootstrapper?.CleanUp();
            base.OnExit(e);
        }
    }
}
