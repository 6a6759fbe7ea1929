/*
 * Builds the application's menu, toolbar and shortcut commands as one shared object and runs each
 * of them against the current solution. The constructor resolves six services from the service
 * locator. It then wraps each handler in a command with a dotted text key, an icon, an optional
 * gesture and a can-execute predicate. The predicates read the selection and the selected
 * project's communication, monitoring and synchronization flags from SolutionManager at call time.
 * Handlers take the command parameter, unwrap tree wrappers by recursing on them, and pass the
 * model object to SolutionManager, AppManager windows, CommManager or a service; a few ignore the
 * parameter and act on the current selection instead.
 */
using GalaSoft.MvvmLight;
using CommonServiceLocator;
using Common.Controls.TreeGridControl;
using IOGuide2.Commands;
using IOGuide2.Core.Commands;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using IOGuide2.Messages;
using IOGuide2.Utilities;
using System;
using System.Diagnostics;
using System.Windows.Input;
using Microsoft.Win32;
using IOGuide2.Services;
using System.IO;
using System.Windows;
using IOGuide2.AutoUpdater.Common.Utilities;
using IOGuide2.AutoUpdater.Common.Model;
using GalaSoft.MvvmLight.Messaging;
using IOGuide2.Core.Managers;
using IOGuide2.ViewModel.ViewModels;
using IOGuide2.ViewModel;

namespace IOGuide2.Managers
{
    /// <summary>
    /// Besides the service fields set once in the constructor, every availability check and most
    /// handlers read SolutionManager.This when they run. A change of selection or of a project flag
    /// therefore shows up in the next can-execute query without any field here being updated.
    /// </summary>
    internal class CommandsManager : SingletonBase<CommandsManager>
    {
        #region Private Fields

        /// <summary>
        /// PdfService
        /// </summary>
        private readonly IPdfService _pdfService;

        /// <summary>
        /// ToolService
        /// </summary>
        private readonly IToolService _toolService;

        /// <summary>
        /// ExcelService
        /// </summary>
        private readonly IExcelService _excelService;

        /// <summary>
        /// SettingsService
        /// </summary>
        private readonly ISettingsService _settingsService;

        /// <summary>
        /// AutoUpdateService
        /// </summary>
        private readonly IAutoUpdateService _autoUpdateService;

        /// <summary>
        /// SpecificationService
        /// </summary>
        private readonly ISpecificationService _specificationService;

        #endregion

        #region Public Properties

        /// <summary>
        /// New command
        /// Menu, Button and shortcut key.
        /// </summary>
        public ICommand NewCommand { get; }

        /// <summary>
        /// Open command
        /// Menu, Button and shortcut key.
        /// </summary>
        public ICommand OpenCommand { get; }

        /// <summary>
        /// Save command
        /// Menu, Button and shortcut key.
        /// </summary>
        public ICommand SaveCommand { get; }

        /// <summary>
        /// Save as command
        /// Menu and Button.
        /// </summary>
        public ICommand SaveAsCommand { get; }

        /// <summary>
        /// Exit command
        /// Menu and shortcut key.
        /// </summary>
        public ICommand ExitCommand { get; }

        /// <summary>
        /// Close command
        /// Menu and Button.
        /// </summary>
        public ICommand CloseCommand { get; }

        /// <summary>
        /// Rename command
        /// Menu, Button and shortcut key.
        /// </summary>
        public ICommand RenameCommand { get; }

        /// <summary>
        /// Auto scan command
        /// Menu, Button and shortcut key.
        /// </summary>
        public ICommand AutoScanCommand { get; }

        /// <summary>
        /// Add NA command
        /// Menu, Button and shortcut key.
        /// </summary>
        public ICommand AddNACommand { get; }

        /// <summary>
        /// Add IO command.
        /// Menu, Button and shortcut key.
        /// </summary>
        public ICommand AddIOCommand { get; }

        /// <summary>
        /// Delete command
        /// Menu, Button and shortcut key.
        /// </summary>
        public ICommand DeleteCommand { get; }

        /// <summary>
        /// Change IP address command
        /// Menu and Button.
        /// </summary>
        public ICommand ChangeIPAddressCommand { get; }

        /// <summary>
        /// Move up command
        /// Menu, Button and shortcut key.
        /// </summary>
        public ICommand MoveUpCommand { get; }

        /// <summary>
        /// Move down command
        /// Menu, Button and shortcut key.
        /// </summary>
        public ICommand MoveDownCommand { get; }

        /// <summary>
        /// Help about command
        /// Menu and Button.
        /// </summary>
        public ICommand AboutCommand { get; }

        /// <summary>
        /// User manual command
        /// Menu, Button and shortcut key.
        /// </summary>
        public ICommand UserManualCommand { get; }

        /// <summary>
        /// Help update history command
        /// Menu and Button.
        /// </summary>
        public ICommand UpdateHistoryCommand { get; }

        /// <summary>
        /// Validation check command
        /// Menu, Button and shortcut key.
        /// </summary>
        public ICommand ValidationCheckCommand { get; }

        /// <summary>
        /// Online comparison command
        /// Menu, Button and shortcut key.
        /// </summary>
        public ICommand OnlineComparisonCommand { get; }

        /// <summary>
        /// Monitoring start command
        /// Menu, Button and shortcut key.
        /// </summary>
        public ICommand MonitoringStartCommand { get; }

        /// <summary>
        /// Monitoring stop command
        /// Menu, Button and shortcut key.
        /// </summary>
        public ICommand MonitoringStopCommand { get; }

        /// <summary>
        /// Synchronization start command
        /// Menu, Button and shortcut key.
        /// </summary>
        public ICommand SynchronizationStartCommand { get; }

        /// <summary>
        /// Synchronization stop command
        /// Menu, Button and shortcut key.
        /// </summary>
        public ICommand SynchronizationStopCommand { get; }

        /// <summary>
        /// ProcessImage Download Command
        /// Button and shortcut key.
        /// </summary>
        public ICommand ProcessImageDownloadCommand { get; }

        /// <summary>
        /// ProcessImage Upload Command
        /// Button and shortcut key.
        /// </summary>
        public ICommand ProcessImageUploadCommand { get; }

