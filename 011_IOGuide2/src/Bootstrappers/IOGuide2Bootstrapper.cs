/*
 * Starts the WPF application: it enforces a single running instance, grants local users access to
 * the shared program-data folder, registers services, views and dialog windows, and installs
 * global UI and error hooks. LoadAsync shows a splash screen and loads settings, languages and the
 * main services on a pool thread. On that thread it also logs the outcome of an update that
 * launched this process, or checks for a new one. A second launch that names a project hands its
 * command line to the running instance, whose WndProc receives it. Run closes the splash window,
 * so it relies on LoadAsync having created it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using IOGuide2.AppResources;
using IOGuide2.ViewModel;
using IOGuide2.ViewModel.ViewModels;
using IOGuide2.Services;
using IOGuide2.View.Components;
using IOGuide2.View.Windows;
using IOGuide2.View.Views;
using IOGuide2.View.Controls;
using IOGuide2.Core.CommandLines;
using IOGuide2.Core.Extensions;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.AutoUpdater.Common;
using IOGuide2.AutoUpdater.Common.Extensions;
using IOGuide2.Core.Services;
using IOGuide2.Core.Utilities;
using IOGuide2.Managers;
using IOGuide2.Utilities;
using IOGuide2.Properties;
using Settings = IOGuide2.Properties.Settings;
using Common.SolmetorParam;
using Common.Controls.AttachedProperties;
using System.Security.AccessControl;
using System.Security.Principal;

namespace IOGuide2.Bootstrappers
{
    /// <summary>
    /// Startup sequence specialised for MainWindow and IOGuide2CommandLine; the base class drives
    /// when the overrides below run.
    /// </summary>
    internal class IOGuide2Bootstrapper
        : Bootstrapper<MainWindow, IOGuide2CommandLine>
    {
        #region Constants
        /// <summary>
        /// The "Global\" prefix puts the mutex in the machine-wide kernel namespace, so instances
        /// started in other logon sessions also see it.
        /// </summary>
        public const string MUTEX_NAME = @"Global\{3C6AB934-4E11-463E-91DC-1756F0841CAE}";
        /// <summary>
        /// Applied as the initial show delay for every tooltip in the application, in milliseconds.
        /// </summary>
        public const int TOOLTIP_SHOW_DELAY = 300; // msec
        #endregion

        #region Fields
        /// <summary>
        /// Kept in a static field so the mutex handle stays referenced, and the single-instance
        /// guard stays in force, for as long as the process runs.
        /// </summary>
        internal static Mutex s_mutex = null!;

        /// <summary>
        /// Stays unset until LoadAsync resolves it; Run and the end of LoadAsync both use it.
        /// </summary>
        private SplashScreenWindow _splashScreen = null!;
        private readonly ISettingsService _settingsService;
        private readonly IAutoUpdateService _autoUpdateService;
        #endregion

        #region Constructors
        /// <summary>
        /// The two services are resolved from the service locator here, so they must already be
        /// resolvable when the bootstrapper is constructed.
        /// </summary>
        public IOGuide2Bootstrapper(ProcessCommandLine processCommandLine, IEnumerable<string> args)
            : base(processCommandLine, args)
        {
            _settingsService = ServiceLocator.Current.GetInstance<ISettingsService>();
            _autoUpdateService = ServiceLocator.Current.GetInstance<IAutoUpdateService>();
        }
        #endregion

        #region Methods
        /// <summary>
        /// The mutex check comes first, so a second instance exits before it changes folder
        /// permissions or registers anything.
        /// </summary>
        protected override void Initialize()
        {
            CreateMutexInstance(MUTEX_NAME, CommandLine);
            SetProgramDataAccessControl();
            InitializeServices();
            InitializeGlobalHooks();

            // Discarding each instance still forces these singletons to be created here, before
            // any loading starts.
            _ = LogService.This;
            _ = ViewManager.This;
            _ = CommManager.This;

            // The log service is passed in, so problems found while reading the language list can
            // be logged.
            LanguageManager.This.LoadAvaliableLanguages(LogService.This);
        }

        /// <summary>
        /// True only if the current token is in the built-in Administrators role; under UAC a
        /// non-elevated process gets false.
        /// </summary>
        private bool IsAdministrator()
        {
            var identity = WindowsIdentity.GetCurrent();
            var principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Gives the built-in Users group read/write access to the program-data folder. This
        /// happens only when running as administrator, because changing the folder's ACL needs that
        /// right. Every failure, including a missing right, is ignored so startup goes on.
        /// </summary>
        private void SetProgramDataAccessControl()
        {
            try
            {
                // ProgramDataフォルダへのアクセス権を与えておく
                if (IsAdministrator())
                {
                    // Creating the folder first means GetAccessControl below has a directory to
                    // read.
                    var di = new DirectoryInfo(PathUtility.ProgramDataDirectory);
                    if (!di.Exists)
                    {
                        // フォルダが存在しないなら作成する
                        di.Create();
                    }

                    // 現在の設定を取得する
                    var ds = di.GetAccessControl();

                    // A well-known SID rather than a group name, so the rule is the same on
                    // localised Windows editions.
                    var userSid = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
                    // The rights allow reading and writing file data, attributes and permissions,
                    // and deleting children. They leave out deleting the folder itself, executing
                    // files, changing permissions and taking ownership.
                    var filter = FileSystemRights.ReadData
                        | FileSystemRights.WriteData
                        | FileSystemRights.AppendData
                        | FileSystemRights.ReadExtendedAttributes
                        | FileSystemRights.WriteExtendedAttributes
                        | FileSystemRights.DeleteSubdirectoriesAndFiles
                        | FileSystemRights.ReadAttributes
                        | FileSystemRights.WriteAttributes
                        | FileSystemRights.ReadPermissions;

                    // With PropagationFlags.None, the rule applies to the folder itself and is
                    // inherited by every subfolder and file created under it.
                    var inherit = InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit;
                    var rule = new FileSystemAccessRule(userSid, filter, inherit, PropagationFlags.None, AccessControlType.Allow);
                    // AddAccessRule merges with the existing entries read from the folder, rather
                    // than replacing the ACL.
                    ds.AddAccessRule(rule);

                    // 追加したアクセス権をセットする
                    di.SetAccessControl(ds);
                }
            }
            catch
            {
                // エラーの握りつぶし
            }
        }

        /// <summary>
        /// Carries user-scoped settings over from the previous version's store.
        /// </summary>
        protected override void SettingsUpgrade()
        {
            try
            {
                // The flag is cleared and saved in the finally block whatever happens. The upgrade
                // is therefore tried only while the stored flag is still true, and a failed
                // upgrade is not retried on the next launch.
                if (Settings.Default.UpgradeRequired)
                {
                    // ユーザ スコープの設定の情報を前のバージョンから引き継ぎます
                    Settings.Default.Upgrade();
                }
            }
            catch
            {
                // 引き継ぎに失敗した場合は設定を再読み込みする
                Settings.Default.Reload();
            }
            finally
            {
                // UpgradeRequired プロパティを False に設定する
                Settings.Default.UpgradeRequired = false;
                // Saving here persists both the cleared flag and any upgraded values.
                Settings.Default.Save();
            }
        }

        /// <summary>
        /// Closes the splash window after the base run, then opens whatever project path came on
        /// the command line.
        /// </summary>
        public override void Run(App app)
        {
            // Called first, so the splash window is closed only after the base run has returned.
            base.Run(app);
            _splashScreen.Close();
            SolutionManager.This.OpenProject(CommandLine.Project);
        }

        /// <summary>
        /// Runs the long loading work on a thread pool thread so the splash window stays responsive
        /// on the UI thread.
        /// </summary>
        public override async Task LoadAsync()
        {
            // Shown on the calling thread; Hide at the end runs after the await, once the
            // background loading has finished.
            _splashScreen = ServiceLocator.Current.GetInstance<SplashScreenWindow>();
            _splashScreen.Show();

            // The steps inside run in a set order. Settings and languages load first because the
            // splash messages and the update check depend on them. Each later step posts a
            // progress message to the splash view model before it loads.
            await Task.Run(async () =>
            {
                // 念のため、ここでも設定ファイル読み込み
                _settingsService.Load();

                // アップデートの設定読み込み
                _autoUpdateService.Load();

                // LanguageManager must be loaded before any UI string lookups below.
                LanguageManager.This.Load();

                // The splash view model is resolved separately from the window, so messages can be
                // set from this background thread.
                var splashScreen = ServiceLocator.Current.GetInstance<SplashScreenWindowViewModel>();
                splashScreen.Message = LanguageManager.This.UI["View.SplashScreen.Message.Initializing"];

                // An updater launch never triggers another update check. It only cleans up and
                // records what the updater reported.
                if (CommandLine.LaunchedByAutoUpdater)
                {
                    // Removes the updater's temporary folder, since the updater has already
                    // finished its work by the time it starts this process.
                    EnsureDeleteAutoUpdater();

                    // The updater reports a failure through the command line, and it is logged as
                    // UpdateFailed. Version changes are compared only when no error was reported.
                    if (!string.IsNullOrWhiteSpace(CommandLine.UpdateError))
                    {
                        LogService.This.AddLogWithException(AutoUpdateCode.UpdateFailed, new Exception(CommandLine.UpdateError));
                    }
                    else
                    {
                        // Compares the version the updater recorded before updating with the
                        // running one. For example, 1.2.0 passed in against 1.3.0 running logs
                        // AppUpdated with "1.2.0" and "1.3.0"; equal versions log nothing.
                        if (CommandLine.AppVersion < AppManager.This.AppVersion)
                        {
                            // アプリケーションがアップグレードされた
                            LogService.This.AddLog(AutoUpdateCode.AppUpdated, CommandLine.AppVersion.ToSemanticString(), AppManager.This.AppVersion.ToSemanticString());
                        }

                        // Same comparison for the data version, logged only when the installed
                        // data is newer than the one passed in.
                        if (CommandLine.DataVersion < AppManager.This.DataVersion)
                        {
                            // 部品マスタがアップグレードされた
                            LogService.This.AddLog(AutoUpdateCode.DataUpdated, CommandLine.DataVersion.ToFormattedString(), AppManager.This.DataVersion.ToFormattedString());
                        }
                    }
                }
                else if (_settingsService.Settings.CheckForUpdates)
                {
                    // Only reached on a normal launch with update checks enabled in settings.
                    splashScreen.Message = LanguageManager.This.UI["View.SplashScreen.Message.AutoUpdateService"];
                    // Failures are logged inside AutoUpdateAsync, so loading always continues to
                    // the services below.
                    await AutoUpdateAsync();
                }

                // Load tool service
                splashScreen.Message = LanguageManager.This.UI["View.SplashScreen.Message.ToolService"];
                // Each service is resolved here, after InitializeServices has registered it, and
                // loaded in turn; the order fixes what the splash window shows.
                var toolService = ServiceLocator.Current.GetInstance<IToolService>();
                toolService.Load();

                // Load product service
                splashScreen.Message = LanguageManager.This.UI["View.SplashScreen.Message.ProductService"];
                var productService = ServiceLocator.Current.GetInstance<IProductService>();
                productService.Load();

                // Load image service
                splashScreen.Message = LanguageManager.This.UI["View.SplashScreen.Message.ImageService"];
                var imageService = ServiceLocator.Current.GetInstance<IImageService>();
                imageService.Load();

                // Load view service
                splashScreen.Message = LanguageManager.This.UI["View.SplashScreen.Message.ViewService"];
                ViewManager.This.Load();

                // Load log service
                splashScreen.Message = LanguageManager.This.UI["View.SplashScreen.Message.LogService"];
                // The log service is loaded last, after entries may already have been added during
                // the steps above.
                LogService.This.Load();
            });

            // Hidden here rather than closed; Run closes the same window once the base run has
            // returned.
            _splashScreen.Hide();
        }

        /// <summary>
        /// Releases view-model state held by the locator when the application shuts down.
        /// </summary>
        public override void CleanUp()
        {
            ViewModelLocator.Cleanup();
        }

        /// <summary>
        /// Creates and owns the named mutex. If another instance already holds it, this process
        /// forwards its command line to that instance when a project was given, or shows an error
        /// otherwise, and then exits.
        /// </summary>
        private static void CreateMutexInstance(string mutexName, IOGuide2CommandLine commandLine)
        {
            // The call asks for initial ownership; createdNew is false when a mutex of that name
            // already exists, which marks a running instance.
            s_mutex = new Mutex(true, mutexName, out var createdNew);

            if (!createdNew)
            {
                // A launch with no project shows an error. A launch with a project, such as
                // opening a project file, is handed to the running instance instead.
                if (string.IsNullOrEmpty(commandLine.Project))
                {
                    MessageBoxUtility.ShowErrorMessageBox("IOGuide2 has been executed already.");
                }
                else
                {
                    // When no running process is found, nothing is sent and this instance still
                    // exits.
                    var process = FileAssociationManager.This.GetRunningProcess();
                    if (process is not null)
                    {
                        // The ProcessType tag and the command-line text are the same pair that
                        // WndProc reads back from a WM_COPYDATA message.
                        Win32Utility.SendDataMessage(process.MainWindowHandle, ProcessType.IOGuide2, commandLine.ToString());
                    }
                }

                // Ends the duplicate process at once, with exit code 0, in every branch.
                Environment.Exit(0);
            }
        }
        /// <summary>
        /// Checks the update manifest and, if a newer release exists, asks the user on the UI
        /// thread before starting the update. Every outcome and every exception is logged, and none
        /// propagates.
        /// </summary>
        private async Task AutoUpdateAsync()
        {
            try
            {
                // アップデートが利用可能かどうか、マニフェストファイルを取得する
                var versionManifest = await _autoUpdateService.RetrieveVersionAsync();
                // The release notes are fetched only when an update is available, for the
                // confirmation window.
                if (_autoUpdateService.IsUpdateAvailable(versionManifest))
                {
                    // アップデートが利用可能
                    var releaseNoteManifest = await _autoUpdateService.RetrieveReleaseNoteManifestAsync();

                    bool updateConfirm = false;
                    // The window must open on the UI thread because this runs on a pool thread.
                    // The result is read on the next line, so the invoke has to finish before it
                    // returns.
                    DispatcherUtility.Invoke(() => updateConfirm = AppManager.This.OpenUpdateConfirmWindow(releaseNoteManifest), DispatcherPriority.Send);

                    if (updateConfirm)
                    {
                        // Starts the update with the manifest that was already retrieved.
                        _autoUpdateService.AutoUpdate(versionManifest);
                    }
                    else
                    {
                        LogService.This.AddLog(AutoUpdateCode.UpdateSkipped);
                    }
                }
                else
                {
                    LogService.This.AddLog(AutoUpdateCode.LatestVersion);
                }
            }
            catch (Exception ex)
            {
                // Network or manifest errors end up here as UpdateFailed, and startup carries on.
                LogService.This.AddLogWithException(AutoUpdateCode.UpdateFailed, ex);
            }
        }

        /// <summary>
        /// Registers service interfaces with their implementations, plus view types, in the default
        /// SimpleIoc container.
        /// </summary>
        private void InitializeServices()
        {
            // A factory is registered, so the dialog service and its view-model map are built by
            // InitDialogService when first requested.
            SimpleIoc.Default.Register(InitDialogService);
            SimpleIoc.Default.Register<IPdfService, PdfService>();
            SimpleIoc.Default.Register<IToolService, ToolService>();
            SimpleIoc.Default.Register<IExcelService, ExcelService>();
            SimpleIoc.Default.Register<IImageService, ImageService>();
            SimpleIoc.Default.Register<ISettingsService, SettingsService>();
            SimpleIoc.Default.Register<IProductService, ProductService>();
            SimpleIoc.Default.Register<IProcessService, ProcessService>();
            SimpleIoc.Default.Register<IAutoUpdateService, AutoUpdateService>();
            SimpleIoc.Default.Register<ISpecificationService, SpecificationService>();
            // Register views
            SimpleIoc.Default.Register<SplashScreenWindow>();
            SimpleIoc.Default.Register<LogView>();
            SimpleIoc.Default.Register<ImageView>();
            SimpleIoc.Default.Register<AboutView>();
            SimpleIoc.Default.Register<AddNAView>();
            SimpleIoc.Default.Register<AddIOView>();
            SimpleIoc.Default.Register<RenameView>();
            SimpleIoc.Default.Register<InquiryView>();
            SimpleIoc.Default.Register<SettingsView>();
            SimpleIoc.Default.Register<ToolItemView>();
            SimpleIoc.Default.Register<AutoScanView>();
            SimpleIoc.Default.Register<PropertyView>();
            SimpleIoc.Default.Register<HomepageView>();
            SimpleIoc.Default.Register<ParameterView>();
            SimpleIoc.Default.Register<NewProjectView>();
            SimpleIoc.Default.Register<AddressMapView>();
            SimpleIoc.Default.Register<StackTraceView>();
            SimpleIoc.Default.Register<ScopeSettingView>();
            SimpleIoc.Default.Register<ProcessImageView>();
            SimpleIoc.Default.Register<UpdateHistoryView>();
            SimpleIoc.Default.Register<UpdateConfirmView>();
            SimpleIoc.Default.Register<SerialSettingView>();
            SimpleIoc.Default.Register<HomepageOnlineView>();
            SimpleIoc.Default.Register<HtmlDocumentViewer>();
            SimpleIoc.Default.Register<ValidationCheckView>();
            SimpleIoc.Default.Register<HomepageOfflineView>();
            SimpleIoc.Default.Register<ProjectExplorerView>();
            SimpleIoc.Default.Register<ChangeIPAddressView>();
            SimpleIoc.Default.Register<OnlineComparisonView>();
            SimpleIoc.Default.Register<ManageExternalToolsView>();
            SimpleIoc.Default.Register<TempControllerComponentView>();
            SimpleIoc.Default.Register<VirtualNAListView>();
        }

        /// <summary>
        /// Maps each view-model type to the window class used to show it. Ordinary dialogs use
        /// DialogWindow, long operations mostly use a cancellable splash, one uses a plain splash,
        /// and one uses a progress splash.
        /// </summary>
        private static IDialogService InitDialogService()
        {
            var dialogService = new DialogService();

            // Register view models
            dialogService.Register<AboutViewModel, DialogWindow>();
            dialogService.Register<AddIOViewModel, DialogWindow>();
            dialogService.Register<AddNAViewModel, DialogWindow>();
            dialogService.Register<RenameViewModel, DialogWindow>();
            dialogService.Register<InquiryViewModel, DialogWindow>();
            dialogService.Register<SettingsViewModel, DialogWindow>();
            dialogService.Register<AutoScanViewModel, DialogWindow>();
            dialogService.Register<PropertyViewModel, DialogWindow>();
            dialogService.Register<ToolItemViewModel, DialogWindow>();
            dialogService.Register<NewProjectViewModel, DialogWindow>();
            dialogService.Register<StackTraceViewModel, DialogWindow>();
            dialogService.Register<ScopeSettingViewModel, DialogWindow>();
            dialogService.Register<SerialSettingViewModel, DialogWindow>();
            dialogService.Register<UpdateHistoryViewModel, DialogWindow>();
            dialogService.Register<UpdateConfirmViewModel, DialogWindow>();
            dialogService.Register<ChangeIPAddressViewModel, DialogWindow>();
            dialogService.Register<ValidationCheckViewModel, DialogWindow>();
            dialogService.Register<OnlineComparisonViewModel, DialogWindow>();
            dialogService.Register<ManageExternalToolsViewModel, DialogWindow>();
            dialogService.Register<TempControllerComponentViewModel, DialogWindow>();

            // Document splash uses the plain SplashWindow, so that operation offers no cancel.
            dialogService.Register<DocumentSplashViewModel, SplashWindow>();
            dialogService.Register<SynchronizeSplashViewModel, CancellableSplashWindow>();
            dialogService.Register<NAComparisonSplashViewModel, CancellableSplashWindow>();
            dialogService.Register<OpenComponentSplashViewModel, CancellableSplashWindow>();
            dialogService.Register<AutoScanApplySplashViewModel, CancellableSplashWindow>();
            dialogService.Register<ChangeIPAddressSplashViewModel, CancellableSplashWindow>();
            dialogService.Register<CheckForUpdatesSplashViewModel, CancellableSplashWindow>();
            dialogService.Register<ParameterUploadSplashViewModel, CancellableSplashWindow>();
            dialogService.Register<SynchronizeResetSplashViewModel, CancellableSplashWindow>();
            dialogService.Register<ProjectComparisonSplashViewModel, CancellableSplashWindow>();
            dialogService.Register<ParameterDownloadSplashViewModel, CancellableSplashWindow>();
            dialogService.Register<ProcessImageUploadSplashViewModel, CancellableSplashWindow>();
            dialogService.Register<ProcessImageDownloadSplashViewModel, CancellableSplashWindow>();
            dialogService.Register<ParameterCopyOnlineValueSplashViewModel, CancellableSplashWindow>();
            dialogService.Register<ProcessImageCopyOnlineValueSplashViewModel, CancellableSplashWindow>();
            // Auto scan progress is the only view model mapped to a progress window.
            dialogService.Register<AutoScanProgressSplashViewModel, ProgressSplashWindow>();

            return dialogService;
        }

        /// <summary>
        /// Installs process-wide hooks: the tooltip delay, dispatcher exception handling,
        /// right-click selection behaviour, and callbacks for static actions exposed by other
        /// libraries.
        /// </summary>
        private void InitializeGlobalHooks()
        {
            // Overriding metadata for the same type twice throws, so this must run only once per
            // process. The Inherits option lets every element inside a FrameworkElement take the
            // delay.
            ToolTipService.InitialShowDelayProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(TOOLTIP_SHOW_DELAY, FrameworkPropertyMetadataOptions.Inherits));
            Application.Current.Dispatcher.UnhandledException += OnUnhandledException;
            Application.Current.Dispatcher.UnhandledExceptionFilter += OnUnhandledExceptionFilter;
            // Class handlers run for every TreeViewItem and DataGridCell in the application,
            // without per-control wiring.
            EventManager.RegisterClassHandler(typeof(TreeViewItem), UIElement.MouseRightButtonDownEvent, new RoutedEventHandler(OnTreeViewItemMouseRightButtonDown));
            EventManager.RegisterClassHandler(typeof(DataGridCell), UIElement.MouseRightButtonDownEvent, new RoutedEventHandler(OnDataGridCellMouseRightButtonDown));
            // These static actions let lower-level libraries call back into the application, for
            // logging or for opening windows, without referencing it.
            VariableSizeBase.UpdatedAction = OnVariableSizeUpdated;
            SerialSettingProperty.CommandAction = OnSerialSettingCommandExecuted;
            DefaultProjectFolderProperty.CommandAction = OnDefaultProjectFolderCommandExecuted;
            ParamExtensions.SetProjectValueExceptionAction = OnSetProjectValueExcepted;
            TextBlockInlineFormatter.HyperlinkAction = OnHyperlinkRequested;
        }

        /// <summary>
        /// Deletes the updater's temporary folder and everything inside it. A failure, such as a
        /// file still in use, is only logged.
        /// </summary>
        private void EnsureDeleteAutoUpdater()
        {
            try
            {
                string autoUpdaterTempDirectory = Path.Combine(Path.GetTempPath(), AutoUpdateService.AutoUpdaterDirectory);
                if (Directory.Exists(autoUpdaterTempDirectory))
                {
                    Directory.Delete(autoUpdaterTempDirectory, true);
                }
            }
            catch (Exception ex)
            {
                LogService.This.AddLog(ex, false);
            }
        }

        /// <summary>
        /// Setting RequestCatch asks the dispatcher to treat the exception as caught, so
        /// OnUnhandledException gets to handle it.
        /// </summary>
        private static void OnUnhandledExceptionFilter(object sender, DispatcherUnhandledExceptionFilterEventArgs e)
        {
            e.RequestCatch = true;
        }

        /// <summary>
        /// Logs the exception and shows it to the user, then marks it handled so the application
        /// keeps running. An assembly load failure is escalated instead.
        /// </summary>
        private static void OnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            LogService.This.AddLog(e.Exception, false);
            MessageBoxUtility.ShowErrorMessageBox("Unhandled exception has occurred.\n: " + e.Exception.Message);

            // アセンブリローダーで失敗した場合
            if (e.Exception is FileLoadException fx)
            {
                // A FileLoadException means an assembly could not be loaded, so it is passed on as
                // a critical error after the message box.
                AppResource.CriticalError(fx.Message, fx);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Selects a tree item on right-click, so commands act on the item that was clicked.
        /// </summary>
        private static void OnTreeViewItemMouseRightButtonDown(object sender, RoutedEventArgs e)
        {
            if (sender is TreeViewItem tvi)
            {
                tvi.IsSelected = true;
                // Marking the event handled stops it bubbling to the ancestor TreeViewItems.
                // Otherwise their class handlers would run too, and the outermost ancestor would
                // end up selected.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Selects the row and focuses the cell on right-click; nothing happens when the cell has
        /// no containing row.
        /// </summary>
        private static void OnDataGridCellMouseRightButtonDown(object sender, RoutedEventArgs e)
        {
            if (sender is DataGridCell dgc)
            {
                var dgr = DataGridRow.GetRowContainingElement(dgc);
                if (dgr != null)
                {
                    dgr.IsSelected = true;
                    dgc.Focus();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Shows the serial settings window with the current value and stores whatever value the
        /// window returns.
        /// </summary>
        private static void OnSerialSettingCommandExecuted(SerialSettingProperty property)
        {
            property.RawValue = AppManager.This.OpenSerialSettingWindow(property.RawValue);
        }

        /// <summary>
        /// Only a non-empty path replaces the stored folder, so cancelling the dialog keeps the
        /// previous value.
        /// </summary>
        private static void OnDefaultProjectFolderCommandExecuted(DefaultProjectFolderProperty property)
        {
            var path = AppManager.This.OpenFolderDialog(property.Name, property.RawValue);
            if (!string.IsNullOrEmpty(path))
            {
                property.RawValue = path;
            }
        }

        /// <summary>
        /// Logs the change only when the two strings differ by ordinal comparison. For example, "4"
        /// to "8" logs IODataChanged with the display name, "4" and "8", while "4" to "4" logs
        /// nothing.
        /// </summary>
        private static void OnVariableSizeUpdated(SolmetorIO io, string old, string changed)
        {
            if (old != changed)
            {
                // CVSが更新された(初期値→ユーザ設定値など)場合に記録
                LogService.This.AddLog(ProductServiceCode.IODataChanged, io.DisplayName, old, changed);
            }
        }

        /// <summary>
        /// Exceptions from setting project values are logged; the second argument is false, as in
        /// the other AddLog calls here.
        /// </summary>
        private static void OnSetProjectValueExcepted(Exception ex)
        {
            LogService.This.AddLog(ex, false);
        }

        /// <summary>
        /// The bookmark is passed on to the user manual window, presumably so it can open at that
        /// position.
        /// </summary>
        private static void OnHyperlinkRequested(string bookmark)
        {
            AppManager.This.OpenUserManualWindow(bookmark);
        }

        /// <summary>
        /// Receives forwarded launches from other instances through WM_COPYDATA and passes their
        /// command line to the file-association manager. All other messages are left unhandled.
        /// </summary>
        public override IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Standard Win32 message number for WM_COPYDATA.
            const int WM_COPYDATA = 0x004A;

            if (msg == WM_COPYDATA)
            {
                try
                {
                    var copyDataStruct = Win32Utility.GetCopyDataStruct(lParam);
                    // dwData carries the sender's ProcessType tag, which chooses how the payload
                    // is handled.
                    var processType = (ProcessType)copyDataStruct.dwData.ToInt32();
                    var commandLine = Win32Utility.GetDataMessage(copyDataStruct);
                    switch (processType)
                    {
                        // Only IOGuide2 senders are acted on; any other tag is ignored, though the
                        // message is still marked handled.
                        case ProcessType.IOGuide2:
                            FileAssociationManager.This.WndProc(commandLine);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // A malformed message is logged and not rethrown, so it cannot break the
                    // window's message loop.
                    LogService.This.AddLog(ex, false);
                }

                // Set after the try block, so WM_COPYDATA counts as handled even when decoding
                // failed.
                handled = true;
            }

            // Zero is returned for every message; the handled flag alone tells the caller whether
            // this method processed it.
            return IntPtr.Zero;
        }
        #endregion
    }
}
