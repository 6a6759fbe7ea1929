/*
 * Backs a settings dialog that edits a clone of the given Config, so the caller's object stays
 * unchanged. A tree model built from the clone feeds a tree grid whose rows are filtered by
 * SearchFilter. The filter matches parameter names against SearchText and keeps any parameter that
 * has a matching descendant. OK and Cancel only set the dialog result. When the window closes
 * without a true result, the clone and the original are compared as JSON, and the user must
 * confirm before the changes are discarded.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using Common.Controls.TreeGridControl;
using Common.SolmetorParam;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json.Linq;

using IOGuide2.Core.Extensions;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Managers;
using IOGuide2.Models;
using IOGuide2.Properties;

namespace IOGuide2.ViewModel.ViewModels
{
    internal class ConfigurationViewModel : DialogViewModel
    {
        #region Member Variables
        private readonly Config _originalConfig;
        private bool _caseSensitive;
        private string _searchText;
        private object _selectedValue;
        private ConfigurationTreeModel _treeModel;
        #endregion

        #region Properties
        public Config Config { get; }
        public ConfigurationTreeModel TreeModel { get => _treeModel; private set => Set(ref _treeModel, value); }
        public object SelectedValue
        {
            get => _selectedValue;
            set
            {
                if (Set(ref _selectedValue, value))
                {
                    RaisePropertyChanged(nameof(SelectedParam));
                }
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
                {
                    RaisePropertyChanged(nameof(IsConnectingLineVisible));
                }
            }
        }
        /// <summary>
        /// Raising SearchText's change here makes bound filters run again when only case
        /// sensitivity changes.
        /// </summary>
        public bool CaseSensitive { get => _caseSensitive; set { if (Set(ref _caseSensitive, value)) { RaisePropertyChanged(nameof(SearchText)); } } }
        public Predicate<object> SearchFilter { get; }

        /// <summary>
        /// The dialog size is kept in the application's user settings rather than in this object.
        /// </summary>
        public override double Width { get => Settings.Default.ConfigurationViewWidth; set => Settings.Default.ConfigurationViewWidth = value; }
        public override double Height { get => Settings.Default.ConfigurationViewHeight; set => Settings.Default.ConfigurationViewHeight = value; }
        public ICommand OKCommand { get; }
        public ICommand CancelCommand { get; }

        #endregion

        #region Constructor
        public ConfigurationViewModel(Config originalConfig)
            : base("ConfigIcon")
        {
            _originalConfig = originalConfig ?? throw new ArgumentNullException(nameof(originalConfig));
            // Edits go to the clone, and _originalConfig is kept only for the comparison made on
            // close.
            Config = originalConfig.Clone();

            Title = LanguageManager.This.UI["View.Configuration.Title"];
            SearchFilter = OnSearchFilter;

            // The false argument is keepTargetAlive, so each command holds only a weak reference
            // to its handler.
            OKCommand = new RelayCommand(OnOKExecuted, false);
            CancelCommand = new RelayCommand(OnCancelExecuted, false);
        }

        #endregion

        bool OnSearchFilter(object obj)
        {
            if (string.IsNullOrEmpty(SearchText))
            {
                return true;
            }

            // A tree node is judged by the parameter in its Tag, so rows and parameters follow one
            // rule.
            if (obj is TreeNode node)
            {
                return OnSearchFilter(node.Tag);
            }
            else if (obj is IParam param)
            {
                if (param.Name.Contains(SearchText, CaseSensitive))
                {
                    return true;
                }
                // Recursion keeps an ancestor when any descendant matches; for example, searching
                // "Gain" keeps a group whose child is named "Gain2", even if the group's own name
                // does not match.
                if (param.Children != null && param.Children.Any(x => OnSearchFilter(x)))
                {
                    return true;
                }
            }

            return false;
        }

        public void OnTreeGridLoaded(object sender, RoutedEventArgs e)
        {
            // The model is built from the clone only once the grid has loaded.
            TreeModel = new ConfigurationTreeModel(Config);
        }

        public void OnTreeModelChanged(object sender, TreeModelChangedEventArgs e)
        {
            if (e.RootNode != null)
            {
                foreach (var treeNode in e.RootNode.AllNodes)
                {
                    if (treeNode.Tag is IParam param)
                    {
                        // Each node starts with its parameter's own visibility.
                        treeNode.IsVisible = param.IsVisible;
                    }
                }
            }
        }

        public void OnOKExecuted()
        {
            SetDialogResult(true);
        }

        void OnCancelExecuted()
        {
            SetDialogResult(false);
        }

        public override void OnWindowClosing(object sender, CancelEventArgs e)
        {
            if (!GetDialogResult())
            {
                // Comparing the serialized JSON catches an edit to any serialized property of the
                // cloned Config, which a reference check would miss.
                JObject json1 = JObject.FromObject(_originalConfig);
                JObject json2 = JObject.FromObject(Config);

                if (!JToken.DeepEquals(json1, json2))
                {
                    // The close goes ahead only if the user confirms; any other answer, including
                    // null, cancels it.
                    if (AppManager.This.ConfirmCloseWithoutSaving() == true)
                    {
                        return;
                    }

                    e.Cancel = true;
                }
            }
        }
    }
}