        /// <summary>
        /// Parameter Download Command
        /// Button and shortcut key.
        /// </summary>
        public ICommand ParameterDownloadCommand { get; }

        /// <summary>
        /// Parameter Upload Command
        /// Button and shortcut key.
        /// </summary>
        public ICommand ParameterUploadCommand { get; }

        /// <summary>
        /// Inquiry Project Command
        /// Menu
        /// </summary>
        public ICommand InquiryProjectCommand { get; }

        /// <summary>
        /// Inquiry NA Command
        /// Menu
        /// </summary>
        public ICommand InquiryNACommand { get; }

        /// <summary>
        /// PDF Command
        /// Menu
        /// </summary>
        public ICommand PDFCommand { get; }

        /// <summary>
        /// Excel Command
        /// Menu
        /// </summary>
        public ICommand ExcelCommand { get; }

        /// <summary>
        /// Property command
        /// Menu, Button and shortcut key.
        /// </summary>
        public GestureCommand PropertyCommand { get; }

        /// <summary>
        /// Specification command
        /// Menu, Button and shortcut key.
        /// </summary>
        public GestureCommand SpecificationCommand { get; }

        /// <summary>
        /// Online Document command
        /// Menu, Button and shortcut key.
        /// </summary>
        public GestureCommand OnlineDocumentCommand { get; }

        /// <summary>
        /// Tool command
        /// This is command called from <see cref="Tool"/> change.
        /// See MainView.xaml.
        /// </summary>
        public ICommand ToolCommand { get; }

        /// <summary>
        /// Settings command
        /// Menu and Button.
        /// </summary>
        public ICommand SettingsCommand { get; }

        /// <summary>
        /// Open folder in file explorer command
        /// This is command called from project context menu.
        /// </summary>
        public ICommand OpenFolderInFileExplorerCommand { get; }

        /// <summary>
        /// Open recent file command
        /// This is command called from recent file menu item.
        /// </summary>
        public ICommand OpenRecentFileCommand { get; }

        /// <summary>
        /// Property command for imported data
        /// Call command directly.
        /// </summary>
        public GestureCommand ImportedPropertyCommand { get; }

        /// <summary>
        /// Specification command for imported data
        /// Call command directly.
        /// </summary>
        public GestureCommand ImportedSpecificationCommand { get; }

        /// <summary>
        /// Online Document command for imported data
        /// Call command directly.
        /// </summary>
        public GestureCommand ImportedOnlineDocumentCommand { get; }

        /// <summary>
        /// Manage external tools command
        /// Menu
        /// </summary>
        public GestureCommand ManageExternalToolsCommand { get; }

        /// <summary>
        /// Check for updates command
        /// </summary>
        public GestureCommand CheckForUpdatesCommand { get; }

        /// <summary>
        /// Execute component command
        /// </summary>
        public GestureCommand ExecuteComponentCommand { get; }

        #endregion

