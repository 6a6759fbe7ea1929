/*
 * Document pane that shows the parameters of the module chosen elsewhere, which arrives as a
 * SelectedModuleUpdateMessage. For each new module, the previous one is first taken offline, then
 * the new one becomes TargetModule, which rebuilds the ParameterTreeModel and resets the selection
 * to the module itself. Toolbar commands copy, paste and reset project values or copy online
 * values. When the module is synchronizing and able to communicate, resets and committed grid
 * edits go through a synchronize splash window; otherwise they change project values directly.
 */
using Common.SolmetorParam;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Messages;
using IOGuide2.Commands;
using IOGuide2.Managers;
using IOGuide2.Models;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Common.Controls.TreeGridControl;

namespace IOGuide2.ViewModel.ViewModels
{
    public class ParameterViewModel : DocumentViewModelBase
    {
        #region Properties

        private ISolmetorModule _targetModule;
        public ISolmetorModule TargetModule
        {
            get => _targetModule;
            // The side effects run only when Set reports a change, so re-sending the same module
            // keeps the current tree and selection. The tree is rebuilt before SelectedValue is
            // set, so the new tree already exists when SelectedParam's change is raised.
            private set
            {
                if (Set(ref _targetModule, value))
                {
                    UpdateTreeModel();
                    SelectedValue = value;
                }
            }
        }

        private object _selectedValue;
        public object SelectedValue
        {
            set
            {
                // SelectedParam is derived from SelectedValue, so its change notification has to
                // be raised by hand here.
                if (Set(ref _selectedValue, value))
                {
                    RaisePropertyChanged(nameof(SelectedParam));
                }
            }
            get => _selectedValue;
        }

        private ParameterTreeModel _treeModel;
        public ParameterTreeModel TreeModel
        {
            get => _treeModel;
            private set => Set(ref _treeModel, value);
        }

        /// <summary>
        /// Right after a module switch, SelectedValue holds the module itself, so this is null
        /// unless that object is also an IParam.
        /// </summary>
        public IParam SelectedParam => SelectedValue as IParam;

        #endregion

        #region Commands

        public GestureCommand ResetValueCommand { get; }
        public GestureCommand CopyValueCommand { get; }
        public GestureCommand PasteValueCommand { get; }
        public GestureCommand CopyOnlineValueCommand { get; }

        #endregion

        #region Constructor

        public ParameterViewModel() : base(LanguageManager.This.UI["View.Parameter.Title"], "ParameterIcon", "Parameter")
        {
            Messenger.Default.Register<SelectedModuleUpdateMessage>(this, OnSelectedModuleUpdateReceived);

            // The lambda is evaluated on each can-execute query, so the check always reads the
            // current TargetModule.
            CopyOnlineValueCommand = new GestureCommand("View.Parameter.ToolBar.CopyOnlineValue", OnCopyOnlineValueExecuted, () => CommandsManager.CanModuleCommunicate(TargetModule))
            {
                Icon = AppManager.This.GetImageResource("CopyOnlineValueIcon")
            };

            ResetValueCommand = new GestureCommand("View.Parameter.ToolBar.ResetValue", OnResetValueExecuted, CanExecuteResetValue)
            {
                Icon = AppManager.This.GetImageResource("ResetIcon")
            };

            CopyValueCommand = new GestureCommand("View.Parameter.ToolBar.CopyValue", OnCopyValueExecuted, CanExecuteCopyValue)
            {
                Icon = AppManager.This.GetImageResource("CopyIcon")
            };

            PasteValueCommand = new GestureCommand("View.Parameter.ToolBar.PasteValue", OnPasteValueExecuted, CanExecutePasteValue)
            {
                Icon = AppManager.This.GetImageResource("PasteIcon")
            };
        }

        #endregion

        #region Methods

        private void UpdateTreeModel()
        {
            // A null module clears the tree rather than building an empty one.
            TreeModel = TargetModule != null ? new ParameterTreeModel(TargetModule) : null;
        }

        /// <summary>
        /// Asks the user to confirm using the NA's display name. If confirmed, a synchronizing
        /// module goes through the synchronize-reset splash window; otherwise only the project
        /// value is reset in the solution.
        /// </summary>
        private void ParameterReset(SolmetorNA na, bool isSynchronizing)
        {
            if (AppManager.This.ConfirmResetParameterValue(na.DisplayName))
            {
                if (isSynchronizing)
                {
                    AppManager.This.OpenSynchronizeResetSplashWindow(na);
                }
                else
                {
                    SolutionManager.This.ParameterResetProjectValue(na);
                }
            }
        }

        /// <summary>
        /// Same flow as the NA overload, applied to a single IO module.
        /// </summary>
        private void ParameterReset(SolmetorIO io, bool isSynchronizing)
        {
            if (AppManager.This.ConfirmResetParameterValue(io.DisplayName))
            {
                if (isSynchronizing)
                {
                    AppManager.This.OpenSynchronizeResetSplashWindow(io);
                }
                else
                {
                    SolutionManager.This.ParameterResetProjectValue(io);
                }
            }
        }

