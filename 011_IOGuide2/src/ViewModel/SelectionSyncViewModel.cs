/*
 * Base class for document views that show a tree for one network adapter and keep their selected
 * item in step with other views. Selecting a node in the tree grid broadcasts a
 * SelectionSyncMessage carrying the node's tag, and the owning module is sent separately to the
 * project explorer. Selections broadcast by other views are applied to SelectedValue with
 * rebroadcasting suppressed. A SelectedNAUpdateMessage switches TargetNA: the previous adapter's
 * process image is taken offline unless it is monitored, then the subclass rebuilds its tree.
 */
using System.Windows.Controls;
using Common.Controls.TreeGridControl;
using Common.SolmetorParam;
using GalaSoft.MvvmLight.Messaging;
using IOGuide2.Core.Models;
using IOGuide2.Messages;
using IOGuide2.ViewModel.ViewModels;

namespace IOGuide2.ViewModel
{
    public abstract class SelectionSyncViewModel<T> : DocumentViewModelBase, ISelectionSyncViewModel where T : ITreeModel
    {
        #region Properties
        private T _treeModel;
        private SolmetorNA _targetNA;
        private object _selectedValue;

        public SolmetorNA TargetNA
        {
            get => _targetNA;
            private set
            {
                // Set returns true only when the value actually changes, so the tree is rebuilt
                // once per new adapter.
                if (Set(ref _targetNA, value))
                {
                    UpdateTreeModel();
                }
            }
        }

        public object SelectedValue
        {
            get => _selectedValue;
            set
            {
                // Raised even when the value is unchanged. SelectedParam is raised too because it
                // is derived from this value.
                _selectedValue = value;
                RaisePropertyChanged(nameof(SelectedValue));
                RaisePropertyChanged(nameof(SelectedParam));
            }
        }

        public T TreeModel
        {
            get => _treeModel;
            protected set
            {
                if (Set(ref _treeModel, value))
                {
                    // A new tree invalidates the view's selection, so the bound selection is
                    // raised again to be reapplied.
                    RaisePropertyChanged(nameof(SelectedValue));
                }
            }
        }

        public IParam SelectedParam => SelectedValue as IParam;
        #endregion

        #region Constructors
        protected SelectionSyncViewModel(string title, string icon, string contentId)
            : base(title, icon, contentId)
        {
            Messenger.Default.Register<SelectionSyncMessage>(this, OnSelectionSyncReceived);
            Messenger.Default.Register<SelectedNAUpdateMessage>(this, OnSelectedNAUpdateReceived);
        }
        #endregion

        #region Methods
        protected abstract void UpdateTreeModel();

        /// <summary>
        /// False only while a selection received from another view is being applied, so a
        /// SelectionChanged raised synchronously by that update is not sent back out.
        /// </summary>
        private bool _notifySelectionUpdate = true;

        private void NotifySelectionSync(TreeNode node)
        {
            // Nodes without a tag carry no item to share and are not broadcast.
            if (node.Tag != null)
            {
                Messenger.Default.Send(new SelectionSyncMessage(this, node.Tag));
            }
        }

        private void NotifySelectionSyncExplorer(TreeNode node)
        {
            var module = GetModuleFromNode(node);

            if (module != null)
            {
                var message = new SelectionSyncMessage(this, module);
                // Addressed only to ProjectExplorerViewModel recipients, unlike the broadcast in
                // NotifySelectionSync.
                Messenger.Default.Send<SelectionSyncMessage, ProjectExplorerViewModel>(message);
            }
        }

        /// <summary>
        /// Checks the node itself first, then walks up through its parents and returns the first
        /// tag that is a module. For a parameter node under a module node it returns that module.
        /// It returns null once the root is passed without finding one.
        /// </summary>
        private ISolmetorModule GetModuleFromNode(TreeNode node)
        {
            ISolmetorModule module;
            TreeNode parent;

            do
            {
                module = node.Tag as ISolmetorModule;
                if (module != null)
                {
                    return module;
                }
                node = parent = node.Parent;
            } while (parent != null);

            return null;
        }

        public void OnTreeGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // Only the first added item is considered, and only when it is a TreeNode.
                if (e.AddedItems[0] is TreeNode node && _notifySelectionUpdate)
                {
                    NotifySelectionSync(node);
                    NotifySelectionSyncExplorer(node);
                }
            }
        }
        private void SetOffline(SolmetorNA na)
        {
            if (na == null) return;

            // A monitored adapter keeps its process image online.
            if (!na.IsMonitoring)
                na.SetProcessImageOffline();
        }
        #endregion

        #region Event Handlers
        private void OnSelectionSyncReceived(SelectionSyncMessage message)
        {
            // The Messenger also delivers this view's own broadcasts, and the sender check skips
            // them.
            if (message.Sender != this)
            {
                _notifySelectionUpdate = false;
                SelectedValue = message.Item;
                _notifySelectionUpdate = true;
            }
        }

        private void OnSelectedNAUpdateReceived(SelectedNAUpdateMessage message)
        {
            // The outgoing adapter is handled before TargetNA changes, because setting TargetNA
            // triggers UpdateTreeModel.
            SetOffline(TargetNA);
            TargetNA = message.NA;
        }
        #endregion
    }
}
