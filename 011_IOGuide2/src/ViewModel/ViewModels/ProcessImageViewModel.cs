/*
 * Document pane for the process image of the NA held by the SelectionSyncViewModel base
 * (TargetNA), shown as a ProcessImageTreeModel rebuilt through UpdateTreeModel. Toolbar commands
 * copy and paste an IO module's process image through ClipboardManager, reset output project
 * values after user confirmation, start an online copy for an NA, and open the process image log
 * folder. Unlike the Parameter pane, copy and paste act on SolutionManager's selected module, and
 * resets never open a synchronize window.
 */
using Common.SolmetorParam;
using GalaSoft.MvvmLight.Messaging;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using IOGuide2.Commands;
using IOGuide2.Managers;
using IOGuide2.Messages;
using IOGuide2.Models;
using IOGuide2.Core.Utilities;
using IOGuide2.Properties;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace IOGuide2.ViewModel.ViewModels
{
    public class ProcessImageViewModel : SelectionSyncViewModel<ProcessImageTreeModel>
    {
        #region Properties

        /// <summary>
        /// Used only by OnDisplayModeUpdated to store the current display mode.
        /// </summary>
        private readonly ISettingsService _settingsService;

        #endregion

        #region Commands

        public GestureCommand CopyValueCommand { get; }
        public GestureCommand PasteValueCommand { get; }
        public GestureCommand ResetValueCommand { get; }
        public GestureCommand CopyOnlineValueCommand { get; }
        public GestureCommand OpenLogFolderCommand { get; }

        #endregion

        #region Constructor

        public ProcessImageViewModel(ISettingsService settingsService) : base(LanguageManager.This.UI["View.ProcessImage.Title"], "ProcessImageIcon", "ProcessImage")
        {
            _settingsService = settingsService;

            CopyOnlineValueCommand = new GestureCommand("View.ProcessImage.ToolBar.CopyOnlineValue", OnCopyOnlineValueExecuted, () => CommandsManager.CanModuleCommunicate(TargetNA))
            {
                Icon = AppManager.This.GetImageResource("CopyOnlineValueIcon")
            };

            ResetValueCommand = new GestureCommand("View.ProcessImage.ToolBar.ResetValue", OnResetValueExecuted, CanExecuteResetValue)
            {
                Icon = AppManager.This.GetImageResource("ResetIcon")
            };

            CopyValueCommand = new GestureCommand("View.ProcessImage.ToolBar.CopyValue", OnCopyValueExecuted, CanExecuteCopyValue)
            {
                Icon = AppManager.This.GetImageResource("CopyIcon")
            };

            PasteValueCommand = new GestureCommand("View.ProcessImage.ToolBar.PasteValue", OnPasteValueExecuted, CanExecutePasteValue)
            {
                Icon = AppManager.This.GetImageResource("PasteIcon")
            };

            // No can-execute check is passed, since opening the log folder depends on no
            // selection.
            OpenLogFolderCommand = new GestureCommand("View.ProcessImage.ToolBar.OpenLogFolder", OnOpenLogFolderExecuted, null)
            {
                Icon = AppManager.This.GetImageResource("OpenLogFolderIcon")
            };
        }

        #endregion

        #region Methods

        protected override void UpdateTreeModel()
        {
            // A null TargetNA clears the tree instead of building an empty one.
            TreeModel = TargetNA != null ? new ProcessImageTreeModel(TargetNA) : null;
        }

        /// <summary>
        /// One confirmation covers the whole NA. After it, every IO in the expansion slot has its
        /// Output project value reset, and inputs are left untouched.
        /// </summary>
        private void ProcessImageReset(SolmetorNA na)
        {
            if (AppManager.This.ConfirmResetProcessImageValue(na.DisplayName))
            {
                foreach(var io in na.IOExpansionSlot)
                {
                    SolutionManager.This.ParameterResetProjectValue(io.Output);
                }
            }
        }

        /// <summary>
        /// Resets only this IO's Output, after confirmation by display name.
        /// </summary>
        private void ProcessImageReset(SolmetorIO io)
        {
            if (AppManager.This.ConfirmResetProcessImageValue(io.DisplayName))
            {
                SolutionManager.This.ParameterResetProjectValue(io.Output);
            }
        }

        /// <summary>
        /// Resets one parameter's project value, after confirmation by its Name.
        /// </summary>
        private void ProcessImageReset(ICommParam commParam)
        {
            if (AppManager.This.ConfirmResetProcessImageValue(commParam.Name))
            {
                SolutionManager.This.ParameterResetProjectValue(commParam);
            }
        }

        private void OnCopyValueExecuted(object obj)
        {
            if (SolutionManager.This.SelectedModule is SolmetorIO io)
            {
                ClipboardManager.This.CopyProcessImage(io);
            }
        }

        private bool CanExecuteCopyValue()
        {
            // Copy needs the selected module to be an IO with an OutputLength above zero. An NA or
            // an IO without outputs disables it.
            if (SolutionManager.This.SelectedModule is SolmetorIO io)
            {
                return io.OutputLength > 0;
            }
            return false;
        }

        private void OnPasteValueExecuted(object obj)
        {
            if (SolutionManager.This.SelectedModule is SolmetorIO io)
            {
                ClipboardManager.This.PasteProcessImage(io);
            }
        }

        private bool CanExecutePasteValue()
        {
            // With nothing copied, paste is disabled; otherwise the copied value decides whether
            // it fits the selected module.
            return ClipboardManager.This.ProcessImageCopyValue?.CanPaste(SolutionManager.This.SelectedModule) ?? false;
        }

        private void OnCopyOnlineValueExecuted(object obj)
        {
            // Only an NA starts an online copy here; any other parameter does nothing.
            if (obj is SolmetorNA na)
            {
                AppManager.This.OpenProcessImageCopyOnlineValueSplashWindow(na);
            }
        }

        private void OnResetValueExecuted(object obj)
        {
            if (obj is SolmetorNA na)
            {
                ProcessImageReset(na);
            }
            else if (obj is SolmetorIO io)
            {
                ProcessImageReset(io);
            }
            else if (obj is ICommParam commParam)
            {
                ProcessImageReset(commParam);
            }
        }

        private bool CanExecuteResetValue()
        {
            // Same rule as the Parameter pane: an IParam needs IsEditable, and any other non-null
            // selection enables reset.
            if (SelectedValue is IParam param)
            {
                return param.IsEditable;
            }
            return SelectedValue != null;
        }

        private void OnOpenLogFolderExecuted(object obj)
        {
            AppManager.This.OpenFolder(PathUtility.ProcessImageLogDirectory, true);
        }
        #endregion

        /// <summary>
        /// Runs after a binding transfer on the display mode setting. It stores
        /// DisplayModeManager's current mode in the settings, then raises online and project value
        /// changes on the input and output of each IO under TargetNA so bound cells read their
        /// values again. Any exception is ignored by the empty catch.
        /// </summary>
        public void OnDisplayModeUpdated(object sender, DataTransferEventArgs e)
        {
            try
            {
                _settingsService.Settings.DisplayMode = DisplayModeManager.This.DisplayMode;

                if(TargetNA != null)
                {
                    foreach(var io in TargetNA.IOExpansionSlot)
                    {
                        if (io.Input != null)
                        {
                            io.Input.RaiseOnlineValueChanged();
                            io.Input.RaiseProjectValueChanged();
                        }
                        if (io.Output != null)
                        {
                            io.Output.RaiseOnlineValueChanged();
                            io.Output.RaiseProjectValueChanged();
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }

}
