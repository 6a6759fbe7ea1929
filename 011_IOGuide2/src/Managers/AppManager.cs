/*
 * Singleton that holds the program's and the data's versions, looks up WPF resources, and opens
 * every dialog, splash window and message box. Services are resolved from SimpleIoc on each use.
 * Most dialogs follow one pattern: build a view model, show it modally through IDialogService, and
 * read results from the view model only when ShowDialog returns true. Splash windows do their work
 * while open; afterwards the view model's task or outcome is read. File-system and process
 * failures are logged through LogService and shown in a message box rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Common.SolmetorParam;
using Common.Vendor;
using GalaSoft.MvvmLight.Ioc;
using IOGuide2.AppResources;
using IOGuide2.AutoUpdater.Common.Model;
using IOGuide2.AutoUpdater.Common.Utilities;
using IOGuide2.Core.CommandLines;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using IOGuide2.Core.Utilities;
using IOGuide2.Models;
using IOGuide2.Services;
using IOGuide2.Utilities;
using IOGuide2.ViewModel;
using IOGuide2.ViewModel.Components;
using IOGuide2.ViewModel.ViewModels;
using Microsoft.Win32;
using WinForms = System.Windows.Forms;

namespace IOGuide2.Managers
{
    /// <summary>
    /// The program's versions and resources, and every dialog, question and notice it shows.
    /// </summary>
    internal class AppManager : SingletonBase<AppManager>
    {
        /// <summary>
        /// Cache for DataReleaseNotes, filled on first read.
        /// </summary>
        private ReleaseNotes _dataReleaseNotes;

        /// <summary>
        /// Resolved on every access, so the service has to be registered before the first dialog is
        /// opened.
        /// </summary>
        private IDialogService DialogService => SimpleIoc.Default.GetInstance<IDialogService>();

        private ISettingsService SettingsService => SimpleIoc.Default.GetInstance<ISettingsService>();

        /// <summary>
        /// Taken from this assembly's version attribute.
        /// </summary>
        public Version AppVersion => typeof(AppManager).Assembly.GetName().Version;

        public ReleaseNotes AppReleaseNotes => AppData.ReleaseNotes;

        /// <summary>
        /// The release notes of the installed data (the Data\Version file), or the default ones when it can't be read.
        /// </summary>
        public ReleaseNotes DataReleaseNotes
        {
            get
            {
                // Once filled, including with the fallback, the cache is never reloaded, so a
                // failed read is not retried during this run.
                if (_dataReleaseNotes is null)
                {
                    try
                    {
                        _dataReleaseNotes = DataUtility.GetDataReleaseNotes(Path.Combine(PathUtility.DataDirectory, AppResource.DATA_VERSION_FILE_NAME));
                    }
                    catch (Exception ex)
                    {
                        // The fallback is stored before logging, so DataVersion still has a value
                        // after a failure.
                        _dataReleaseNotes = DataUtility.DefaultReleaseNotes;
                        LogService.This.AddLogWithException(AppCode.DataVersionLoadFailed, ex);
                    }
                }
                return _dataReleaseNotes;
            }
        }

        /// <summary>
        /// Reading this triggers the lazy load of DataReleaseNotes.
        /// </summary>
        public Version DataVersion => DataReleaseNotes.LatestVersion;

        public string Copyright => VendorInformation.Copyright;

        /// <summary>
        /// Private so no other code can create an instance.
        /// </summary>
        private AppManager() { }

        #region Resources
        /// <summary>
        /// Returns null when there is no current Application, the key is not found, or the resource
        /// is not a T.
        /// </summary>
        public T GetResource<T>(string key) where T : class => Application.Current?.TryFindResource(key) as T;

        /// <summary>
        /// A null key gives null without a lookup.
        /// </summary>
        public ImageSource GetImageResource(string key) => key is null ? null : GetResource<ImageSource>(key);
        #endregion

        #region Dialogs
        public Project OpenNewProjectWindow()
        {
            var viewModel = new NewProjectViewModel();
            // A Project is created only on OK; cancel or close gives null.
            return DialogService.ShowDialog(viewModel) == true ? new Project(viewModel.FilePath) : null;
        }

        public string OpenRenameWindow(string currentName)
        {
            var viewModel = new RenameViewModel(currentName);
            return DialogService.ShowDialog(viewModel) == true ? viewModel.NewName : null;
        }

        public SolmetorNA OpenAddNAWindow()
        {
            var viewModel = new AddNAViewModel();
            try
            {
                // The finally block runs CleanUp whether the dialog is accepted, cancelled, or
                // GetNetworkAdapterToAdd throws.
                return DialogService.ShowDialog(viewModel) == true ? viewModel.GetNetworkAdapterToAdd() : null;
            }
            finally
            {
                viewModel.CleanUp();
            }
        }

        public void OpenAddIOWindow(SolmetorNA na) => DialogService.ShowDialog(new AddIOViewModel(na));

        public void OpenAboutWindow() => DialogService.ShowDialog(SimpleIoc.Default.GetInstance<AboutViewModel>());

        public void OpenUpdateHistoryWindow(UpdateType? updateType = null)
        {
            // The view model comes from the container rather than being built new; when no update
            // type is given, its SelectedTabItem is left as it is.
            var viewModel = SimpleIoc.Default.GetInstance<UpdateHistoryViewModel>();
            if (updateType == UpdateType.App)
            {
                viewModel.SelectedTabItem = viewModel.AppTabItem;
            }
            else if (updateType == UpdateType.Data)
            {
                viewModel.SelectedTabItem = viewModel.DataTabItem;
            }
            DialogService.ShowDialog(viewModel);
        }

        public bool OpenUpdateConfirmWindow(ReleaseNoteManifest releaseNoteManifest)
        {
            var viewModel = SimpleIoc.Default.GetInstance<UpdateConfirmViewModel>();
            // The manifest is set before showing, so the dialog opens with it.
            viewModel.SetReleaseNoteManifest(releaseNoteManifest);
            return DialogService.ShowDialog(viewModel) == true;
        }

        public void OpenUserManualWindow(string bookmark = null)
        {
            var commandLine = new UserManualCommandLine(LanguageManager.This.LanguageName, bookmark);
            // The manual runs as a separate process of type UserManual, with the current language
            // and optional bookmark on its command line and the localized menu header as its
            // title.
            SimpleIoc.Default.GetInstance<IProcessService>().Start(ProcessType.UserManual, LanguageManager.This.UI["Menu.Help.UserManual.Header"], commandLine);
        }

        public void OpenEditablePropertyWindow(ISolmetorModel model)
        {
            // A null model is ignored.
            if (model is not null)
            {
                DialogService.ShowDialog(new PropertyViewModel(model, true));
            }
        }

        public bool? OpenPropertyWindow(ISolmetorModel model)
            => model is null ? null : DialogService.ShowDialog(new PropertyViewModel(model, false));

        public bool? OpenPropertyWindow(IPropertyTreeModel treeModel) => DialogService.ShowDialog(new PropertyViewModel(treeModel));

        public void OpenValidationCheckWindow(ISolmetorModel target) => DialogService.ShowDialog(new ValidationCheckViewModel(target));

        public void OpenOnlineComparisonWindow(ISolmetorModel target) => DialogService.ShowDialog(new OnlineComparisonViewModel(target));

        public void OpenAutoScanWindow(Project project) => DialogService.ShowDialog(new AutoScanViewModel(project));

        public void OpenInquiryWindow(ISolmetorModel target)
        {
            // Only a Project or SolmetorNA has inquiry items; any other target gets an empty list.
            var items = target switch
            {
                Project project => SolutionManager.This.GetInquiryItems(project),
                SolmetorNA na => SolutionManager.This.GetInquiryItems(na),
                _ => new List<InquiryItem>(),
            };
            DialogService.ShowDialog(new InquiryViewModel(target, items));
        }

        /// <summary>
        /// Edits a copy of the settings; OK puts the copy in force and saves it.
        /// </summary>
        public void OpenSettingsWindow()
        {
            var viewModel = new SettingsViewModel(SettingsService.Settings);
            if (DialogService.ShowDialog(viewModel) == true)
            {
                // The copy is put in force before saving, so the saved file matches the settings
                // in use; cancel leaves both untouched.
                SettingsService.Update(viewModel.Settings);
                SettingsService.Save();
            }
        }

        public void OpenExternalToolManagementWindow() => DialogService.ShowDialog(SimpleIoc.Default.GetInstance<ManageExternalToolsViewModel>());

        public void OpenComponentView(IComponentViewModel componentViewModel)
        {
            // The splash view model runs the component's initialization while the window is open.
            var viewModel = new OpenComponentSplashViewModel(componentViewModel, componentViewModel.Component.NA);
            DialogService.ShowDialog(viewModel);
            // An initialization failure is only logged, not rethrown, so the caller carries on
            // either way.
            if (viewModel.InitializeException is not null)
            {
                LogService.This.AddLog(viewModel.InitializeException);
            }
        }

        public bool? OpenScopeSettingWindow(string title, SolmetorNA na)
        {
            var viewModel = new ScopeSettingViewModel(title, na);
            // Cancel gives null, and OK gives the IO choice, so the caller can tell apart cancel,
            // true and false.
            return DialogService.ShowDialog(viewModel) == true ? viewModel.IsIOChecked : null;
        }

        public SerialSetting OpenSerialSettingWindow(SerialSetting serialSetting)
        {
            var viewModel = new SerialSettingViewModel(serialSetting);
            // Unlike the other dialogs, cancel returns the setting that was passed in rather than
            // null.
            return DialogService.ShowDialog(viewModel) == true ? viewModel.SerialSetting : serialSetting;
        }

        public IPAddress OpenChangeIPAddressWindow(IPAddress currentIP)
        {
            var viewModel = new ChangeIPAddressViewModel(currentIP);
            // On OK the entered text is parsed into an IPAddress; cancel gives null.
            return DialogService.ShowDialog(viewModel) == true ? IPAddress.Parse(viewModel.NewIP) : null;
        }

        public void OpenStackTraceWindow(SolmetorLog log) => DialogService.ShowDialog(new StackTraceViewModel(log.StackTrace));

        public string OpenFolderDialog(string title, string path)
        {
            // The dialog is disposed when the method returns; cancel gives null.
            using var dialog = new WinForms.FolderBrowserDialog { Description = title, SelectedPath = path };
            return dialog.ShowDialog() == WinForms.DialogResult.OK ? dialog.SelectedPath : null;
        }

        public string OpenDocumentSaveFileDialog(IDocumentService documentService, string name)
        {
            // The file filter comes from the document service, and the file name is preset.
            var dialog = new SaveFileDialog { Filter = documentService.FileFilter, FileName = name };
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        /// <summary>
        /// Opens a folder in the file explorer, creating it first when asked.
        /// </summary>
        public void OpenFolder(string path, bool create)
        {
            try
            {
                if (create)
                {
                    // CreateDirectory also creates missing parent folders and does nothing if the
                    // folder already exists.
                    Directory.CreateDirectory(path);
                }
                // The path is quoted so that paths with spaces reach explorer as one argument.
                Process.Start("explorer.exe", $"\"{path}\"");
            }
            catch (Exception ex)
            {
                // A failure in either creating or opening is logged with the path and shown, not
                // thrown.
                LogService.This.AddLogWithException(AppCode.OpenFolderFailed, ex, path);
                MessageBoxUtility.Show(AppCode.OpenFolderFailed, MessageBoxButton.OK, path);
            }
        }

        /// <summary>
        /// Opens a file or starts a program the way the shell does.
        /// </summary>
        public object ProcessStart(string path)
        {
            try
            {
                // UseShellExecute lets a document open in its associated program. The started
                // Process is returned, which can be null when no new process is started.
                return Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                LogService.This.AddLogWithException(AppCode.ExecuteFailed, ex, path);
                MessageBoxUtility.Show(AppCode.ExecuteFailed, MessageBoxButton.OK, path);
                // Failures return null after the log and the message box.
                return null;
            }
        }
        #endregion

        #region Splash windows
        public void OpenDocumentSplashWindow(IDocumentService documentService, Project project, string path)
            => DialogService.ShowDialog(new DocumentSplashViewModel(documentService, project, path));

        public void OpenProcessImageDownloadSplashWindow(SolmetorNA na) => DialogService.ShowDialog(new ProcessImageDownloadSplashViewModel(na));

        public void OpenProcessImageUploadSplashWindow(SolmetorNA na) => DialogService.ShowDialog(new ProcessImageUploadSplashViewModel(na));

        public void OpenProcessImageCopyOnlineValueSplashWindow(SolmetorNA na) => DialogService.ShowDialog(new ProcessImageCopyOnlineValueSplashViewModel(na));

        public void OpenParameterDownloadSplashWindow(ISolmetorModule module, bool withIO) => DialogService.ShowDialog(new ParameterDownloadSplashViewModel(module, withIO));

        public void OpenParameterUploadSplashWindow(ISolmetorModule module, bool withIO) => DialogService.ShowDialog(new ParameterUploadSplashViewModel(module, withIO));

        public void OpenParameterCopyOnlineValueSplashWindow(ISolmetorModule module, bool withIO) => DialogService.ShowDialog(new ParameterCopyOnlineValueSplashViewModel(module, withIO));

        public void OpenChangeIPAddressSplashWindow(SolmetorNA na)
        {
            var viewModel = new ChangeIPAddressSplashViewModel(na);
            DialogService.ShowDialog(viewModel);
            // The NA's comm bus is replaced with a TCP bus to the new address only when the splash
            // view model reports one.
            if (viewModel.NewIP is not null)
            {
                na.SetCommBus(new TCPCommBus(viewModel.NewIP));
            }
        }

        public CheckForUpdatesSplashViewModel OpenCheckForUpdatesSplashWindow()
        {
            // The view model is returned so the caller can read the check's outcome after the
            // window closes.
            var viewModel = new CheckForUpdatesSplashViewModel(SimpleIoc.Default.GetInstance<IAutoUpdateService>());
            DialogService.ShowDialog(viewModel);
            return viewModel;
        }

        public ProjectComparisonItem OpenOnlineComparisonSplashWindow(Project project, ComparisonOptions compareOptions)
        {
            var viewModel = new ProjectComparisonSplashViewModel(project, compareOptions);
            DialogService.ShowDialog(viewModel);
            // A result is taken only when the task completed successfully, so reading Result
            // cannot block or throw; a missing, faulted or cancelled task gives null.
            return viewModel.WorkTask?.Status == TaskStatus.RanToCompletion ? viewModel.WorkTask.Result : null;
        }

        public NAComparisonItem OpenOnlineComparisonSplashWindow(SolmetorNA na, ComparisonOptions compareOptions)
        {
            var viewModel = new NAComparisonSplashViewModel(na, compareOptions);
            DialogService.ShowDialog(viewModel);
            return viewModel.WorkTask?.Status == TaskStatus.RanToCompletion ? viewModel.WorkTask.Result : null;
        }

        public Task<ScanResult> OpenAutoScanSplashWindow(ScanOptions scanOptions)
        {
            var viewModel = new AutoScanProgressSplashViewModel(scanOptions);
            DialogService.ShowDialog(viewModel);
            // The task is returned as it is, so the caller must check whether it is null, faulted
            // or cancelled.
            return viewModel.WorkTask;
        }

        public void OpenAutoScanApplySplashWindow(AutoScanViewModel autoScanViewModel, List<SolmetorNA> naList)
            => DialogService.ShowDialog(new AutoScanApplySplashViewModel(autoScanViewModel, naList));

        public void OpenSynchronizeSplashWindow(ICommParam commParam, object oldValue) => DialogService.ShowDialog(new SynchronizeSplashViewModel(commParam, oldValue));

        public void OpenSynchronizeResetSplashWindow(object target) => DialogService.ShowDialog(new SynchronizeResetSplashViewModel(target));
        #endregion

        #region Questions and notices
        private static bool Confirm(AppManagerCode code, params object[] parameters)
            => MessageBoxUtility.Show(code, MessageBoxButton.YesNo, parameters) == MessageBoxResult.Yes;

        public bool ConfirmDeleteItem(ISolmetorModel item) => Confirm(AppManagerCode.ConfirmDeleteItem, item.DisplayName);

        /// <summary>
        /// The whole result is returned so that Cancel can be told apart from No.
        /// </summary>
        public MessageBoxResult ConfirmSaveProject(Project project)
            => MessageBoxUtility.Show(AppManagerCode.ConfirmSaveProject, MessageBoxButton.YesNoCancel, project.Name);

        public bool ConfirmTerminateApp() => Confirm(AppManagerCode.ConfirmTerminateApp);

        public bool ConfirmStopMonitoring(Project project) => Confirm(AppManagerCode.ConfirmStopMonitoring, project.Name);

        public bool ConfirmStopSynchronization(Project project) => Confirm(AppManagerCode.ConfirmStopSynchronization, project.Name);

        public bool ConfirmResetParameterValue(string name) => Confirm(AppManagerCode.ConfirmResetParameterValue, name);

        public bool ConfirmResetProcessImageValue(string name) => Confirm(AppManagerCode.ConfirmResetProcessImageValue, name);

        public bool ConfirmResetToDefault(string title) => Confirm(AppManagerCode.ConfirmResetToDefault, title);

        public bool ConfirmCloseWithoutSaving() => Confirm(AppManagerCode.ConfirmCloseWithoutSaving);

        public bool ConfirmFirmwareVersionChange() => Confirm(AppManagerCode.ConfirmFirmwareVersionChange);

        public bool ConfirmChangeIPAddress() => Confirm(AppManagerCode.ConfirmChangeIPAddress);

        public bool ConfirmConfigError() => Confirm(AppManagerCode.ConfirmConfigError);

        public bool ConfirmOverwriteProject(string title, Project project) => Confirm(AppManagerCode.ConfirmOverwriteProject, title, project.Name);

        public bool ConfirmOverwriteNA(string title) => Confirm(AppManagerCode.ConfirmOverwriteNA, title);

        public void ShowStopCommunicateToTerminateMessageBox() => MessageBoxUtility.Show(AppManagerCode.StopCommunicationToTerminate);

        public void ShowStopCommunicateToCheckForUpdates() => MessageBoxUtility.Show(AppManagerCode.StopCommunicationToCheckForUpdates);

        public void ShowNoAvailableNetworkAdapter(Project project) => MessageBoxUtility.Show(CommManagerCode.NoAvailableNetworkAdapter, MessageBoxButton.OK, project.Name);

        public void ShowInvalidConfigurationMessageBox(ISolmetorModel target) => MessageBoxUtility.Show(SolutionManagerCode.InvalidConfiguration, MessageBoxButton.OK, target.DisplayName);

        /// <summary>
        /// Tells the result of an online comparison (a comparison that gave no result failed), and logs it when asked.
        /// </summary>
        public void ShowComparisonResultMessageBox(ISolmetorModel target, IComparisonItem comparisonItem, bool addLog, bool showMessageBox)
        {
            // A missing comparison result counts as Failed.
            var code = comparisonItem?.OnlineComparisonCode ?? OnlineComparisonCode.Failed;
            if (addLog)
            {
                // Logging and showing are independent, so a caller can ask for either, both or
                // neither.
                LogService.This.AddLog(code, target.DisplayName);
            }
            if (showMessageBox)
            {
                MessageBoxUtility.Show(code, MessageBoxButton.OK, target.DisplayName);
            }
        }
        #endregion
    }
}