        /// <summary>
        /// Order matters in one place: SpecificationCommand and OnlineDocumentCommand must exist
        /// before the imported variants are derived from them, because DeriveWithCanExecute is
        /// called on those instances.
        /// </summary>
        private CommandsManager()
        {
            // In design mode the six service fields stay null, while the commands below are still
            // built. Later, OnOpenExecuted reads _settingsService through null-conditional access,
            // but the handlers using the specification, tool, Excel, PDF and auto-update services
            // call them directly.
            if (!ViewModelBase.IsInDesignModeStatic)
            {
                _pdfService = ServiceLocator.Current.GetInstance<IPdfService>();
                _toolService = ServiceLocator.Current.GetInstance<IToolService>();
                _excelService = ServiceLocator.Current.GetInstance<IExcelService>();
                _settingsService = ServiceLocator.Current.GetInstance<ISettingsService>();
                _autoUpdateService = ServiceLocator.Current.GetInstance<IAutoUpdateService>();
                _specificationService = ServiceLocator.Current.GetInstance<ISpecificationService>();
            }

            // Each command pairs a dotted key, its handler, an optional can-execute predicate, an
            // icon from AppManager's image resources and, for most, a shortcut from
            // ShortCutUtility. New and Open get no predicate, so they stay enabled even when no
            // project is selected.
            NewCommand = new GestureCommand("Menu.File.ProjectFile.New", OnNewProjectExecuted)
            {
               Icon = AppManager.This.GetImageResource("NewIcon"),
               Gesture = ShortCutUtility.NewProject
            };

            OpenCommand = new GestureCommand("Menu.File.ProjectFile.Open", OnOpenExecuted)
            {
                Icon = AppManager.This.GetImageResource("OpenIcon"),
                Gesture = ShortCutUtility.OpenProject
            };

            // Save, Save As and Close use IsNotCommunicating, which is false both while the
            // selected project communicates and when no project is selected. These file commands
            // are disabled in either case.
            SaveCommand = new GestureCommand("Menu.File.ProjectFile.Save", OnSaveExecuted, IsNotCommunicating)
            {
                Icon = AppManager.This.GetImageResource("SaveIcon"),
                Gesture = ShortCutUtility.SaveProject
            };

            SaveAsCommand = new GestureCommand("Menu.File.ProjectFile.SaveAs", OnSaveAsExecuted, IsNotCommunicating)
            {
                Icon = AppManager.This.GetImageResource("SaveAsIcon")
            };

            CloseCommand = new GestureCommand("Menu.File.ProjectFile.Close", OnCloseExecuted, IsNotCommunicating)
            {
                Icon = AppManager.This.GetImageResource("CloseIcon")
            };

            ExitCommand = new GestureCommand("Menu.File.Exit", OnExitExecuted)
            {
                Gesture = ShortCutUtility.Exit
            };

            // Rename and AddIO need a selected module. AddNA needs the selected item to be a
            // Project or a SolmetorNA, the two model cases OnAddNAExecuted handles besides tree
            // nodes. All three also require IsNotCommunicating.
            RenameCommand = new GestureCommand("Menu.Edit.Rename", OnRenameExecuted, () => IsNotCommunicating() && SolutionManager.This.SelectedModule != null)
            {
                Icon = AppManager.This.GetImageResource("RenameIcon"),
                Gesture = ShortCutUtility.Rename
            };

            AddNACommand = new GestureCommand("Menu.Edit.AddNA", OnAddNAExecuted, () => IsNotCommunicating() && (SolutionManager.This.SelectedItem is Project || SolutionManager.This.SelectedItem is SolmetorNA))
            {
                Icon = AppManager.This.GetImageResource("AddNAIcon"),
                Gesture = ShortCutUtility.AddNA
            };

            AddIOCommand = new GestureCommand("Menu.Edit.AddIO", OnAddIOExecuted, () => IsNotCommunicating() && SolutionManager.This.SelectedModule != null)
            {
                Icon = AppManager.This.GetImageResource("AddIOIcon"),
                Gesture = ShortCutUtility.AddIO
            };

            // Delete, MoveUp and MoveDown are enabled by any selected item while not
            // communicating, although their handlers act on the command parameter rather than on
            // the selection.
            DeleteCommand = new GestureCommand("Menu.Edit.Delete", OnDeleteExecuted, () => IsNotCommunicating() && SolutionManager.This.SelectedItem != null)
            {
                Icon = AppManager.This.GetImageResource("DeleteIcon"),
                Gesture = ShortCutUtility.Delete
            };

            MoveUpCommand = new GestureCommand("Menu.Edit.MoveUp", OnMoveUpExecuted, () => IsNotCommunicating() && SolutionManager.This.SelectedItem != null)
            {
                Icon = AppManager.This.GetImageResource("MoveUpIcon"),
                Gesture = ShortCutUtility.MoveUp
            };

            MoveDownCommand = new GestureCommand("Menu.Edit.MoveDown", OnMoveDownExecuted, () => IsNotCommunicating() && SolutionManager.This.SelectedItem != null)
            {
                Icon = AppManager.This.GetImageResource("MoveDownIcon"),
                Gesture = ShortCutUtility.MoveDown
            };

            // Auto scan is blocked during communication. The handler opens the scan window only
            // when the parameter is a Project.
            AutoScanCommand = new GestureCommand("Menu.Online.AutoScan", OnAutoScanExecuted, IsNotCommunicating)
            {
                Icon = AppManager.This.GetImageResource("AutoScanIcon"),
                Gesture = ShortCutUtility.AutoScan
            };

            AboutCommand = new GestureCommand("Menu.Help.About", OnAboutExecuted)
            {
                Icon = AppManager.This.GetImageResource("AboutIcon"),
                Gesture = ShortCutUtility.About
            };

            UserManualCommand = new GestureCommand("Menu.Help.UserManual", OnUserManualExecuted)
            {
                Icon = AppManager.This.GetImageResource("UserManualIcon"),
                Gesture = ShortCutUtility.UserManual
            };

            UpdateHistoryCommand = new GestureCommand("Menu.Help.UpdateHistory", OnUpdateHistoryExecuted)
            {
                Icon = AppManager.This.GetImageResource("UpdateHistoryIcon"),
                Gesture = ShortCutUtility.UpdateHistory
            };

            ValidationCheckCommand = new GestureCommand("Menu.Edit.ValidationCheck", OnValidationCheckExecuted, IsNotCommunicating)
            {
                Icon = AppManager.This.GetImageResource("ValidationCheckIcon"),
                Gesture = ShortCutUtility.ValidationCheck
            };

            // No predicate is given, so this context-menu command stays enabled even while the
            // project communicates.
            OpenFolderInFileExplorerCommand = new GestureCommand("ContextMenu.Project.OpenFolderInFileExplorer", OnOpenFolderInExplorerExecuted)
            {
                Icon = AppManager.This.GetImageResource("OpenFolderInFileExplorerIcon"),
            };

            OnlineComparisonCommand = new GestureCommand("Menu.Online.OnlineComparison", OnOnlineComparisonExecuted, IsNotCommunicating)
            {
                Icon = AppManager.This.GetImageResource("OnlineComparisonIcon"),
                Gesture = ShortCutUtility.OnlineComparison
            };

            // Each start/stop pair uses opposite predicates over the same project flag, so with a
            // project selected exactly one of the pair is enabled. With no project selected both
            // are disabled, because every predicate first requires SelectedProject.
            MonitoringStartCommand = new GestureCommand("Menu.Online.MonitoringStart", OnMonitoringStartExecuted, IsNotMonitoring)
            {
                Icon = AppManager.This.GetImageResource("MonitoringStartIcon"),
                Gesture = ShortCutUtility.MonitoringStart
            };

            MonitoringStopCommand = new GestureCommand("Menu.Online.MonitoringStop", OnMonitoringStopExecuted, IsMonitoring)
            {
                Icon = AppManager.This.GetImageResource("MonitoringStopIcon"),
                Gesture = ShortCutUtility.MonitoringStop
            };

            SynchronizationStartCommand = new GestureCommand("Menu.Online.SynchronizationStart", OnSynchronizationStartExecuted, IsNotSynchronizing)
            {
                Icon = AppManager.This.GetImageResource("SynchronizationStartIcon"),
                Gesture = ShortCutUtility.SynchronizationStart
            };

            SynchronizationStopCommand = new GestureCommand("Menu.Online.SynchronizationStop", OnSynchronizationStopExecuted, IsSynchronizing)
            {
                Icon = AppManager.This.GetImageResource("SynchronizationStopIcon"),
                Gesture = ShortCutUtility.SynchronizationStop
            };

            // Process image transfers test the selected NA, while parameter transfers test the
            // selected module. CanModuleCommunicate turns a null selection into false. None of
            // these four commands consults IsNotCommunicating.
            ProcessImageDownloadCommand = new GestureCommand("View.ProcessImage.ToolBar.Download", OnProcessImageDownloadExecuted, () => CanModuleCommunicate(SolutionManager.This.SelectedNA))
            {
                Icon = AppManager.This.GetImageResource("DownloadIcon"),
                Gesture = ShortCutUtility.ProcessImageDownload
            };

            ProcessImageUploadCommand = new GestureCommand("View.ProcessImage.ToolBar.Upload", OnProcessImageUploadExecuted, () => CanModuleCommunicate(SolutionManager.This.SelectedNA))
            {
                Icon = AppManager.This.GetImageResource("UploadIcon"),
                Gesture = ShortCutUtility.ProcessImageUpload
            };

            ParameterDownloadCommand = new GestureCommand("View.Parameter.ToolBar.Download", OnParameterDownloadExecuted, () => CanModuleCommunicate(SolutionManager.This.SelectedModule))
            {
                Icon = AppManager.This.GetImageResource("DownloadIcon"),
                Gesture = ShortCutUtility.ParameterDownload
            };

            ParameterUploadCommand = new GestureCommand("View.Parameter.ToolBar.Upload", OnParameterUploadExecuted, () => CanModuleCommunicate(SolutionManager.This.SelectedModule))
            {
                Icon = AppManager.This.GetImageResource("UploadIcon"),
                Gesture = ShortCutUtility.ParameterUpload
            };

            // InquiryNA needs a selected NA and InquiryProject a selected project. Both also need
            // the selected project not to be communicating; the selection is tested first.
            InquiryNACommand = new GestureCommand("Menu.File.Inquiry.NA", OnInquiryNAExecuted, CanExecuteInquiryNA)
            {
                Icon = AppManager.This.GetImageResource("InquiryNAIcon")
            };

            InquiryProjectCommand = new GestureCommand("Menu.File.Inquiry.Project", OnInquiryExecuted, CanExecuteInquiryProject)
            {
                Icon = AppManager.This.GetImageResource("InquiryProjectIcon")
            };

            PDFCommand = new GestureCommand("Menu.File.Documentation.PDF", OnPdfExecuted, IsNotCommunicating)
            {
                Icon = AppManager.This.GetImageResource("PDFIcon")
            };

            ExcelCommand = new GestureCommand("Menu.File.Documentation.Excel", OnExcelExecuted, IsNotCommunicating)
            {
                Icon = AppManager.This.GetImageResource("ExcelIcon")
            };

            SettingsCommand = new GestureCommand("Menu.Options.Settings", OnSettingsExecuted)
            {
                Icon = AppManager.This.GetImageResource("SettingsIcon")
            };

            // PropertyCommand needs only a selected item and, unlike the edit commands, stays
            // enabled during communication. ImportedPropertyCommand has no predicate and uses a
            // separate handler, which opens AppManager's property window rather than the editable
            // one.
            PropertyCommand = new GestureCommand("Menu.Edit.Property", OnPropertyExecuted, () => SolutionManager.This.SelectedItem != null)
            {
                Icon = AppManager.This.GetImageResource("PropertyIcon"),
                Gesture = ShortCutUtility.Properties
            };

            ImportedPropertyCommand = new GestureCommand("Menu.Edit.Property", OnImportedPropertyExecuted)
            {
                Icon = AppManager.This.GetImageResource("PropertyIcon")
            };

            SpecificationCommand = new GestureCommand("Menu.Edit.Specification", OnSpecificationExecuted, () => SolutionManager.This.SelectedModule != null)
            {
                Icon = AppManager.This.GetImageResource("SpecificationIcon"),
                Gesture = ShortCutUtility.Specification
            };

            // The imported variant is derived from SpecificationCommand with null passed in place
            // of the SelectedModule predicate used above.
            ImportedSpecificationCommand = SpecificationCommand.DeriveWithCanExecute(null);

            // This is enabled only when a module is selected and reports HasOnlineDoc. The
            // null-conditional access with ?? false turns "no module selected" into false instead
            // of an exception.
            OnlineDocumentCommand = new GestureCommand("Menu.Edit.OnlineDocument", OnOnlineDocumentExecuted, () => SolutionManager.This.SelectedModule?.HasOnlineDoc ?? false)
            {
                Icon = AppManager.This.GetImageResource("OnlineDocumentIcon"),
                Gesture = ShortCutUtility.OnlineDocument
            };

            ImportedOnlineDocumentCommand = OnlineDocumentCommand.DeriveWithCanExecute(null);

            ManageExternalToolsCommand = new GestureCommand("Menu.Tools.ManageExternalTools", OnManageExternalToolsExecuted)
            {
                Icon = AppManager.This.GetImageResource("ToolIcon")
            };

            // These two are plain RelayCommands with no text key, icon or predicate. Their
            // handlers act only on a ToolItem or a string path respectively and ignore any other
            // parameter.
            ToolCommand = new RelayCommand(OnToolExecuted);
            OpenRecentFileCommand = new RelayCommand(OnOpenRecentFileExecuted);

            // No predicate is given. OnCheckForUpdatesExecuted instead checks communication across
            // all projects when it runs.
            CheckForUpdatesCommand = new GestureCommand("Menu.Help.CheckForUpdates", OnCheckForUpdatesExecuted)
            {
                Icon = AppManager.This.GetImageResource("CheckForUpdatesIcon")
            };

            // CanExecuteChangeIPAddress tests the selected item, while OnChangeIPAddressExecuted
            // acts on the command parameter.
            ChangeIPAddressCommand = new GestureCommand("View.ChangeIPAddress", OnChangeIPAddressExecuted, CanExecuteChangeIPAddress)
            {
                Icon = AppManager.This.GetImageResource("ChangeIPIcon")
            };

            // No predicate is given. Only a TempControllerComponent parameter leads to any action.
            ExecuteComponentCommand = new GestureCommand("ContextMenu.Component.Execute", OnExecuteComponentExecuted)
            {
                Icon = AppManager.This.GetImageResource("ExecuteIcon")
            };
        }

