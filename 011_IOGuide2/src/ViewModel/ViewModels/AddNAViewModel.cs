/*
 * Backs a dialog where the user picks a network adapter from a filterable category tree, renames
 * it and edits its properties before adding it. Setting SelectedValue to an adapter fills NewName
 * from it and builds a fresh property tree, after cleaning up the previous tree. OK validates the
 * name before setting a true dialog result. The caller should call GetNetworkAdapterToAdd before
 * CleanUp, because CleanUp clears the property tree and GetNetworkAdapterToAdd then returns null.
 * The dialog size is read from and written to user settings.
 */
using CommonServiceLocator;

using IOGuide2.Commands;
using IOGuide2.Core.Attributes;
using IOGuide2.Core.Commands;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using IOGuide2.Managers;
using IOGuide2.Models;
using IOGuide2.Properties;
using Settings = IOGuide2.Properties.Settings;
using IOGuide2.Utilities;

using System;
using System.Windows;
using System.Windows.Input;

namespace IOGuide2.ViewModel.ViewModels
{
    [ManualHyperlink("ko-KR", "네트워크 어댑터 추가")]
    [ManualHyperlink("en-US", "Add Network Adapter")]
    internal class AddNAViewModel : DialogViewModel
    {
        #region Field
        private readonly IProductService _productService;
        #endregion


        #region Public Property
        public AddNATreeModel TreeModel { get; }


        private NAPropertyTreeModel _descTreeModel;
        public NAPropertyTreeModel DescTreeModel
        {
            get => _descTreeModel;
            private set 
            {
                // The old tree is cleaned up on every replacement, including a replacement with
                // null, so each tree built for a selection is released once the selection moves
                // on.
                _descTreeModel?.CleanUp();
                Set(nameof(DescTreeModel),ref _descTreeModel, value);
            }
        }


        public Predicate<object> SearchFilter { get; }


        /// <summary>
        /// Null when nothing is selected or when the selected tree node is anything other than an
        /// adapter.
        /// </summary>
        public SolmetorNA SelectedNA => SelectedValue as SolmetorNA;


        /// <summary>
        /// The connecting line shows only while the search box is empty. The SearchText setter
        /// raises this property's change notice.
        /// </summary>
        public bool IsConnectingLineVisible => string.IsNullOrEmpty(SearchText);


        private string _searchText;
        public string SearchText
        {
            get => _searchText;
            set
            {
                if (Set(nameof(SearchText), ref _searchText, value))
                {
                    RaisePropertyChanged(nameof(IsConnectingLineVisible));
                }
            }
        }


        private bool _caseSensitive;
        public bool CaseSensitive
        {
            get => _caseSensitive;
            set
            {
                if (Set(nameof(CaseSensitive), ref _caseSensitive, value))
                {
                    // The search result depends on both the text and the case setting, so
                    // re-raising SearchText makes anything bound to it evaluate again with the new
                    // setting.
                    RaisePropertyChanged(nameof(SearchText));
                }
            }
        }


        private object _selectedValue;
        public object SelectedValue
        {
            get => _selectedValue;
            set
            {
                if (Set(nameof(SelectedValue), ref _selectedValue, value))
                {
                    // Name and property tree are rebuilt before SelectedNA is announced, so
                    // listeners of SelectedNA already see the matching NewName and DescTreeModel.
                    UpdateSelectedNetworkAdapter();
                    RaisePropertyChanged(nameof(SelectedNA));
                }
            }
        }


        private string _newName;
        public string NewName
        {
            get => _newName;
            set => Set(nameof(NewName), ref _newName, value);
        }


        public override double Width 
        { 
            get => Settings.Default.AddNAViewWidth; 
            set => Settings.Default.AddNAViewWidth = value; 
        }


        public override double Height 
        { 
            get => Settings.Default.AddNAViewHeight; 
            set => Settings.Default.AddNAViewHeight = value; 
        }


        public ICommand OKCommand { get; }


        public GestureCommand SpecificationCommand { get; }


        public GestureCommand OnlineDocumentCommand { get; }
        #endregion


        #region Constructor
        public AddNAViewModel() : base("AddNAIcon")
        {
            _productService = ServiceLocator.Current.GetInstance<IProductService>();

            Title = SingletonBase<LanguageManager>.This.UI["View.AddNA.Title"];

            SearchFilter = OnSearchFilter;

            TreeModel = new AddNATreeModel(_productService.NASeriesRepository.Categories);

            OKCommand = new RelayCommand(OnOKExecuted, CanExecuteOK);

            // Both derived commands need a selected adapter. The online document command also
            // needs HasOnlineDoc; with no selection, the comparison with true turns null into
            // false.
            SpecificationCommand = SingletonBase<CommandsManager>.This
                .SpecificationCommand.DeriveWithCanExecute(() => SelectedNA != null);

            OnlineDocumentCommand = SingletonBase<CommandsManager>.This
                .OnlineDocumentCommand.DeriveWithCanExecute(() => SelectedNA?.HasOnlineDoc == true);
        }
        #endregion


        #region Public Method
        public SolmetorNA GetNetworkAdapterToAdd()
        {
            // Also returns null after CleanUp, because CleanUp sets DescTreeModel to null.
            if (SelectedNA == null || DescTreeModel == null) return null;

            // Edits go to a clone instead of the selected adapter, which stays as it was in the
            // tree.
            var result = SelectedNA.Clone();
            result.Name = NewName;
            DescTreeModel.ApplyChangesTo(result);

            return result;
        }


        public void CleanUp()
        {
            if (DescTreeModel != null)
            {
                DescTreeModel.CleanUp();
                DescTreeModel = null;
            }
        }
        #endregion


        #region Private Method
        private void UpdateSelectedNetworkAdapter()
        {
            if (SelectedNA == null)
            {
                NewName = null;
                DescTreeModel = null;
                return;
            }

            NewName = SelectedNA.Name;
            DescTreeModel = new NAPropertyTreeModel(SelectedNA, false, true);
        }


        private bool OnSearchFilter(object obj) 
            => SearchUtility.SearchAddView(obj, SearchText, CaseSensitive);


        private void OnOKExecuted(object obj)
        {
            try
            {
                // If ValidateName throws a SolmetorException, no dialog result is set and the
                // error is shown in a message box. Other exception types propagate.
                SingletonBase<SolutionManager>.This.ValidateName(NewName);
                SetDialogResult(true);
            }
            catch (SolmetorException ex)
            {
                MessageBoxUtility.Show(ex, MessageBoxButton.OK);
            }
        }


        /// <summary>
        /// Only the selection is checked here; the name is validated when OK executes.
        /// </summary>
        private bool CanExecuteOK() => SelectedNA != null;
        #endregion
    }
}
