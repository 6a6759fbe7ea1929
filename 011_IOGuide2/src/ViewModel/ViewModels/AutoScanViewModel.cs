/*
 * Runs the automatic-scan dialog: it starts a scan, shows the scanned NA items and their IO
 * modules as a tree, and applies the result to the project in one of three ways. ScanCommand runs
 * AutoScan, which stores the result in ScanResult; that setter rebuilds TreeModel and refreshes
 * CanApply and HasIncompatibleModule. ApplyCommand runs ApplyScanResult, which picks the scanned
 * items, asks for confirmation, builds configured NAs through CopyConfigurations and passes this
 * view model and that list to an apply splash window. ScanResultsApplyAsync is the internal entry
 * that copies online values into such a list. Options are kept in application settings, and
 * IsAsyncWorking stops the dialog from closing while a splash window is open.
 */
using Common.Controls.TreeGridControl;
using Common.SolmetorParam;
using IOGuide2.Core;
using IOGuide2.Core.Attributes;
using IOGuide2.Core.Commands;
using IOGuide2.Core.Extensions;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using IOGuide2.Managers;
using IOGuide2.Models;
using IOGuide2.Services;
using IOGuide2.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace IOGuide2.ViewModel.ViewModels
{
    [ManualHyperlink("ko-KR", "자동 스캔")]
    [ManualHyperlink("en-US", "Automatic Scan")]
    class AutoScanViewModel : DialogViewModel
    {
        #region Fields

        /// <summary>
        /// Resolved only outside design mode, so it stays null in the designer; it supplies the NA
        /// and IO clones that the copy methods build.
        /// </summary>
        readonly IProductService _productService;
        /// <summary>
        /// While true, OnWindowClosing cancels every attempt to close the dialog.
        /// </summary>
        bool _isAsyncWorking;
        ScanResult _scanResult;
        AutoScanTreeModel _treeModel;
        object _scanSelectedValue;
        object _applySelectedValue;
        #endregion

        #region Properties

        public Project Project { get; }
        /// <summary>
        /// Filtered view over Project.NAList that is used as the target list in OverwriteNA mode;
        /// FilterNA decides membership, so the view must be refreshed whenever ApplyOption or the
        /// scan selection changes.
        /// </summary>
        public ListCollectionView ProjectCollectionView { get; }

        public bool IsAsyncWorking
        {
            get { return _isAsyncWorking; }
            set { Set(ref _isAsyncWorking, value); }
        }

        public ScanResult ScanResult
        {
            get { return _scanResult; }
            set
            {
                // Only a real change rebuilds the tree, and both derived flags read ScanResult, so
                // they are raised again here.
                if (Set(ref _scanResult, value))
                {
                    TreeModel = new AutoScanTreeModel(ScanResult);
                    RaisePropertyChanged(nameof(CanApply));
                    RaisePropertyChanged(nameof(HasIncompatibleModule));
                }
            }
        }

        public AutoScanTreeModel TreeModel
        {
            get { return _treeModel; }
            private set { Set(ref _treeModel, value); }
        }

        public object ScanSelectedValue
        {
            get { return _scanSelectedValue; }
            set
            {
                if (Set(ref _scanSelectedValue, value))
                {
                    RaisePropertyChanged(nameof(ScanSelectedNA));
                    RaisePropertyChanged(nameof(CanApply));

                    // In OverwriteNA mode the project list shows only NAs whose DeviceID matches
                    // this selection, so a new selection has to re-run the filter.
                    if (ApplyOption == ScanApplyOption.OverwriteNA)
                        ProjectCollectionView.Refresh();
                }
            }
        }
        /// <summary>
        /// Target NA chosen in the project tree through OnTreeViewSelectedItemChanged; OverwriteNA
        /// also replaces it when a firmware update returns a new NA.
        /// </summary>
        public object ApplySelectedValue
        {
            get { return _applySelectedValue; }
            set
            {
                if (Set(ref _applySelectedValue, value))
                {
                    RaisePropertyChanged(nameof(CanApply));
                    RaisePropertyChanged(nameof(ApplySelectedNA));
                }
            }
        }
        /// <summary>
        /// Both casts yield null when the selected node is of any other type, and CanApply treats
        /// that as "nothing selected".
        /// </summary>
        public NAScanItem ScanSelectedNA => ScanSelectedValue as NAScanItem;
        public SolmetorNA ApplySelectedNA => ApplySelectedValue as SolmetorNA;

        public bool IsSelectable => ApplyOption == ScanApplyOption.OverwriteNA;
        /// <summary>
        /// Adding or overwriting the whole project needs only a scan result, while overwriting one
        /// NA also needs a scanned NA and a project NA to be selected.
        /// </summary>
        public bool CanApply
        {
            get
            {
                if (ScanResult == null)
                    return false;

                switch (ApplyOption)
                {
                    case ScanApplyOption.OverwriteProject:
                    case ScanApplyOption.AddToProject:
                        return true;

                    case ScanApplyOption.OverwriteNA:
                        if (ScanSelectedNA != null && ApplySelectedNA != null)
                            return true;
                        break;
                }

                return false;
            }
        }

        /// <summary>
        /// Stored in application settings, so the choice carries over to the next dialog. The
        /// setter refreshes the view because FilterNA shows every NA except in OverwriteNA mode.
        /// </summary>
        public ScanApplyOption ApplyOption
        {
            get { return Properties.Settings.Default.AutoScanApplyOption; }
            set
            {
                Properties.Settings.Default.AutoScanApplyOption = value;
                RaisePropertyChanged(nameof(ApplyOption));
                RaisePropertyChanged(nameof(CanApply));
                RaisePropertyChanged(nameof(IsSelectable));
                ProjectCollectionView.Refresh();
            }
        }
        public ScanOptions ScanOptions
        {
            get { return Properties.Settings.Default.AutoScanOptions; }
            set
            {
                Properties.Settings.Default.AutoScanOptions = value;
                RaisePropertyChanged(nameof(ScanOptions));
                RaisePropertyChanged(nameof(IsTcpScanOn));
                RaisePropertyChanged(nameof(IsSerialScanOn));
            }
        }
        public ValueScope CopyOptions
        {
            get { return Properties.Settings.Default.AutoScanCopyOptions; }
            set
            {
                Properties.Settings.Default.AutoScanCopyOptions = value;
                RaisePropertyChanged(nameof(CopyOptions));
                RaisePropertyChanged(nameof(IsCopyParameterOn));
                RaisePropertyChanged(nameof(IsCopyOutputValueOn));
            }
        }
        /// <summary>
        /// Sets or clears one bit through the CopyOptions setter, which raises both flag
        /// properties. For example, when CopyOptions is Parameter, setting IsCopyOutputValueOn to
        /// true gives Parameter | ProcessImage.
        /// </summary>
        public bool IsCopyParameterOn
        {
            get { return CopyOptions.HasFlag(ValueScope.Parameter); }
            set
            {
                if (value)
                    CopyOptions |= ValueScope.Parameter;
                else
                    CopyOptions &= ~ValueScope.Parameter;
            }
        }
        public bool IsCopyOutputValueOn
        {
            get { return CopyOptions.HasFlag(ValueScope.ProcessImage); }
            set
            {
                if (value)
                    CopyOptions |= ValueScope.ProcessImage;
                else
                    CopyOptions &= ~ValueScope.ProcessImage;
            }
        }

        /// <summary>
        /// Scan transport flags that work like the copy flags; CanExecuteScan needs at least one of
        /// them on.
        /// </summary>
        public bool IsTcpScanOn
        {
            get { return ScanOptions.HasFlag(ScanOptions.TCP); }
            set
            {
                if (value)
                    ScanOptions |= ScanOptions.TCP;
                else
                    ScanOptions &= ~ScanOptions.TCP;
            }
        }
        public bool IsSerialScanOn
        {
            get { return ScanOptions.HasFlag(ScanOptions.Serial); }
            set
            {
                if (value)
                    ScanOptions |= ScanOptions.Serial;
                else
                    ScanOptions &= ~ScanOptions.Serial;
            }
        }
        /// <summary>
        /// True when any item from GetAllScanItems reports IsCompatible as false, and false when
        /// there is no scan result yet.
        /// </summary>
        public bool HasIncompatibleModule
        {
            get
            {
                if (ScanResult != null)
                    return ScanResult.GetAllScanItems().Where(item => !item.IsCompatible).Any();

                return false;
            }
        }

        public ICommand ScanCommand { get; }
        public ICommand CloseCommand { get; }
        public ICommand ApplyCommand { get; }
        /// <summary>
        /// Dialog size is read from and written to application settings.
        /// </summary>
        public override double Width
        {
            get { return Properties.Settings.Default.AutoScanViewWidth; }
            set { Properties.Settings.Default.AutoScanViewWidth = value; }
        }
        public override double Height
        {
            get { return Properties.Settings.Default.AutoScanViewHeight; }
            set { Properties.Settings.Default.AutoScanViewHeight = value; }
        }
        #endregion

        #region Constructors

        public AutoScanViewModel(Project project) : base("AutoScanIcon")
        {
            if (!GalaSoft.MvvmLight.ViewModelBase.IsInDesignModeStatic)
                _productService = CommonServiceLocator.ServiceLocator.Current.GetInstance<IProductService>();

            Project = project ?? throw new ArgumentNullException(nameof(project));
            // Attaching the filter here means the view is filtered from its first use.
            ProjectCollectionView = new ListCollectionView(Project.NAList) { Filter = FilterNA };
            Title = Core.Models.SingletonBase<LanguageManager>.This.UI["View.AutoScan.Title"];

            ScanCommand = new RelayCommand(OnScanExecuted, CanExecuteScan);
            CloseCommand = new RelayCommand(OnCloseExecuted);
            ApplyCommand = new RelayCommand(OnApplyExecuted, CanExecuteApply);
        }
        #endregion

        #region Methods

        #region Copy Configuration

        /// <summary>
        /// Clones the scanned NA, adds it to the project, then adds clones of only those scanned IO
        /// items that have a RepositoryValue. The project selection is not moved along the way.
        /// </summary>
        private SolmetorNA AddNA(Project project, NAScanItem scannedNAItem)
        {
            var na = GetNAClone(scannedNAItem);
            SingletonBase<SolutionManager>.This.AddNA(project, na, selectionUpdate: false);

            foreach (var scanIO in scannedNAItem.IOList)
            {
                if (scanIO.RepositoryValue != null)
                {
                    var io = GetIOClone(scanIO);
                    SingletonBase<SolutionManager>.This.AddIO(na, io, selectionUpdate: false);
                }
            }

            return na;
        }
        private void OverwriteCommBus(SolmetorNA na, INAScanItem scanItem)
        {
            na.SetCommBus(scanItem.CommBus);
        }
        /// <summary>
        /// Removes every IO from the NA and rebuilds the list from the scan. Unlike AddNA it does
        /// not check RepositoryValue, but it skips any IO whose clone comes back null.
        /// </summary>
        private void OverwriteIOConfiguration(SolmetorNA na, INAScanItem scanItem)
        {
            SingletonBase<SolutionManager>.This.ClearIO(na);

            foreach (var scanIO in scanItem.IOList)
            {
                var io = _productService.IOGetClone(scanIO.RepositoryValue, scanIO.FirmwareVersion);
                if (io != null)
                    SingletonBase<SolutionManager>.This.AddIO(na, io, selectionUpdate: false);
            }
        }
        /// <summary>
        /// The clone is created from the scanned repository value and firmware version, then given
        /// the scanned comm bus.
        /// </summary>
        private SolmetorNA GetNAClone(NAScanItem scannedNAItem)
        {
            var naClone = _productService.NAGetClone(scannedNAItem.RepositoryValue, scannedNAItem.FirmwareVersion);
            naClone.SetCommBus(scannedNAItem.CommBus);

            return naClone;
        }
        private SolmetorIO GetIOClone(IOScanItem scannedIOItem)
        {
            return _productService.IOGetClone(scannedIOItem.RepositoryValue, scannedIOItem.FirmwareVersion);
        }
        /// <summary>
        /// When the firmware differs, NAUpdateVersion returns the NA to go on with, and
        /// ApplySelectedValue is moved to it so that the selection follows the updated instance.
        /// The comm bus and IO list are then taken from the scan. The method returns null when
        /// either argument is null.
        /// </summary>
        private SolmetorNA OverwriteNA(SolmetorNA na, INAScanItem scannedNAItem)
        {
            if (na != null && scannedNAItem != null)
            {
                if (na.FirmwareVersion != scannedNAItem.FirmwareVersion)
                {
                    na = SingletonBase<SolutionManager>.This.NAUpdateVersion(na, scannedNAItem.FirmwareVersion);
                    ApplySelectedValue = na;
                }

                OverwriteCommBus(na, scannedNAItem);
                OverwriteIOConfiguration(na, scannedNAItem);

                return na;
            }

            return null;
        }

        /// <summary>
        /// AddToProject and any other option fall through to true, so only the two overwrite modes
        /// ask the user.
        /// </summary>
        private bool ConfirmOverwrite()
        {
            switch (ApplyOption)
            {
                case ScanApplyOption.OverwriteProject:
                    return SingletonBase<AppManager>.This.ConfirmOverwriteProject(Title, Project);
                case ScanApplyOption.OverwriteNA:
                    return SingletonBase<AppManager>.This.ConfirmOverwriteNA(Title);
            }

            return true;
        }
        #endregion

        #region Command Methods

        /// <summary>
        /// The splash window runs the scan and returns a task-like result. The exception variable
        /// carries the outcome message in every case: the inner exception of a faulted scan,
        /// ScanFailed for a null result, or ScanCompleted with the scanned NA count. It is logged
        /// and then shown.
        /// </summary>
        private void AutoScan()
        {
            try
            {
                SingletonBase<LogService>.This.AddLog(AutoScanCode.ScanStarted);

                IsAsyncWorking = true;
                var result = SingletonBase<AppManager>.This.OpenAutoScanSplashWindow(ScanOptions);
                IsAsyncWorking = false;

                Exception exception = null;
                if (result.IsFaulted == true)
                {
                    exception = result.Exception?.InnerException;
                }
                else
                {
                    // The result is stored before it is checked, so a null result also replaces
                    // any earlier one.
                    ScanResult = result.Result;
                    exception = result.Result == null ?
                        new SolmetorException(AutoScanCode.ScanFailed) :
                        new SolmetorException(AutoScanCode.ScanCompleted, ScanResult.GetScannedNACount());
                }

                SingletonBase<LogService>.This.AddLog(exception, displayMessage: false);
                MessageBoxUtility.Show(exception, MessageBoxButton.OK);
            }
            catch (Exception ex)
            {
                SingletonBase<LogService>.This.AddLog(ex, displayMessage: false);
            }
            finally
            {
                // Reset here as well, so an exception thrown around the splash call cannot leave
                // the dialog unable to close.
                IsAsyncWorking = false;
            }
        }

        /// <summary>
        /// Stops with a warning when there are no items. Otherwise, once confirmed, the project is
        /// changed first and the splash window then runs the online copy, with closing blocked
        /// while it is open.
        /// </summary>
        private void ApplyScanResult()
        {
            var scannedNAItems = GetScannedNAItems();
            if (!scannedNAItems.Any())
            {
                MessageBox.Show(SingletonBase<LanguageManager>.This.UI["View.AutoScan.Message.NoItems"], Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            if (ConfirmOverwrite())
            {
                var naList = CopyConfigurations(scannedNAItems);
                IsAsyncWorking = true;
                SingletonBase<AppManager>.This.OpenAutoScanApplySplashWindow(this, naList);
                IsAsyncWorking = false;
            }
        }

        /// <summary>
        /// Starts one copy task per NA at once and waits for all of them; each task logs its own
        /// success or failure.
        /// </summary>
        internal async Task ScanResultsApplyAsync(List<SolmetorNA> naList, ValueScope copyOptions, CancellationToken cancelToken)
        {
            try
            {
                List<Task> taskList = new List<Task>();
                foreach (SolmetorNA na in naList)
                    taskList.Add(ScanResultApplyAsync(na, copyOptions, cancelToken));

                await Task.WhenAll(taskList);
            }
            catch { }
        }
        /// <summary>
        /// Copies parameters and/or process-image values, as chosen by the flags. The cancellation
        /// check after the copies makes a cancelled run log ApplyFailed instead of ApplyCompleted.
        /// The finally block sets the NA offline whether the copy succeeds, fails or is cancelled.
        /// </summary>
        private async Task ScanResultApplyAsync(SolmetorNA na, ValueScope copyOptions, CancellationToken cancelToken)
        {
            try
            {
                if (copyOptions.HasFlag(ValueScope.Parameter))
                    await SingletonBase<CommManager>.This.ParameterCopyOnlineValueAsync(na, true, cancelToken);
                if (copyOptions.HasFlag(ValueScope.ProcessImage))
                    await SingletonBase<CommManager>.This.ProcessImageCopyOnlineValueAsync(na, cancelToken);
                cancelToken.ThrowIfCancellationRequested();

                SingletonBase<LogService>.This.AddLog(AutoScanCode.ApplyCompleted, na.DisplayName);
            }
            catch (Exception ex)
            {
                SingletonBase<LogService>.This.AddLogWithException(AutoScanCode.ApplyFailed, ex, na.DisplayName);
            }
            finally
            {
                na.SetOffline();
            }
        }

        /// <summary>
        /// Outside OverwriteNA mode every NA passes. In that mode nothing passes until a scanned NA
        /// is selected, and then only project NAs with the same DeviceID pass. For example, if the
        /// scanned DeviceID is 3, only NAs with DeviceID 3 stay visible.
        /// </summary>
        private bool FilterNA(object value)
        {
            if (ApplyOption != ScanApplyOption.OverwriteNA)
                return true;

            if (ScanSelectedNA == null)
                return false;

            if (value is SolmetorNA na && ScanSelectedNA.DeviceID == na.DeviceID)
                return true;

            return false;
        }
        /// <summary>
        /// OverwriteNA mode works on just the selected scanned NA; the other modes take every
        /// scanned NA from the result.
        /// </summary>
        private List<NAScanItem> GetScannedNAItems()
        {
            if (ApplyOption == ScanApplyOption.OverwriteNA)
                return new List<NAScanItem>() { ScanSelectedNA };

            return ScanResult.GetScannedNAItems();
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// A firmware version edited through a binding can change module compatibility, so the
        /// warning flag is raised again.
        /// </summary>
        public void OnFirmwareVersionSourceUpdated(object sender, DataTransferEventArgs e) 
            => RaisePropertyChanged(nameof(HasIncompatibleModule));
        public void OnTreeViewSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e) 
            => ApplySelectedValue = e.NewValue;
        public override void OnWindowClosing(object sender, CancelEventArgs e)
        {
            if (IsAsyncWorking)
                e.Cancel = true;
        }
        #endregion

        #region Command Event Handlers

        /// <summary>
        /// Scanning and applying are ignored while the project is communicating.
        /// </summary>
        private void OnScanExecuted(object obj)
        {
            if (!Project.IsCommunicating)
                AutoScan();
        }
        private bool CanExecuteScan() => IsTcpScanOn || IsSerialScanOn;

        private void OnCloseExecuted(object obj) => SetDialogResult(true);

        private void OnApplyExecuted(object obj)
        {
            if (!Project.IsCommunicating && ScanResult != null)
                ApplyScanResult();
        }
        private bool CanExecuteApply() => CanApply;
        #endregion

        #endregion
        #region Actual Methods

        /// <summary>
        /// OverwriteProject clears the project's NA list before anything is copied. Items without a
        /// RepositoryValue are skipped. A failure on one item is logged under its name and the loop
        /// moves on, so the returned list may be shorter than the input.
        /// </summary>
        private List<SolmetorNA> CopyConfigurations(List<NAScanItem> scannedNAItems)
        {
            if (ApplyOption == ScanApplyOption.OverwriteProject)
                Project.NAList.Clear();

            var naList = new List<SolmetorNA>();

            foreach (var scannedNAItem in scannedNAItems)
            {
                if (scannedNAItem.RepositoryValue != null)
                {
                    try
                    {
                        naList.Add(CopyConfiguration(scannedNAItem));
                    }
                    catch (Exception ex)
                    {
                        SingletonBase<LogService>.This.AddLogWithException(AutoScanCode.CopyConfigurationFailed, ex, scannedNAItem.Name);
                    }
                }
            }

            return naList;
        }

        /// <summary>
        /// Both whole-project modes add a new NA; OverwriteNA rewrites the selected project NA. Any
        /// other option throws, and CopyConfigurations logs that as a copy failure.
        /// </summary>
        private SolmetorNA CopyConfiguration(NAScanItem scannedNAItem)
        {
            switch (ApplyOption)
            {
                case ScanApplyOption.OverwriteProject:
                case ScanApplyOption.AddToProject:
                    return AddNA(Project, scannedNAItem);

                case ScanApplyOption.OverwriteNA:
                    return OverwriteNA(ApplySelectedNA, scannedNAItem);
            }

            throw new NotImplementedException(ApplyOption.ToString());
        }
        #endregion
    }
}
