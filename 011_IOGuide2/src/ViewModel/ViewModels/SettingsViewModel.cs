/*
 * Edits a clone of the application settings shown as a searchable parameter tree, so the original
 * stays as it was until the caller uses the dialog result. Replacing Settings, whether in the
 * constructor or through reset to default, rebuilds TreeModel. On a close that is not OK, the
 * original and the edited settings are compared as JSON, and the user must confirm before the
 * changes are dropped.
 */
using Common.Controls.TreeGridControl;
using Common.SolmetorParam;
using IOGuide2.Core;
using IOGuide2.Core.Attributes;
using IOGuide2.Core.Extensions;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Managers;
using IOGuide2.Models;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace IOGuide2.ViewModel.ViewModels
{
    [ManualHyperlink("ko-KR", "설정")]
    [ManualHyperlink("en-US", "Settings")]
    class SettingsViewModel : DialogViewModel
    {
        #region Fields

        /// <summary>
        /// Kept unchanged so that OnWindowClosing can detect edits.
        /// </summary>
        readonly Settings _originalSettings;
        Settings _settings;
        bool _caseSensitive;
        string _searchText;
        object _selectedValue;
        ConfigurationTreeModel _treeModel;
        #endregion

        #region Properties

        public Settings Settings
        {
            get => _settings;
            private set
            {
                if (Set(ref _settings, value))
                    TreeModel = Settings != null ? new ConfigurationTreeModel(Settings) : null;
            }
        }
        public ConfigurationTreeModel TreeModel
        {
            get => _treeModel;
            private set => Set(ref _treeModel, value);
        }

        public object SelectedValue
        {
            get => _selectedValue;
            set
            {
                if (Set(ref _selectedValue, value))
                    RaisePropertyChanged(nameof(SelectedParam));
            }
        }
        public IParam SelectedParam => SelectedValue as IParam;

        public bool IsConnectingLineVisible => string.IsNullOrEmpty(SearchText);
        public string SearchText
        {
            get => _searchText;
            set
            {
                if (Set(ref _searchText, value))
                    RaisePropertyChanged(nameof(IsConnectingLineVisible));
            }
        }
        public bool CaseSensitive
        {
            get => _caseSensitive;
            set
            {
                // Raising SearchText makes bindings that depend on it, such as the filter,
                // evaluate again with the new case rule.
                if (Set(ref _caseSensitive, value))
                    RaisePropertyChanged(nameof(SearchText));
            }
        }
        public Predicate<object> SearchFilter { get; }

        public override double Width
        {
            get => Properties.Settings.Default.SettingsViewWidth;
            set => Properties.Settings.Default.SettingsViewWidth = value;
        }
        public override double Height
        {
            get => Properties.Settings.Default.SettingsViewHeight;
            set => Properties.Settings.Default.SettingsViewHeight = value;
        }

        public ICommand OKCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand ResetToDefaultCommand { get; }
        #endregion

        #region Constructors

        public SettingsViewModel(Settings originalSettings) : base("SettingsIcon")
        {
            _originalSettings = originalSettings ?? throw new ArgumentNullException(nameof(originalSettings));
            Settings = originalSettings.Clone();
            Title = Core.Models.SingletonBase<LanguageManager>.This.UI["View.Settings.Title"];
            SearchFilter = OnSearchFilter;
            OKCommand = new GalaSoft.MvvmLight.Command.RelayCommand(OnOKExecuted);
            CancelCommand = new GalaSoft.MvvmLight.Command.RelayCommand(OnCancelExecuted);
            ResetToDefaultCommand = new GalaSoft.MvvmLight.Command.RelayCommand(OnResetToDefaultExecuted);
        }
        #endregion

        #region Methods

        /// <summary>
        /// An empty search shows everything. A tree node is judged by its Tag. A parameter passes
        /// when its name contains the text or when any descendant passes, so the parents of a match
        /// stay visible. Any other object is hidden.
        /// </summary>
        private bool OnSearchFilter(object obj)
        {
            if (string.IsNullOrEmpty(SearchText))
                return true;

            if (obj is TreeNode node)
                return OnSearchFilter(node.Tag);

            if (obj is IParam param)
            {
                if (param.Name.Contains(SearchText, CaseSensitive))
                    return true;

                if (param.Children != null)
                {
                    foreach (var child in param.Children)
                    {
                        if (OnSearchFilter(child))
                            return true;
                    }
                }
            }

            return false;
        }
        #endregion

        #region Event Handlers

        public void OnOKExecuted() => SetDialogResult(true);

        private void OnCancelExecuted() => SetDialogResult(false);

        /// <summary>
        /// After confirmation a fresh default Settings replaces the working copy, and its setter
        /// rebuilds the tree.
        /// </summary>
        private void OnResetToDefaultExecuted()
        {
            if (SingletonBase<AppManager>.This.ConfirmResetToDefault(Title))
                Settings = new Settings();
        }
        /// <summary>
        /// Only runs the check when the dialog result is not true. It compares both objects as JSON
        /// trees with DeepEquals, so only a real difference triggers the prompt; declining the
        /// prompt cancels the close.
        /// </summary>
        public override void OnWindowClosing(object sender, CancelEventArgs e)
        {
            if (!GetDialogResult())
            {
                var originalJson = JObject.FromObject(_originalSettings);
                var currentJson = JObject.FromObject(Settings);

                if (!JToken.DeepEquals(originalJson, currentJson))
                {
                    if (SingletonBase<AppManager>.This.ConfirmCloseWithoutSaving())
                        return;

                    e.Cancel = true;
                }
            }
        }
        #endregion
    }
}
