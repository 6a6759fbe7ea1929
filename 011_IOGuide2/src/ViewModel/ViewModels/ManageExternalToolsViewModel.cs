/*
 * Lets the user add, edit, remove and reorder the external tools held by an injected IToolService,
 * and saves the list when the window closes. Add and edit open a fresh ToolItemViewModel dialog
 * through OpenToolItemWindow and act only when that dialog returns true. Edit, remove and the two
 * move commands are enabled only while SelectedItem is set. Changes made during the session go
 * straight to the service; they are written to PathUtility.ExternalToolsFilePath in
 * OnWindowClosed.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using IOGuide2.Core.Attributes;
using IOGuide2.Core.Commands;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using IOGuide2.Core.Utilities;
using IOGuide2.Managers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace IOGuide2.ViewModel.ViewModels
{
    [ManualHyperlink("ko-KR", "외부 도구 관리")]
    [ManualHyperlink("en-US", "Manage External Tools")]
    public class ManageExternalToolsViewModel : DialogViewModel
    {
        #region Private Fields
        private ToolItem _selectedItem;
        #endregion

        public IToolService ToolService { get; }

        public ToolItem SelectedItem
        {
            get => _selectedItem;
            set => Set(ref _selectedItem, value);
        }

        #region Inherited from DialogViewModel
        public override double Width
        {
            get => Properties.Settings.Default.ManageExternalToolWidth;
            set => Properties.Settings.Default.ManageExternalToolWidth = value;
        }

        public override double Height
        {
            get => Properties.Settings.Default.ManageExternalToolHeight;
            set => Properties.Settings.Default.ManageExternalToolHeight = value;
        }
        #endregion

        public ICommand CloseCommand { get; }
        public ICommand AddCommand { get; }
        public ICommand EditCommand { get; }
        public ICommand RemoveCommand { get; }
        public ICommand MoveUpCommand { get; }
        public ICommand MoveDownCommand { get; }
        public ICommand OpenFolderCommand { get; }

        public ManageExternalToolsViewModel(IToolService toolService)
            : base("ToolIcon")
        {
            Title = LanguageManager.This.UI["View.ManageExternalTools.Title"];

            ToolService = toolService;

            CloseCommand = new RelayCommand(OnCloseExecuted);
            AddCommand = new RelayCommand(OnAddExecuted);
            EditCommand = new RelayCommand(OnEditExecuted, CanExecuteSelected);
            RemoveCommand = new RelayCommand(OnRemoveExecuted, CanExecuteSelected);
            MoveUpCommand = new RelayCommand(OnMoveUpExecuted, CanExecuteSelected);
            MoveDownCommand = new RelayCommand(OnMoveDownExecuted, CanExecuteSelected);
            OpenFolderCommand = new RelayCommand(OnOpenFolderExecuted);
        }

        /// <summary>
        /// Returns the tool dialog's view model when the user confirms it, or null when it is
        /// cancelled. A null toolItem means add mode with empty fields; otherwise the fields start
        /// from the item's name and path.
        /// </summary>
        private ToolItemViewModel OpenToolItemWindow(ToolItem toolItem = null)
        {
            // A new instance is taken on each call, so values from an earlier add or edit do not
            // carry over.
            var viewModel = SimpleIoc.Default.GetInstanceWithoutCaching<ToolItemViewModel>();

            if (toolItem == null)
            {
                viewModel.Title = LanguageManager.This.UI["View.ManageExternalTools.Text.Add"];
            }
            else
            {
                viewModel.Title = LanguageManager.This.UI["View.ManageExternalTools.Text.Edit"];
                viewModel.ToolName = toolItem.Name;
                viewModel.ToolPath = toolItem.ToolPath;
            }

            return _dialogService.ShowDialog(viewModel) == true ? viewModel : null;
        }

        private void OnAddExecuted(object obj)
        {
            var viewModel = OpenToolItemWindow();

            if (viewModel != null)
            {
                var toolItem = new ToolItem(viewModel.ToolName, viewModel.ToolPath);
                // The index passed to Insert is the selected item's index, or the current count
                // when nothing is selected. With three tools and the second one selected, 1 is
                // passed; with none selected, 3 is passed.
                var index = SelectedItem != null ? ToolService.ExternalTools.IndexOf(SelectedItem) : ToolService.ExternalTools.Count();
                ToolService.Insert(index, toolItem);
            }
        }

        private void OnEditExecuted(object obj)
        {
            // The selection is copied first, so the item edited is the one that was selected when
            // the command ran, even if SelectedItem changes while the dialog is open.
            var selectedItem = SelectedItem;

            if (selectedItem != null)
            {
                var viewModel = OpenToolItemWindow(selectedItem);

                if (viewModel != null)
                {
                    // The existing item is changed in place rather than replaced, so its position
                    // in the list stays the same.
                    selectedItem.Name = viewModel.ToolName;
                    selectedItem.ToolPath = viewModel.ToolPath;
                }
            }
        }

        private void OnRemoveExecuted(object obj)
        {
            if (SelectedItem != null)
            {
                ToolService.Remove(SelectedItem);
            }
        }

        private void OnMoveUpExecuted(object obj) => ToolService.MoveUp(SelectedItem);

        private void OnMoveDownExecuted(object obj) => ToolService.MoveDown(SelectedItem);

        private void OnOpenFolderExecuted(object obj) => AppManager.This.OpenFolder(PathUtility.ToolDirectory, false);

        private bool CanExecuteSelected() => SelectedItem != null;

        private void OnCloseExecuted(object obj) => SetDialogResult(true);

        /// <summary>
        /// Saving is tied to the window closing rather than to the close command, so closing by
        /// other means also saves, as long as this handler runs.
        /// </summary>
        public override void OnWindowClosed(object sender, EventArgs e)
        {
            ToolService.Save(PathUtility.ExternalToolsFilePath);
            base.OnWindowClosed(sender, e);
        }
    }
}