        #region Private Methods

        /// <summary>
        /// This returns true only for a selected project that is communicating. With no project
        /// selected, it and IsNotCommunicating both return false, so the two are not negations of
        /// each other.
        /// </summary>
        public bool IsCommunicating()
        {
            return SolutionManager.This.SelectedProject != null && SolutionManager.This.SelectedProject.IsCommunicating;
        }

        public bool IsNotCommunicating()
        {
            return SolutionManager.This.SelectedProject != null && !SolutionManager.This.SelectedProject.IsCommunicating;
        }

        /// <summary>
        /// This follows the same pattern as the communication pair: a null SelectedProject makes
        /// both IsNotMonitoring and IsMonitoring false.
        /// </summary>
        public bool IsNotMonitoring()
        {
            return SolutionManager.This.SelectedProject != null && !SolutionManager.This.SelectedProject.IsMonitoring;
        }

        public bool IsMonitoring()
        {
            return SolutionManager.This.SelectedProject != null && SolutionManager.This.SelectedProject.IsMonitoring;
        }

        /// <summary>
        /// As with monitoring, both synchronization checks return false when no project is
        /// selected.
        /// </summary>
        public bool IsNotSynchronizing()
        {
            return SolutionManager.This.SelectedProject != null && !SolutionManager.This.SelectedProject.IsSynchronizing;
        }

