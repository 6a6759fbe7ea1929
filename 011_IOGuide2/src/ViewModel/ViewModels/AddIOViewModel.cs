/*
 * Runs a dialog for editing the IO expansion modules of one NA. The source tree lists the IO
 * series available for the NA's series category. Selecting a SolmetorIO there builds a property
 * tree, and its edits go onto a clone when that IO is added to the target list under TargetNANode.
 * Add, remove and move change that list, and only Apply copies it into TargetNA.IOExpansionSlot
 * and closes with a true result. The selection setters re-announce the derived properties that the
 * can-execute checks read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using IOGuide2.Commands;
using IOGuide2.Core.Attributes;
using IOGuide2.Core.Commands;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using IOGuide2.Managers;
using IOGuide2.Models;
using IOGuide2.Properties;
using Settings = IOGuide2.Properties.Settings;
using IOGuide2.Utilities;
using IOGuide2.ViewModels;

namespace IOGuide2.ViewModel.ViewModels
{

    [ManualHyperlink("ko-KR", "IO 모듈 추가")]
    [ManualHyperlink("en-US", "Add IO Modules")]

    internal class AddIOViewModel : DialogViewModel
    {
        #region Services

        private readonly IProductService _productService;

        #endregion

        #region Fields

        private bool _caseSensitive;
        private string _searchText;
        private object _selectedSourceValue;
        private object _selectedTargetValue;
        /// <summary>
        /// Property tree for the selected source IO. It is rebuilt or cleared in
        /// UpdateSelectedIOModule each time the source selection changes.
        /// </summary>
        private AddIOPropertyTreeModel _descTreeModel;

        #endregion

        #region Properties

        public SolmetorNA TargetNA { get; }
        public AddIOSourceTreeModel SourceTreeModel { get; }
        public AddIOTargetTreeModel TargetTreeModel { get; }

        public AddIOPropertyTreeModel DescTreeModel
        {
            get => _descTreeModel;
            private set => Set(ref _descTreeModel, value);
        }

        public NATreeViewNode TargetNANode { get; }
        /// <summary>
        /// Typed views of the selections. Each yields null when the selected object is not of that
        /// type, and the can-execute checks rely on this.
        /// </summary>
        public IOTreeViewNode TargetIONode => SelectedTargetValue as IOTreeViewNode;
        public SolmetorIO SourceIO => SelectedSourceValue as SolmetorIO;
        public ISolmetorModule TargetModule => (SelectedTargetValue as ITreeViewNode)?.Module;
        /// <summary>
        /// Connecting lines show only while the search text is null or empty.
        /// </summary>
        public bool IsConnectingLineVisible => string.IsNullOrEmpty(SearchText);

        /// <summary>
        /// Set once in the constructor to OnSearchFilter, which reads the current SearchText and
        /// CaseSensitive on every call.
        /// </summary>
        public Predicate<object> SearchFilter { get; }

        public object SelectedTargetValue
        {
            get => _selectedTargetValue;
            set
            {
                // Derived properties are re-announced only when the selection actually changes,
                // because Set returns false for an equal value.
                if (Set(ref _selectedTargetValue, value))
                {
                    RaisePropertyChanged(nameof(TargetIONode));
                    RaisePropertyChanged(nameof(TargetModule));
                }
            }
        }

        public object SelectedSourceValue
        {
            get => _selectedSourceValue;
            set
            {
                if (Set(ref _selectedSourceValue, value))
                {
                    // The property tree is rebuilt before SourceIO is announced, so DescTreeModel
                    // already matches the new source when SourceIO changes.
                    UpdateSelectedIOModule();
                    RaisePropertyChanged(nameof(SourceIO));
                }
            }
        }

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
                // Raising SearchText notifies anything bound to it even though the text itself is
                // unchanged.
                if (Set(ref _caseSensitive, value))
                    RaisePropertyChanged(nameof(SearchText));
            }
        }

        /// <summary>
        /// Dialog size is kept in Settings.Default rather than in this view model.
        /// </summary>
        public override double Width
        {
            get => Settings.Default.AddIOViewWidth;
            set => Settings.Default.AddIOViewWidth = value;
        }

        public override double Height
        {
            get => Settings.Default.AddIOViewHeight;
            set => Settings.Default.AddIOViewHeight = value;
        }

        #endregion

        #region Commands

        public ICommand AddCommand { get; }
        public ICommand ApplyCommand { get; }
        public ICommand RemoveCommand { get; }
        public ICommand RenameCommand { get; }
        public ICommand MoveUpCommand { get; }
        public ICommand MoveDownCommand { get; }
        public ICommand ExpandAllCommand { get; }
        public ICommand CollapseAllCommand { get; }
        public GestureCommand PropertyCommand { get; }
        public GestureCommand SourceSpecificationCommand { get; }
        public GestureCommand TargetSpecificationCommand { get; }
        public GestureCommand SourceOnlineDocumentCommand { get; }
        public GestureCommand TargetOnlineDocumentCommand { get; }

        #endregion

        public AddIOViewModel(SolmetorNA targetNA) : base("AddIOIcon")
        {
            _productService = CommonServiceLocator.ServiceLocator.Current.GetInstance<IProductService>();
            Title = SingletonBase<Core.Managers.LanguageManager>.This.UI["View.AddIO.Title"];


            TargetNA = targetNA ?? throw new ArgumentNullException(nameof(targetNA));
            // The source tree holds only the IO series that the product repository reports as
            // available for this NA's series category.
            SourceTreeModel = new AddIOSourceTreeModel(_productService.IOSeriesRepository.GetAvailableIOSeries(targetNA?.RepositoryValue?.NASeriesCategory));
            SearchFilter = OnSearchFilter;
            TargetNANode = new NATreeViewNode(TargetNA);
            TargetTreeModel = new AddIOTargetTreeModel(TargetNANode);

            ApplyCommand = new RelayCommand(OnApplyExecuted);
            AddCommand = new RelayCommand(OnAddExecuted, CanExecuteAdd);
            RemoveCommand = new RelayCommand(OnRemoveExecuted, CanExecuteTargetIONotNull);
            RenameCommand = new RelayCommand(OnRenameExecuted, CanExecuteTargetIONotNull);
            MoveUpCommand = new RelayCommand(OnMoveUpExecuted, CanExecuteTargetIONotNull);
            MoveDownCommand = new RelayCommand(OnMoveDownExecuted, CanExecuteTargetIONotNull);
            ExpandAllCommand = new RelayCommand(OnExpandAllExecuted);
            CollapseAllCommand = new RelayCommand(OnCollapseAllExecuted);
            // The shared specification and online-document commands are derived with local
            // can-execute checks tied to this dialog's source or target selection.
            SourceSpecificationCommand = SingletonBase<CommandsManager>.This.SpecificationCommand.DeriveWithCanExecute(() => SourceIO != null);
            TargetSpecificationCommand = SingletonBase<CommandsManager>.This.SpecificationCommand.DeriveWithCanExecute(() => TargetModule != null);
            SourceOnlineDocumentCommand = SingletonBase<CommandsManager>.This.OnlineDocumentCommand.DeriveWithCanExecute(() => SourceIO?.HasOnlineDoc ?? false);
            TargetOnlineDocumentCommand = SingletonBase<CommandsManager>.This.OnlineDocumentCommand.DeriveWithCanExecute(() => TargetModule?.HasOnlineDoc ?? false);

            // Enabled for any target selection, not only IO nodes, since OnPropertyExecuted also
            // handles NA and tree-node arguments.
            PropertyCommand = new GestureCommand("Menu.Edit.Property", OnPropertyExecuted, CanExecuteTargetValueNotNull)
            { Icon = SingletonBase<AppManager>.This.GetImageResource("PropertyIcon") };
        }


        /// <summary>
        /// Clears DescTreeModel when the source selection is not a SolmetorIO. Otherwise it builds
        /// a new tree over that IO with the version locked and properties editable.
        /// </summary>
        private void UpdateSelectedIOModule()
        {
            if (SourceIO is null)
            {
                DescTreeModel = null;
                return;
            }

            DescTreeModel = new AddIOPropertyTreeModel(TargetNANode, SourceIO, isVersionEditable: false, isPropertiesEditable: true);
        }

        /// <summary>
        /// Property-tree edits are applied to a clone rather than to SourceIO itself. Returns null
        /// when either the source IO or the tree is missing.
        /// </summary>
        private SolmetorIO GetIOModulesToAdd()
        {
            if (SourceIO is not null && DescTreeModel is not null)
            {
                var newIO = SourceIO.Clone();
                DescTreeModel.ApplyChangesTo(newIO);
                return newIO;
            }
            return null;
        }

        #region Useful Method

        /// <summary>
        /// The new node goes right after the selected target IO: with the selection at index 2 it
        /// lands at index 3. A negative index appends it at the end. The new node becomes the
        /// selection, and the result tells callers whether anything was added.
        /// </summary>
        private bool Add()
        {
            if (SourceIO is not null)
            {
                var newIONode = new IOTreeViewNode(GetIOModulesToAdd(), false);
                var targetIndex = TargetNANode.IOList.IndexOf(TargetIONode);

                if (targetIndex >= 0)
                {
                    TargetNANode.IOList.Insert(targetIndex + 1, newIONode);
                }
                else
                {
                    TargetNANode.IOList.Add(newIONode);
                }

                SelectedTargetValue = newIONode;
                return true;
            }
            return false;
        }

        private void Remove()
        {
            if (TargetIONode is not null)
            {
                var index = TargetNANode.IOList.IndexOf(TargetIONode);
                if (index >= 0)
                {
                    TargetNANode.IOList.Remove(TargetIONode);
                    // The removed node's index is passed on so the selection can move to whichever
                    // item now fills that place.
                    SelectNextItem(index);
                }
            }
        }

        private void Apply()
        {
            // Invalid configuration on the NA or on any IO node asks the user to confirm.
            // Declining returns without writing anything or closing the dialog.
            if (!TargetNANode.IsConfigValid || TargetNANode.IOList.Any(x => !x.IsConfigValid))
            {
                var result = SingletonBase<AppManager>.This.ConfirmConfigError();
                if (!result) return;
            }

            var currentIOs = TargetNA.IOExpansionSlot.Select(io => io).ToArray();
            var newIOs = TargetNANode.IOList.Select(node => node.Module).ToArray();
            // The slot is rewritten only when the module sequence differs in order or content
            // under default equality, so an unchanged list leaves IOExpansionSlot untouched.
            var isEqual = currentIOs.SequenceEqual(newIOs);

            if (!isEqual)
            {
                TargetNA.IOExpansionSlot.Clear();
                foreach (var node in TargetNANode.IOList)
                    TargetNA.IOExpansionSlot.Add(node.Module);
            }

            SetDialogResult(true);
        }

        /// <summary>
        /// Selects the item now at the removed index, or the last item if the removed one was last.
        /// Removing index 2 of three leaves two items; 2 is not less than 2, so index 1 is
        /// selected. An empty list leaves the selection as it is.
        /// </summary>
        private void SelectNextItem(int index)
        {
            if (TargetNANode.IOList.Any())
            {
                if (TargetNANode.IOList.Count > index)
                {
                    SelectedTargetValue = TargetNANode.IOList[index];
                }
                else
                {
                    SelectedTargetValue = TargetNANode.IOList.Last();
                }
            }
        }

        private bool OnSearchFilter(object obj) => SearchUtility.SearchAddView(obj, SearchText, CaseSensitive);

        private void SetTreeNodesExpand(IEnumerable<Common.Controls.TreeGridControl.TreeNode> treeNodes, bool isExpanded)
        {
            foreach (var node in treeNodes)
                node.IsExpanded = isExpanded;
        }

        #endregion

        #region Event Handler

        public void OnSourceItemPreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only a double click adds. The event is marked handled only when an IO was actually
            // added.
            if (e.ClickCount == 2)
            {
                e.Handled = Add();
            }
        }

        public void OnTargetItemMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Remove does nothing when the selected target is not an IO node.
            Remove();
        }

        #endregion

        #region CanExecute Methods

        private void OnAddExecuted(object obj) => Add();
        private bool CanExecuteAdd() => SourceIO is not null;
        private void OnRemoveExecuted(object obj) => Remove();
        /// <summary>
        /// Relies on RenameCommand's can-execute check to keep TargetIONode from being null.
        /// </summary>
        private void OnRenameExecuted(object obj) => SingletonBase<SolutionManager>.This.Rename(TargetIONode.Module);

        /// <summary>
        /// Dispatches on the argument's type, unwrapping tree nodes to their module or tag and
        /// calling itself again. An NA opens the general property window. An IO opens a tree with
        /// both version and properties editable, and a true result refreshes the configurator state
        /// of the target IO list.
        /// </summary>
        private void OnPropertyExecuted(object obj)
        {
            if (obj is ITreeViewNode treeViewNode)
            {
                OnPropertyExecuted(treeViewNode.Module);
            }
            else if (obj is Common.Controls.TreeGridControl.TreeNode treeNode)
            {
                OnPropertyExecuted(treeNode.Tag);
            }
            else if (obj is SolmetorNA nA)
            {
                SingletonBase<AppManager>.This.OpenPropertyWindow(nA);
            }
            else if (obj is SolmetorIO solmetorIO)
            {
                var treeModel = new AddIOPropertyTreeModel(TargetNANode, solmetorIO, isVersionEditable: true, isPropertiesEditable: true);
                var result = SingletonBase<AppManager>.This.OpenPropertyWindow(treeModel);
                if (result is true)
                {
                    TargetNANode.IOList.UpdateConfigurator();
                }
            }
        }

        private void OnMoveUpExecuted(object obj)
        {
            if (TargetIONode is not null)
            {
                // The node is captured before the move and selected again after it, so the
                // selection stays on the moved node.
                var item = TargetIONode;
                SingletonBase<SolutionManager>.This.MoveUp(TargetNANode.IOList, TargetIONode);
                SelectedTargetValue = item;
            }
        }

        private void OnMoveDownExecuted(object obj)
        {
            if (TargetIONode is not null)
            {
                var item = TargetIONode;
                SingletonBase<SolutionManager>.This.MoveDown(TargetNANode.IOList, TargetIONode);
                SelectedTargetValue = item;
            }
        }

        private bool CanExecuteTargetIONotNull() => TargetIONode is not null;
        private bool CanExecuteTargetValueNotNull() => SelectedTargetValue is not null;
        private void OnApplyExecuted(object obj) => Apply();
        /// <summary>
        /// Expand and collapse act only when the command parameter is a sequence of tree nodes. Any
        /// other parameter is ignored.
        /// </summary>
        private void OnExpandAllExecuted(object obj) { if (obj is IEnumerable<Common.Controls.TreeGridControl.TreeNode> nodes) SetTreeNodesExpand(nodes, true); }
        private void OnCollapseAllExecuted(object obj) { if (obj is IEnumerable<Common.Controls.TreeGridControl.TreeNode> nodes) SetTreeNodesExpand(nodes, false); }

        #endregion

    }
}