        /// <summary>
        /// Same flow again for one communication parameter, shown to the user by its Name.
        /// </summary>
        private void ParameterReset(ICommParam commParam, bool isSynchronizing)
        {
            if (AppManager.This.ConfirmResetParameterValue(commParam.Name))
            {
                if (isSynchronizing)
                {
                    AppManager.This.OpenSynchronizeResetSplashWindow(commParam);
                }
                else
                {
                    SolutionManager.This.ParameterResetProjectValue(commParam);
                }
            }
        }

        /// <summary>
        /// When the pane switches away from a module that is not synchronizing, this puts its NA's
        /// parameters offline. For an IO module, the NA it belongs to is used, and an IO with no NA
        /// is skipped. A null module does nothing.
        /// </summary>
        private void ParameterSetOffline(ISolmetorModule module)
        {
            if (module != null && !module.IsSynchronizing)
            {
                if(module is SolmetorNA na)
                {
                    na.SetParameterOffline();
                }
                else if(module is SolmetorIO io)
                {
                    io.NA?.SetParameterOffline();
                }
            }
        }

        private void OnCopyValueExecuted(object obj)
        {
            ClipboardManager.This.CopyParameter(TargetModule);
        }

        private bool CanExecuteCopyValue()
        {
            return TargetModule != null;
        }

        private void OnPasteValueExecuted(object obj)
        {
            ClipboardManager.This.PasteParameter(TargetModule);
        }

        private bool CanExecutePasteValue()
        {
            // With no copied value, paste is disabled; otherwise the copied value decides whether
            // it fits the target module.
            return ClipboardManager.This.ParameterCopyValue?.CanPaste(TargetModule) ?? false;
        }

        private void OnResetValueExecuted(object obj)
        {
            if (TargetModule != null)
            {
                // The mode is decided once from TargetModule, not from obj, so whichever NA, IO or
                // parameter row is passed is reset in the mode of the module shown in the pane.
                bool isSynchronizing = TargetModule.CanCommunicate && TargetModule.IsSynchronizing;
                if (obj is SolmetorNA na)
                {
                    ParameterReset(na, isSynchronizing);
                }
                else if (obj is SolmetorIO io)
                {
                    ParameterReset(io, isSynchronizing);
                }
                else if (obj is ICommParam commParam)
                {
                    // Read-only parameters are skipped without a message here, because
                    // CanExecuteResetValue only inspects SelectedValue and not the command
                    // parameter.
                    if(commParam.IsEditable)
                        ParameterReset(commParam, isSynchronizing);
                }
            }
        }

        private bool CanExecuteResetValue()
        {
            // An IParam selection enables reset only when it is editable. Any other non-null
            // selection, such as the module row, enables it.
            if (SelectedValue is IParam param)
            {
                return param.IsEditable;
            }
            return SelectedValue != null;
        }

        private void OnCopyOnlineValueExecuted(object obj)
        {
            if (obj is SolmetorNA na)
            {
                // Nothing is copied when the scope window returns null; otherwise its value goes
                // to the splash window as the second argument. For a single IO below, that
                // argument is fixed to false.
                var withIO = AppManager.This.OpenScopeSettingWindow(LanguageManager.This.UI["View.Parameter.ToolBar.CopyOnlineValue.Header"], na);
                if (withIO.HasValue)
                {
                    AppManager.This.OpenParameterCopyOnlineValueSplashWindow(na, withIO.Value);
                }
            }
            else if (obj is SolmetorIO io)
            {
                AppManager.This.OpenParameterCopyOnlineValueSplashWindow(io, false);
            }
        }

        /// <summary>
        /// Handles committed cells in the tree grid, but only for ICommParam nodes of a module that
        /// is both synchronizing and able to communicate. The old project raw value is saved first,
        /// then the editor's binding is pushed to the source at once, because the DataGrid raises
        /// this event before it commits the binding itself. Cancelled edits and other node types
        /// are left alone.
        /// </summary>
        public void OnTreeGridCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (e.EditAction == DataGridEditAction.Commit)
            {
                if (e.Row.DataContext is TreeNode node)
                {
                    if (node.Tag is ICommParam commParam)
                    {
                        if(TargetModule.IsSynchronizing && TargetModule.CanCommunicate)
                        {
                            var oldValue = commParam.ProjectRawValue;
                            if(e.EditingElement is TextBoxBase tbb)
                            {
                                tbb.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
                            }
                            else if(e.EditingElement is ComboBox cb)
                            {
                                cb.GetBindingExpression(Selector.SelectedValueProperty)?.UpdateSource();
                            }
                            // Example: a project value edited from 5 to 7 opens the synchronize
                            // window. A value left at 5 while the online value is 3 opens it too,
                            // so even an unchanged commit resynchronizes a mismatch.
                            if (!oldValue.Equals(commParam.ProjectRawValue) || !commParam.OnlineRawValue.Equals(commParam.ProjectRawValue))
                            {
                                AppManager.This.OpenSynchronizeSplashWindow(commParam, oldValue);
                            }
                        }
                    }
                }               
            }
        }

        private void OnSelectedModuleUpdateReceived(SelectedModuleUpdateMessage message)
        {
            // The outgoing module is taken offline before TargetModule is replaced, because after
            // the setter runs the old reference is gone.
            ParameterSetOffline(TargetModule);
            TargetModule = message.Module;
        }

        #endregion
    }
}
