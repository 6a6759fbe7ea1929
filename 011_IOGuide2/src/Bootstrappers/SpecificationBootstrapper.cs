/*
 * Startup and messaging for the specification viewer window. Construction first upgrades the
 * stored specification settings. It then resolves the view model, gives it the title from the
 * process command line and opens the path and fragment parsed from the arguments. Later
 * invocations reach the running window as WM_COPYDATA messages; their text is parsed the same way
 * and opened in the same view model.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using CommandLine;
using CommonServiceLocator;

using IOGuide2.Core.CommandLines;
using IOGuide2.Core.Utilities;

using IOGuide2.View.Windows;
using IOGuide2.ViewModel.WindowViewModels;
using IOGuide2.Properties;
using IOGuide2.Utilities;

namespace IOGuide2.Bootstrappers
{
    class SpecificationBootstrapper : Bootstrapper<SpecificationWindow, SpecificationCommandLine>
    {
        #region Property
        SpecificationViewModel _viewModel;
        #endregion

        #region Constructors
        public SpecificationBootstrapper(
            ProcessCommandLine processCommandLine,
            IEnumerable<string> args) : base(processCommandLine, args) { }
        #endregion

        #region Methods
        protected override void Initialize()
        {
            _viewModel              = ServiceLocator.Current.GetInstance<SpecificationViewModel>();
            _viewModel.DefaultTitle = ProcessCommandLine.Title;

            _viewModel.Open(CommandLine.Path, CommandLine.Fragment);
        }

        protected override void SettingsUpgrade()
        {
            try
            {
                // Upgrade copies settings saved by a previous application version; the flag keeps
                // this from repeating on every start.
                if (SpecificationSettings.Default.UpgradeRequired)
                    SpecificationSettings.Default.Upgrade();
            }
            catch
            {
                // On failure, Reload discards the partly upgraded in-memory values and reads the
                // stored ones again.
                SpecificationSettings.Default.Reload();
            }
            finally
            {
                // Cleared and saved in every case, so a failing upgrade is not retried on the next
                // start.
                SpecificationSettings.Default.UpgradeRequired   = false;
                SpecificationSettings.Default.Save();
            }
        }

        public override void CleanUp()
            => SpecificationSettings.Default.Save();

        public override nint WndProc(nint hWnd, int msg, nint wParam, nint lParam, ref bool handled)
        {
            if (msg == Win32Utility.WM_COPYDATA)
            {
                try
                {
                    var data        = Win32Utility.GetCopyDataStruct(lParam);
                    var dataMessage = Win32Utility.GetDataMessage(data);
                    // The message text is split into arguments like a command line and parsed with
                    // the same rules as the startup arguments.
                    var commandLine = CommandLineUtility.Parse<SpecificationCommandLine>(global::CommandLine.UnParserExtensions.SplitArgs(dataMessage, false));

                    _viewModel.Open(commandLine.Path, commandLine.Fragment);
                }
                catch (Exception ex)
                {
                    // Errors are shown to the user instead of escaping the window procedure.
                    MessageBox.Show(ex.Message);
                }
                // Set even when opening failed, so WM_COPYDATA never reaches default handling;
                // other messages leave handled false and return 0.
                handled = true;
            }
            return 0;
        }
        #endregion
    }
}
