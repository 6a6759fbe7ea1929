/*
 * Start of AutoUpdater.exe, which IOGuide2 copies to a temporary folder and starts with an
 * AutoUpdaterCommandLine. It sets the language and the log file from that command line, shows the
 * progress window and runs the update off the UI thread; IOGuide2 is relaunched by the update
 * itself, and the exit code tells whether anything escaped it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using AutoUpdater.Client.Managers;
using AutoUpdater.Client.Model;
using AutoUpdater.Client.Utilities;
using AutoUpdater.Client.ViewModels;
using AutoUpdater.Client.Views;
using CommandLine;
using CommandLine.Text;
using IOGuide2.AppResources;
using IOGuide2.AutoUpdater.Common;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;

namespace AutoUpdater.Client
{
    public partial class App
    {
        private static readonly ILog s_logger = LogManager.GetLogger(typeof(App));

        public static string Title { get; } = AppResource.AUTO_UPDATER_APP_NAME;

        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var result = Parser.Default.ParseArguments<AutoUpdaterCommandLine>(e.Args);
            if (!(result is Parsed<AutoUpdaterCommandLine> parsed))
            {
                MessageBoxUtility.ShowError(s_logger, HelpText.AutoBuild(result).ToString(), null);
                Shutdown(ExitCodes.ERROR);
                return;
            }

            var commandLine = parsed.Value;
            ConfigureLog(commandLine.LogPath);
            if (!string.IsNullOrEmpty(commandLine.CultureName))
            {
                LocalizationManager.This.Culture = new CultureInfo(commandLine.CultureName);
            }

            var cancelTokenSource = new CancellationTokenSource();
            var viewModel = new MainWindowViewModel(cancelTokenSource);
            this.MainWindow = new MainWindow { DataContext = viewModel };
            // The window stays until the update, including a restore, has ended; closing it asks
            // for a cancel while one is allowed.
            this.MainWindow.Closing += (sender, args) =>
            {
                args.Cancel = true;
                if (viewModel.IsCancellable)
                {
                    cancelTokenSource.Cancel();
                }
            };
            this.MainWindow.Show();

            int exitCode = ExitCodes.NO_ERROR;
            try
            {
                await Task.Run(() => new Updater(commandLine).UpdateAsync(cancelTokenSource.Token));
            }
            catch (Exception ex)
            {
                MessageBoxUtility.ShowError(s_logger, MessageBoxUtility.GetMessageWithInnerException(ex), ex);
                exitCode = ExitCodes.ERROR;
            }

            Shutdown(exitCode);
        }

        private static void ConfigureLog(string logPath)
        {
            var appender = new FileAppender
            {
                File = Path.Combine(logPath, AppResource.AUTO_UPDATER_APP_NAME + ".log"),
                AppendToFile = true,
                Layout = new PatternLayout("%date %-5level %logger - %message%newline%exception")
            };
            appender.ActivateOptions();
            BasicConfigurator.Configure(appender);
        }
    }
}