        public bool IsSynchronizing()
        {
            return SolutionManager.This.SelectedProject != null && SolutionManager.This.SelectedProject.IsSynchronizing;
        }

        /// <summary>
        /// A null module, for example when nothing is selected, yields false before CanCommunicate
        /// is read. Otherwise the module's own flag decides.
        /// </summary>
        static public bool CanModuleCommunicate(ISolmetorModule module)
        {
            if (module == null)
            {
                return false;
            }

            return module.CanCommunicate;
        }

        private bool CanExecuteInquiryNA()
        {
            return SolutionManager.This.SelectedNA != null && IsNotCommunicating();
        }

        private bool CanExecuteInquiryProject()
        {
            return SolutionManager.This.SelectedProject != null && IsNotCommunicating();
        }

        /// <summary>
        /// This creates a project through SolutionManager and ignores the parameter.
        /// </summary>
        private void OnNewProjectExecuted(object obj)
        {
            SolutionManager.This.NewProject();
        }

        /// <summary>
        /// The folder comes from the default project folder setting, read through null-conditional
        /// access. In design mode, or with no settings, it is null and the dialog gets no initial
        /// directory.
        /// </summary>
        private void OnOpenExecuted(object obj)
        {
            string initialDirectory = _settingsService?.Settings?.DefaultProjectFolder;

            // A null, empty or whitespace setting never reaches EnsureDirectoryExists. A set
            // folder is passed to it before the dialog is built with that folder as
            // InitialDirectory.
            if (!string.IsNullOrWhiteSpace(initialDirectory))
            {
                DirectoryUtility.EnsureDirectoryExists(initialDirectory, false);
            }

            var fileDialog = new OpenFileDialog()
            {
                ShowReadOnly = true,
                ValidateNames = true,
                CheckFileExists = true,
                CheckPathExists = true,
                InitialDirectory = initialDirectory,
                Filter = SolutionManager.This.FileFilter
            };

            // ShowDialog returns a nullable bool. Comparing it to true treats both false and null
            // as "do nothing", so OpenProject only receives a name accepted by a dialog with
            // CheckFileExists and CheckPathExists set.
            if (fileDialog.ShowDialog() == true)
            {
                SolutionManager.This.OpenProject(fileDialog.FileName);
            }
        }

        /// <summary>
        /// This saves in place only when the parameter is a Project that already has a file path. A
        /// project whose FilePath is null or empty is not saved by this command; choosing a
        /// location goes through OnSaveAsExecuted.
        /// </summary>
        private void OnSaveExecuted(object obj)
        {
            if (obj is Project project &&
                !string.IsNullOrEmpty(project.FilePath))
            {
                SolutionManager.This.SaveProject(project, project.FilePath);
            }
        }

        /// <summary>
        /// The dialog is seeded with the project's name and directory. OverwritePrompt makes it ask
        /// before an existing file is replaced, and AddExtension lets the filter add an extension
        /// the user omitted. SaveProject runs only when the dialog returns true and receives the
        /// chosen path.
        /// </summary>
        private void OnSaveAsExecuted(object obj)
        {
            if (obj is Project project)
            {
                var fileDialog = new SaveFileDialog()
                {
                    AddExtension = true,
                    CheckPathExists = true,
                    OverwritePrompt = true,
                    FileName = project.Name,
                    InitialDirectory = project.Directory,
                    Filter = SolutionManager.This.FileFilter
                };

                if (fileDialog.ShowDialog() == true)
                {
                    SolutionManager.This.SaveProject(project, fileDialog.FileName);
                }
            }
        }

        /// <summary>
        /// This closes the application's main window and ignores the parameter.
        /// </summary>
        private void OnExitExecuted(object obj)
        {
            Application.Current.MainWindow.Close();
        }

        /// <summary>
        /// Closing uses SolutionManager.DeleteItem with the same true argument OnDeleteExecuted
        /// passes, so a closed project goes through the same removal call as a deleted tree item.
        /// </summary>
        private void OnCloseExecuted(object obj)
        {
            if (obj is Project project)
            {
                SolutionManager.This.DeleteItem(project, true);
            }
        }

        /// <summary>
        /// Tree nodes are unwrapped by recursing on their Tag, so a node whose Tag is the model
        /// ends in the else branch. Any other parameter is cast with as, so Rename receives null
        /// when it is not an ISolmetorModule. The handlers for Delete, MoveUp, MoveDown and
        /// Property share this unwrap-then-recurse shape.
        /// </summary>
        private void OnRenameExecuted(object obj)
        {
            if (obj is TreeNode tree)
            {
                OnRenameExecuted(tree.Tag);
            }
            else
            {
                SolutionManager.This.Rename(obj as ISolmetorModule);
            }
        }

        /// <summary>
        /// This acts on the parameter, not on the selection. Any parameter other than a SolmetorNA
        /// is ignored.
        /// </summary>
        private void OnChangeIPAddressExecuted(object obj)
        {
            if (obj is SolmetorNA module)
            {
                AppManager.This.OpenChangeIPAddressSplashWindow(module);
            }
        }
        /// <summary>
        /// This is true only while not communicating and when the selected item is a SolmetorNA
        /// whose CanChangeIPAddress is set. Every other case, including no selection, falls through
        /// to false.
        /// </summary>
        private bool CanExecuteChangeIPAddress()
        {
            if (IsNotCommunicating() && SolutionManager.This.SelectedItem is SolmetorNA module)
            {
                if (module.CanChangeIPAddress)
                    return true;
            }
            return false;
        }

