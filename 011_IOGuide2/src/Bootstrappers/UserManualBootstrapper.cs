/*
 * Startup and messaging for the user manual window. Construction upgrades the user manual
 * settings, then resolves the view model, sets its title and bookmark, and selects the PDF file by
 * language. A running instance receives further command lines through WM_COPYDATA and only moves
 * to the requested bookmark.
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
    class UserManualBootstrapper : Bootstrapper<UserManualWindow, UserManualCommandLine>
    {
        #region Constant
        private const string Extension = ".pdf";
        private const string Directory = "usermanual";
        #endregion

        #region Property
        UserManualViewModel _viewModel;
        #endregion

        #region Constructors
        public UserManualBootstrapper(
            ProcessCommandLine processCommandLine,
            IEnumerable<string> args) : base(processCommandLine, args) { }
        #endregion

        #region Methods
        protected override void Initialize()
        {
            _viewModel          = ServiceLocator.Current.GetInstance<UserManualViewModel>();
            _viewModel.Title    = ProcessCommandLine.Title;
            _viewModel.Bookmark = CommandLine.Bookmark;
            // Static, so the chosen file is shared by every view model instance; a Language of en
            // gives usermanual/en.pdf.
            UserManualViewModel.UserManualFile = $"{Directory}/{CommandLine.Language}{Extension}";
        }

        protected override void SettingsUpgrade()
        {
            try
            {
                // When settings from an earlier application version are pending, Upgrade brings
                // their values forward.
                if (UserManualSettings.Default.UpgradeRequired)
                    UserManualSettings.Default.Upgrade();
            }
            catch
            {
                // If the upgrade throws, Reload drops the half-applied in-memory values and
                // rereads the saved ones.
                UserManualSettings.Default.Reload();
            }
            finally
            {
                // The flag is cleared and saved whether or not the upgrade worked, so it is
                // attempted at most once.
                UserManualSettings.Default.UpgradeRequired   = false;
                UserManualSettings.Default.Save();
            }
        }

        public override void CleanUp()
            => UserManualSettings.Default.Save();

        public override nint WndProc(nint hWnd, int msg, nint wParam, nint lParam, ref bool handled)
        {
            if (msg == Win32Utility.WM_COPYDATA)
            {
                try
                {
                    var cds         = Win32Utility.GetCopyDataStruct(lParam);
                    var dataMessage = Win32Utility.GetDataMessage(cds);
                    var commandLine = CommandLineUtility.Parse<UserManualCommandLine>(global::CommandLine.UnParserExtensions.SplitArgs(dataMessage, false));

                    // Only the bookmark is applied; a language in the message does not change the
                    // file chosen at startup.
                    _viewModel.Bookmark = commandLine.Bookmark;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                // Marked handled even after an error, so the message is not processed further; the
                // return value is 0 for every message.
                handled = true;
            }
            return 0;
        }
        #endregion
    }
}