            /// <summary>
            /// There are three cases. A tree node is unwrapped. A Project gets the new NA appended
            /// through AddNA. A SolmetorNA gets the new NA inserted after it in its project's
            /// NAList. In both model cases the add window runs first, and nothing changes unless it
            /// returns a SolmetorNA.
            /// </summary>
            private void OnAddNAExecuted(object obj)
        {
            if (obj is TreeNode tree)
            {
                OnAddNAExecuted(tree.Tag);
            }
            else if (obj is Project project)
            {
                if (AppManager.This.OpenAddNAWindow() is SolmetorNA na)
                {
                    SolutionManager.This.AddNA(project, na, true);
                }
            }
            else if (obj is SolmetorNA naTemp)
            {
                // The insert position is the chosen NA's index plus one. For example, with the
                // chosen NA at index 2 of NAList, the new NA goes to index 3, directly after it,
                // and the entries from the old index 3 onward move down by one.
                if (AppManager.This.OpenAddNAWindow() is SolmetorNA na)
                {
                    // We need to count NA to NA. 
                    SolutionManager.This.InsertNA(naTemp.Project, na, naTemp.Project.NAList.IndexOf(naTemp) + 1, true);
                }
            }
        }

        /// <summary>
        /// The add IO window always works on an NA. A SolmetorNA is passed directly, and a
        /// SolmetorIO is replaced by its NA. Other types are ignored.
        /// </summary>
        private void OnAddIOExecuted(object obj)
        {
            if (obj is TreeNode tree)
            {
                OnAddIOExecuted(tree.Tag);
            }
            else if (obj is SolmetorNA na)
            {
                AppManager.This.OpenAddIOWindow(na);
            }
            else if (obj is SolmetorIO io)
            {
                AppManager.This.OpenAddIOWindow(io.NA);
            }
        }

        /// <summary>
        /// After tree nodes are unwrapped, the model is deleted through SolutionManager. A
        /// parameter that is not an ISolmetorModel reaches DeleteItem as null.
        /// </summary>
        private void OnDeleteExecuted(object obj)
        {
            if (obj is TreeNode tree)
            {
                OnDeleteExecuted(tree.Tag);
            }
            else
            {
                SolutionManager.This.DeleteItem(obj as ISolmetorModel, true);
            }
        }

        /// <summary>
        /// Tree nodes are unwrapped to their Tag. Anything else goes to SolutionManager.MoveUp cast
        /// as an ISolmetorModel, or as null if it is not one. OnMoveDownExecuted mirrors this, and
        /// OnPreviewKeyDown reaches the same two SolutionManager calls through Shift plus an arrow
        /// key.
        /// </summary>
        private void OnMoveUpExecuted(object obj)
        {
            if (obj is TreeNode tree)
            {
                OnMoveUpExecuted(tree.Tag);
            }
            else
            {
                SolutionManager.This.MoveUp(obj as ISolmetorModel);
            }
        }

        private void OnMoveDownExecuted(object obj)
        {
            if (obj is TreeNode tree)
            {
                OnMoveDownExecuted(tree.Tag);
            }
            else
            {
                SolutionManager.This.MoveDown(obj as ISolmetorModel);
            }
        }

        /// <summary>
        /// The auto scan window opens only when the parameter is a Project.
        /// </summary>
        private void OnAutoScanExecuted(object obj)
        {
            if (obj is Project project)
            {
                AppManager.This.OpenAutoScanWindow(project);
            }
        }

        private void OnAboutExecuted(object obj)
        {
            AppManager.This.OpenAboutWindow();
        }

        private void OnUserManualExecuted(object obj)
        {
            AppManager.This.OpenUserManualWindow();
        }

        private void OnUpdateHistoryExecuted(object obj)
        {
            AppManager.This.OpenUpdateHistoryWindow();
        }

        /// <summary>
        /// This opens the editable property window for the unwrapped model. Unlike the imported
        /// variant below, it does not unwrap ITreeViewNode, so such a parameter is cast directly to
        /// ISolmetorModel, or becomes null.
        /// </summary>
        internal void OnPropertyExecuted(object obj)
        {
            if (obj is TreeNode tree)
            {
                OnPropertyExecuted(tree.Tag);
            }
            else
            {
                AppManager.This.OpenEditablePropertyWindow(obj as ISolmetorModel);
            }
        }

        /// <summary>
        /// Two wrapper kinds are unwrapped by recursion before the window opens: a TreeNode through
        /// its Tag and an ITreeViewNode through its Module. A wrapper nested in another is
        /// therefore unwrapped one step per call. The result goes to OpenPropertyWindow, not to the
        /// editable window that OnPropertyExecuted uses.
        /// </summary>
        internal void OnImportedPropertyExecuted(object obj)
        {
            if (obj is TreeNode tree)
            {
                OnImportedPropertyExecuted(tree.Tag);
            }
            else if (obj is ITreeViewNode treeViewNode)
            {
                OnImportedPropertyExecuted(treeViewNode.Module);
            }
            else
            {
                AppManager.This.OpenPropertyWindow(obj as ISolmetorModel);
            }
        }

        /// <summary>
        /// The parameter is resolved to a window target. A tree node recurses on its Tag and a
        /// component recurses on its IO. A Project or SolmetorNA is used as it is, and a SolmetorIO
        /// is replaced by its NA. For example, a tree node holding a component whose IO is a
        /// SolmetorIO resolves to that IO's NA. Other types are ignored.
        /// </summary>
        private void OnValidationCheckExecuted(object obj)
        {
            if (obj is TreeNode tree)
            {
                OnValidationCheckExecuted(tree.Tag);
            }
            else if (obj is IComponent component)
            {
                OnValidationCheckExecuted(component.IO);
            }
            else if (obj is Project || obj is SolmetorNA)
            {
                AppManager.This.OpenValidationCheckWindow(obj as ISolmetorModel);
            }
            else if (obj is SolmetorIO io)
            {
                AppManager.This.OpenValidationCheckWindow(io.NA);
            }
        }

        /// <summary>
        /// This uses the same resolution as the validation check, ending in
        /// OpenOnlineComparisonWindow. The window therefore opens for a project or an NA, never for
        /// a single IO.
        /// </summary>
        private void OnOnlineComparisonExecuted(object obj)
        {
            if (obj is TreeNode tree)
            {
                OnOnlineComparisonExecuted(tree.Tag);
            }
            else if (obj is IComponent component)
            {
                OnOnlineComparisonExecuted(component.IO);
            }
            else if (obj is Project || obj is SolmetorNA)
            {
                AppManager.This.OpenOnlineComparisonWindow(obj as ISolmetorModel);
            }
            else if (obj is SolmetorIO io)
            {
                AppManager.This.OpenOnlineComparisonWindow(io.NA);
            }
        }

        /// <summary>
        /// The process image view is activated before monitoring is awaited, so IsActive is already
        /// set while StartMonitoringAsync runs. Because the handler is async void, the command's
        /// execution returns to the caller at the first await.
        /// </summary>
        private async void OnMonitoringStartExecuted(object obj)
        {
            if (obj is Project project)
            {
                ViewManager.This.ProcessImageViewModel.IsActive = true;
                await CommManager.This.StartMonitoringAsync(project);
            }
        }

        /// <summary>
        /// Synchronization follows the same order: the parameter view is activated before
        /// StartSynchronizeAsync is awaited.
        /// </summary>
        private async void OnSynchronizationStartExecuted(object obj)
        {
            if (obj is Project project)
            {
                ViewManager.This.ParameterViewModel.IsActive = true;
                await CommManager.This.StartSynchronizeAsync(project);
            }
        }


        /// <summary>
        /// Monitoring stops only when AppManager's confirmation returns true. The stop is awaited
        /// on the project itself with LogService.This passed in, while starting went through
        /// CommManager.
        /// </summary>
        private async void OnMonitoringStopExecuted(object obj)
        {
            if (obj is Project project)
            {
                if (AppManager.This.ConfirmStopMonitoring(project))
                {
                    await project.StopMonitoringAsync(LogService.This);
                }
            }
        }

        /// <summary>
        /// Synchronization stops the same way: confirmation first, then an awaited stop on the
        /// project with the log service.
        /// </summary>
        private async void OnSynchronizationStopExecuted(object obj)
        {
            if (obj is Project project)
            {
                if (AppManager.This.ConfirmStopSynchronization(project))
                {
                    await project.StopSynchronizeAsync(LogService.This);
                }
            }
        }

        /// <summary>
        /// The parameter is ignored and the selected NA is used, which is the same selection the
        /// predicate checks through CanModuleCommunicate. Upload below follows the same pattern.
        /// </summary>
        private void OnProcessImageDownloadExecuted(object obj)
        {
            if (SolutionManager.This.SelectedNA is SolmetorNA module)
            {
                AppManager.This.OpenProcessImageDownloadSplashWindow(module);
            }
        }

        private void OnProcessImageUploadExecuted(object obj)
        {
            if (SolutionManager.This.SelectedNA is SolmetorNA module)
            {
                AppManager.This.OpenProcessImageUploadSplashWindow(module);
            }
        }

        /// <summary>
        /// For a selected NA, a scope window titled with the localized upload header runs first. A
        /// null result ends the command; otherwise its value is passed to the upload window. A
        /// selected IO skips the scope window and passes false. Other module types do nothing, and
        /// parameter download below follows the same flow with the download header.
        /// </summary>
        private void OnParameterUploadExecuted(object obj)
        {
            if (SolutionManager.This.SelectedModule is SolmetorNA na)
            {
                var result = AppManager.This.OpenScopeSettingWindow(LanguageManager.This.UI["View.Parameter.ToolBar.Upload.Header"], na);

                if (result.HasValue)
                {
                    AppManager.This.OpenParameterUploadSplashWindow(na, result.Value);
                }
            }
            else if (SolutionManager.This.SelectedModule is SolmetorIO io)
            {
                AppManager.This.OpenParameterUploadSplashWindow(io, false);
            }
        }

        private void OnParameterDownloadExecuted(object obj)
        {
            if (SolutionManager.This.SelectedModule is SolmetorNA na)
            {
                var result = AppManager.This.OpenScopeSettingWindow(LanguageManager.This.UI["View.Parameter.ToolBar.Download.Header"], na);

                if (result.HasValue)
                {
                    AppManager.This.OpenParameterDownloadSplashWindow(na, result.Value);
                }
            }
            else if (SolutionManager.This.SelectedModule is SolmetorIO io)
            {
                AppManager.This.OpenParameterDownloadSplashWindow(io, false);
            }
        }

        /// <summary>
        /// The project inquiry window opens only when the parameter is a Project. The NA variant
        /// below requires a SolmetorNA.
        /// </summary>
        private void OnInquiryExecuted(object obj)
        {
            if (obj is Project project)
            {
                AppManager.This.OpenInquiryWindow(project);
            }
        }

        private void OnInquiryNAExecuted(object obj)
        {
            if (obj is SolmetorNA na)
            {
                AppManager.This.OpenInquiryWindow(na);
            }
        }

        /// <summary>
        /// The selected item is captured before the export window opens and is sent afterwards in a
        /// SelectedItemUpdateMessage from this manager. Messenger recipients therefore receive the
        /// item that was selected before the export. A null path from the save dialog ends the
        /// command with no export.
        /// </summary>
        private void OnExcelExecuted(object obj)
        {
            if (obj is Project project)
            {
                var filePath = AppManager.This.OpenDocumentSaveFileDialog(_excelService, project.Name);

                if (filePath is not null)
                {
                    var item = SolutionManager.This.SelectedItem;
                    AppManager.This.OpenDocumentSplashWindow(_excelService, project, filePath);

                    Messenger.Default.Send(new SelectedItemUpdateMessage(this, item));
                }
            }
        }

        /// <summary>
        /// PDF export follows the same dialog-then-window flow as Excel, using the PDF service. It
        /// neither captures the selection nor sends a message afterwards.
        /// </summary>
        private void OnPdfExecuted(object obj)
        {
            if (obj is Project project)
            {
                var filePath = AppManager.This.OpenDocumentSaveFileDialog(_pdfService, project.Name);

                if (filePath is not null)
                {
                    AppManager.This.OpenDocumentSplashWindow(_pdfService, project, filePath);
                }
            }
        }

        /// <summary>
        /// TreeNode and ITreeViewNode wrappers are unwrapped as in the imported property handler,
        /// and the specification service then opens the module. A parameter that is not an
        /// ISolmetorModule reaches OpenSpecification as null.
        /// </summary>
        internal void OnSpecificationExecuted(object obj)
        {
            if (obj is TreeNode tree)
            {
                OnSpecificationExecuted(tree.Tag);
            }
            else if (obj is ITreeViewNode treeViewNode)
            {
                OnSpecificationExecuted(treeViewNode.Module);
            }
            else
            {
                _specificationService.OpenSpecification(obj as ISolmetorModule);
            }
        }

        /// <summary>
        /// Wrappers are unwrapped the same way as for specifications, and the result goes to
        /// OpenOnlineDocument, as null when it is not an ISolmetorModule.
        /// </summary>
        internal void OnOnlineDocumentExecuted(object obj)
        {
            if (obj is TreeNode tree)
            {
                OnOnlineDocumentExecuted(tree.Tag);
            }
            else if (obj is ITreeViewNode treeViewNode)
            {
                OnOnlineDocumentExecuted(treeViewNode.Module);
            }
            else
            {
                _specificationService.OpenOnlineDocument(obj as ISolmetorModule);
            }
        }

        /// <summary>
        /// A ToolItem parameter is run through the tool service; any other parameter is ignored.
        /// </summary>
        private void OnToolExecuted(object obj)
        {
            if (obj is ToolItem tool)
            {
                _toolService.Execute(tool);
            }
        }

        private void OnSettingsExecuted(object obj)
        {
            AppManager.This.OpenSettingsWindow();
        }

        /// <summary>
        /// The recent-file menu item supplies the path as a string, which is opened without a
        /// dialog. Any other parameter is ignored.
        /// </summary>
        private void OnOpenRecentFileExecuted(object obj)
        {
            if (obj is string path)
            {
                SolutionManager.This.OpenProject(path);
            }
        }

        /// <summary>
        /// This provides keyboard handling from the key's preview event. Return opens the editable
        /// property window for the selected module. Left or Up, and Right or Down, move the
        /// selection to the previous or next item, or with Shift held move the selected item
        /// itself. Setting Handled on these keys stops further handlers from treating the press as
        /// handled-pending; other keys are left untouched.
        /// </summary>
        public void OnPreviewKeyDown(object obj, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                AppManager.This.OpenEditablePropertyWindow(SolutionManager.This.SelectedModule);
                e.Handled = true;
            }
            else if (e.Key == Key.Left || e.Key == Key.Up)
            {
                // Shift is tested with a bit mask, so Shift combined with Ctrl or Alt still counts
                // as Shift here.
                if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    SolutionManager.This.MoveUp(SolutionManager.This.SelectedItem);
                }
                else
                {
                    SolutionManager.This.SelectPrevItem(SolutionManager.This.SelectedItem);
                }

                e.Handled = true;
            }
            else if (e.Key == Key.Right || e.Key == Key.Down)
            {
                if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    SolutionManager.This.MoveDown(SolutionManager.This.SelectedItem);
                }
                else
                {
                    SolutionManager.This.SelectNextItem(SolutionManager.This.SelectedItem);
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// The Explorer argument is built from the project's file path. An existing file is passed
        /// with /select so Explorer shows it selected in its folder; for example, D:\work\p1 gives
        /// /select, "D:\work\p1", where the quotes keep a path with spaces together. If the file is
        /// missing, only its folder, D:\work, is passed. Exceptions from these steps are caught and
        /// passed to LogService.AddLog.
        /// </summary>
        private void OnOpenFolderInExplorerExecuted(object obj)
        {
            if (obj is Project project)
            {
                try
                {
                    var argument = string.Empty;

                    if (File.Exists(project.FilePath))
                    {
                        argument = "/select, \"" + project.FilePath + "\"";
                    }
                    else
                    {
                        argument = Path.GetDirectoryName(project.FilePath);
                    }

                    Process.Start("explorer.exe", argument);
                }
                catch (Exception ex)
                {
                    LogService.This.AddLog(ex, false);
                }
            }
        }

        private void OnManageExternalToolsExecuted(object obj)
        {
            AppManager.This.OpenExternalToolManagementWindow();
        }

        /// <summary>
        /// The check is refused while any project communicates, across all projects and not only
        /// the selected one. Otherwise the check splash window returns its view model, and the task
        /// result and manifests are read from it.
        /// </summary>
        private void OnCheckForUpdatesExecuted(object obj)
        {
            if (SolutionManager.This.IsAnyProjectCommunicating())
            {
                AppManager.This.ShowStopCommunicateToCheckForUpdates();
            }
            else
            {
                var viewModel = AppManager.This.OpenCheckForUpdatesSplashWindow();

                // Task.Exception is an AggregateException, so its InnerException is the first
                // failure recorded; that failure is shown in a message box. If a faulted task has
                // no inner exception, no message appears and the method ends.
                if (viewModel.WorkTask.IsFaulted)
                {
                    Exception innerException = viewModel.WorkTask.Exception?.InnerException;

                    if (innerException is not null)
                    {
                        MessageBoxUtility.Show(innerException, MessageBoxButton.OK);
                        return;
                    }
                }
                else
                {
                    // When release notes are present, the user confirms in a window, and only a
                    // true result starts AutoUpdate with the version manifest. Without notes, the
                    // version manifest decides the logged code: ReleaseNotesRetrieveFailed if an
                    // update is available, otherwise LatestVersion.
                    ReleaseNoteManifest note = viewModel.ReleaseNoteManifest;

                    if (note is not null)
                    {
                        var result = AppManager.This.OpenUpdateConfirmWindow(note);

                        if (result)
                        {
                            _autoUpdateService.AutoUpdate(viewModel.VersionManifest);
                        }
                    }
                    else if (_autoUpdateService.IsUpdateAvailable(viewModel.VersionManifest))
                    {
                        LogService.This.AddLogWithMessageBox(AutoUpdateCode.ReleaseNotesRetrieveFailed);
                    }
                    else
                    {
                        LogService.This.AddLogWithMessageBox(AutoUpdateCode.LatestVersion);
                    }
                }
            }
        }

        /// <summary>
        /// Only a TempControllerComponent parameter opens a view. Its view model is created here
        /// from the settings service and that component.
        /// </summary>
        private void OnExecuteComponentExecuted(object obj)
        {
            if (obj is TempControllerComponent temp)
            {
                AppManager.This.OpenComponentView(new TempControllerComponentViewModel(_settingsService, temp));
            }
        }

        #endregion
    }
}
