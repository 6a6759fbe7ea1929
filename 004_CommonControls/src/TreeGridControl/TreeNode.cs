/*
 * Wraps one data object as a node of a tree grid and links it to a parent, child nodes and the
 * owning ITreeControl. The node listens to its data object's PropertyChanged and to a children
 * source collection. Add, Remove, Move, Replace and Reset events from that source become child
 * inserts, removals and moves, each paired with Tree.CreateRows or Tree.DropRows. Effective
 * visibility combines the node's own flag with every ancestor's expansion and own flag, and
 * changes are re-raised down the subtree. The private NodeCollection keeps each child's parent
 * link in step with the list it sits in, and ClearNode releases every event and link of a removed
 * subtree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Common.Controls.TreeGridControl
{
    public sealed class TreeNode : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for this node only; changes that affect descendants go through
        /// the recursive Notify methods further down.
        /// </summary>
        public void NotifyPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #region Fields

        private object tag;
        private TreeNode parent;
        private INotifyCollectionChanged childrenSource;

        /// <summary>
        /// The node's own visibility flag; the public IsVisible also folds in every ancestor's
        /// state. Starts true.
        /// </summary>
        internal bool isVisible = true;
        private bool isSelected;
        /// <summary>
        /// Internal so NodeCollection and Clear can reach another node's child list; Clear sets it
        /// to null.
        /// </summary>
        internal ObservableCollection<TreeNode> children;
        /// <summary>
        /// Starts true, so a new node shows its children until it is collapsed.
        /// </summary>
        private bool isExpanded = true;
        private ReadOnlyObservableCollection<TreeNode> readonlyChildren;

        #endregion

        #region Properties and Indexers

        /// <summary>
        /// Reference to the tree control where this node lives. It is <c>null</c> once the node has been cleared.
        /// </summary>
        public ITreeControl Tree { get; private set; }

        /// <summary>
        /// Gets the parent of this <see cref="TreeNode"/>, if any. Otherwise, <c>null</c>.
        /// </summary>
        public TreeNode Parent
        {
            get
            {
                return parent;
            }
        }

        public INotifyCollectionChanged ChildrenSource
        {
            get
            {
                return childrenSource;
            }
            // Unhooks the old source before storing the new one, so the node follows at most one
            // collection; assigning null only detaches, as Clear does.
            internal set
            {
                if (childrenSource != null)
                {
                    childrenSource.CollectionChanged -= ChildrenSourceChanged;
                }

                childrenSource = value;

                if (childrenSource != null)
                {
                    childrenSource.CollectionChanged += ChildrenSourceChanged;
                }
            }
        }

        /// <summary>
        /// Gets the zero-based index of this node in the <see cref="Parent"/>'s children collection. Returns
        /// <c>-1</c> if there is no <see cref="Parent"/>.
        /// </summary>
        public int Index
        {
            get
            {
                // IndexOf scans the siblings linearly, so walks built on Index cost more on wide
                // levels.
                if (Parent != null)
                {
                    return Parent.Children.IndexOf(this);
                }
                else
                {
                    return -1;
                }
            }
        }

        public bool IsExpandable
        {
            // Checks only the children's own flags, not their ancestors, so a collapsed node whose
            // children are not hidden still reports true.
            get
            {
                // any child visible?
                return Children.Any(x => x.isVisible);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether all children are collapsed or shown.
        /// </summary>
        /// <remarks>
        /// Changing this value creates or drops the rows of all children and notifies their visibility.
        /// </remarks>
        public bool IsExpanded
        {
            get
            {
                return isExpanded;
            }
            // Runs on every assignment, without comparing to the old value; visibility is
            // re-raised for the whole subtree before rows are created or dropped for each direct
            // child.
            set
            {
                isExpanded = value;
                NotifyPropertyChanged(nameof(IsExpanded));
                NotifyIsVisibleChanged();

                if (isExpanded)
                {
                    foreach (TreeNode item in Children)
                    {
                        Tree.CreateRows(item);
                    }
                }
                else
                {
                    foreach (TreeNode item in Children)
                    {
                        Tree.DropRows(item);
                    }
                }
            }
        }

        public bool IsVisible
        {
            get
            {
                if (isVisible == false)
                {
                    return false;
                }

                // Walks up to the root, and any collapsed or self-hidden ancestor hides this node.
                // Example: a collapsed grandparent under an expanded parent gives false.
                for (TreeNode p = parent; p != null; p = p.Parent)
                {
                    if ((p.IsExpanded == false) || (p.isVisible == false))
                        return false;
                }
                return true;
            }
            set
            {
                // Only a real change reaches the tree and re-raises IsVisible down the subtree,
                // since every descendant derives its value from this flag.
                if (isVisible != value)
                {
                    isVisible = value;
                    Tree.SetNodeVisible(this);
                    NotifyIsVisibleChanged();
                }
            }
        }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                // Raises the notification on every assignment, even when the value is unchanged.
                isSelected = value;

                NotifyPropertyChanged(nameof(IsSelected));
            }
        }

        public bool IsLastNode
        {
            get
            {
                // Compares against the last child whose effective IsVisible is true; when the
                // parent is collapsed no child qualifies, so every child reports false. A node
                // without a parent reports true.
                if (Parent != null)
                {
                    return Parent.Children.LastOrDefault(x => x.IsVisible) == this;
                }
                return true;
            }
        }

        /// <summary>
        /// Gets the level of this entry; it's <c>0</c> for root children, 1 for their
        /// children, etc.
        /// </summary>
        /// <value>The level/indentation level of this tree node.</value>
        public int Level
        {
            get
            {
                // Example with ShowRoot false: the root is -1, its children 0 and grandchildren 1;
                // with ShowRoot true, or once Tree is null after Clear, the root is 0.
                int val = (Tree == null || Tree.ShowRoot) ? 0 : -1;
                return Parent != null ? Parent.Level + 1 : val;
            }
        }

        public List<TreeNode> AllVisibleChildren
        {
            get
            {
                // Uses effective visibility, so the list is empty whenever this node is collapsed
                // or hidden.
                return Children.Where(x => x.IsVisible).ToList();
            }
        }

        public IEnumerable<TreeNode> AllNodes
        {
            get
            {
                var r = new List<TreeNode>();
                // Collects the descendants depth-first by following NextNode until a node is no
                // deeper than this one. Example: A with children B (which has child D) and C gives
                // B, D, C, then stops at A's next sibling or at the end.
                for (TreeNode nx = this; ;)
                {
                    nx = nx.NextNode;
                    if ((nx == null) || (Level >= nx.Level))
                        break;
                    r.Add(nx);
                }
                return r;
            }
        }

        public IEnumerable<TreeNode> AllVisibleNodes
        {
            get
            {
                var r = new List<TreeNode>();
                // Same walk as AllNodes but through NextVisibleNode, so hidden and collapsed
                // descendants are skipped.
                for (TreeNode nx = this; ;)
                {
                    nx = nx.NextVisibleNode;
                    if (nx == null || Level >= nx.Level)
                        break;
                    r.Add(nx);
                }
                return r;
            }
        }

        /// <summary>
        /// Gets the first child node of the current one, or <c>null</c>.
        /// </summary>
        /// <value>The first child node.</value>
        internal TreeNode FirstChildNode
        {
            get
            {
                return Children.FirstOrDefault();
            }
        }

        /// <summary>
        /// Gets the next sibling node, or <c>null</c>.
        /// </summary>
        /// <value>The next sibling node.</value>
        internal TreeNode NextSiblingNode
        {
            get
            {
                if (Parent != null)
                {
                    // Null when this is the last child or the node has no parent.
                    int i = Index;
                    if (i < Parent.Children.Count - 1)
                        return Parent.Children[i + 1];
                }
                return null;
            }
        }

        internal TreeNode NextNode
        {
            get
            {
                // Pre-order successor: the first child, else the next sibling, else the next
                // sibling of the nearest ancestor that has one; null at the end of the tree.
                if (FirstChildNode != null)
                {
                    return FirstChildNode;
                }
                if (NextSiblingNode != null)
                {
                    return NextSiblingNode;
                }

                for (TreeNode p = Parent; p != null; p = p.Parent)
                {
                    if (p.NextSiblingNode != null)
                    {
                        return p.NextSiblingNode;
                    }
                }
                return null;
            }
        }

        internal TreeNode NextVisibleNode
        {
            get
            {
                TreeNode nx = this;
                // Steps through NextNode until a node's effective IsVisible is true, or returns
                // null at the end.
                do
                {
                    nx = nx.NextNode;
                    if (nx == null)
                        return null;
                } while (!nx.IsVisible);
                return nx;
            }
        }

        /// <summary>
        /// Gets or sets a reference to some user object related to this node.
        /// </summary>
        /// <value>The user object of this tree node.</value>
        public object Tag
        {
            get
            {
                return tag;
            }
            // Moves the PropertyChanged subscription from the old object to the new one; setting
            // null, as Clear does, only unsubscribes.
            private set
            {
                if (Tag is INotifyPropertyChanged)
                {
                    (Tag as INotifyPropertyChanged).PropertyChanged -= TreeNodePropertyChanged;
                }

                tag = value;

                if (Tag is INotifyPropertyChanged)
                {
                    (Tag as INotifyPropertyChanged).PropertyChanged += TreeNodePropertyChanged;
                }
            }
        }


        /// <summary>
        /// Gets a read-only collection of all children of this <see cref="TreeNode"/>, which may be empty.
        /// </summary>
        public ReadOnlyObservableCollection<TreeNode> Children
        {
            get
            {
                // Created on first use as a read-only view over children, so it reflects later
                // inserts and removals.
                return readonlyChildren ?? (readonlyChildren = new ReadOnlyObservableCollection<TreeNode>(children));
            }
        }
        #endregion

        #region Constructors

        internal TreeNode(ITreeControl tree, object tag)
        {
            // A tree is required; the Tag setter then subscribes to the data object's
            // PropertyChanged.
            Tree = tree ?? throw new ArgumentNullException(nameof(tree));
            Tag = tag;

            // NodeCollection sets each inserted node's parent to this node.
            children = new NodeCollection(this);
        }
        #endregion

        #region Events

        void TreeNodePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Forwards a data object's property change together with this node, and does nothing
            // once Tree is null.
            Tree?.InvokeTagPropertyChanged(this, e.PropertyName);
        }

        internal void ChildrenSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            TreeNode node;

            switch (e.Action)
            {
                // Each new item is wrapped by Tree.CreateNode and inserted at NewStartingIndex;
                // InsertChild skips a null node.
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        foreach (object i in e.NewItems)
                        {
                            TreeNode tn = Tree.CreateNode(i);
                            InsertChild(tn, e.NewStartingIndex);
                        }
                    }
                    break;

                // Items are matched to child nodes by Tag reference, and items with no matching
                // node are skipped.
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                    {
                        foreach (var i in e.OldItems)
                        {
                            TreeNode tn = GetChildNode(i);
                            RemoveChild(tn);
                        }
                    }
                    break;

                // Only the first moved item is looked up; the child list moves by the reported old
                // and new indexes.
                case NotifyCollectionChangedAction.Move:
                    node = GetChildNode(e.OldItems[0]);
                    MoveChild(node, e.OldStartingIndex, e.NewStartingIndex);
                    break;

                // The old items' nodes are removed and the new items' nodes inserted in their
                // place.
                case NotifyCollectionChangedAction.Replace:
                    foreach (var i in e.OldItems)
                    {
                        RemoveChild(GetChildNode(i));
                    }
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        InsertChild(Tree.CreateNode(e.NewItems[i]), e.NewStartingIndex + i);
                    }
                    break;

                // Removes and releases every child, one at a time from the front.
                case NotifyCollectionChangedAction.Reset:
                    while (Children.Count > 0)
                    {
                        RemoveChild(Children[0]);
                    }
                    break;
            }

            // Any child change can alter whether this node has visible children and which child is
            // last, so both are re-raised, IsLastNode across the whole subtree.
            NotifyPropertyChanged(nameof(IsExpandable));
            NotifyIsLastNodeChanged();
        }
        #endregion

        private TreeNode GetChildNode(object data)
        {
            // Uses reference equality on the Tag, so two equal but distinct data objects do not
            // match; returns null when none matches.
            return Children.FirstOrDefault(x => x.Tag == data);
        }

        private void InsertChild(TreeNode node, int index)
        {
            if (node == null)
                return;

            children.Insert(index, node);
            Tree.CreateRows(node);
        }

        private void RemoveChild(TreeNode node)
        {
            if (node == null)
                return;

            // Rows are dropped while the node is still in children; then the node is detached and
            // its subtree released.
            Tree.DropRows(node);
            children.Remove(node);
            ClearNode(node);
        }

        private void MoveChild(TreeNode node, int oldIndex, int newIndex)
        {
            if (node == null)
                return;

            // Drops the node's rows before the move and creates them again afterwards.
            Tree.DropRows(node);
            children.Move(oldIndex, newIndex);
            Tree.CreateRows(node);
        }

        internal void NotifyIsVisibleChanged()
        {
            // Recurses through the subtree because each descendant's IsVisible depends on this
            // node.
            NotifyPropertyChanged(nameof(IsVisible));
            foreach (TreeNode node in Children)
            {
                node.NotifyIsVisibleChanged();
            }
        }

        internal void NotifyIsLastNodeChanged()
        {
            NotifyPropertyChanged(nameof(IsLastNode));
            foreach (TreeNode node in Children)
            {
                node.NotifyIsLastNodeChanged();
            }
        }

        internal static void ClearNode(TreeNode node)
        {
            if (node == null)
                return;

            // AllNodes builds its list before any Clear runs, so unlinking parents and children
            // does not cut the walk short; the node itself is cleared last.
            foreach (TreeNode nd in node.AllNodes)
            {
                nd.Clear();
            }

            node.Clear();
        }

        private void Clear()
        {
            // Unhooks from the parent, the children source and the data object, and empties
            // children through NodeCollection so every child loses its parent link, then drops the
            // remaining references.
            Parent?.children.Remove(this);
            ChildrenSource = null;
            children.Clear();
            Tag = null;
            Tree = null;
            parent = null;
            children = null;
        }

        public override string ToString()
        {
            // Null when the node has no Tag, as after Clear.
            return Tag?.ToString();
        }

        /// <summary>
        /// Keeps each child's parent field in step with membership, since every change goes through
        /// InsertItem or RemoveItem.
        /// </summary>
        private class NodeCollection : ObservableCollection<TreeNode>
        {
            private readonly TreeNode owner;

            public NodeCollection(TreeNode owner)
            {
                this.owner = owner;
            }

            protected override void ClearItems()
            {
                // Removes one item at a time, so each child's parent is reset in RemoveItem and
                // each removal raises its own Remove notification rather than one Reset.
                while (Count != 0)
                {
                    RemoveAt(0);
                }
            }

            protected override void InsertItem(int index, TreeNode item)
            {
                if (item == null)
                    throw new ArgumentNullException(nameof(item));

                // A node already owned here is ignored, so it never appears twice; a node from
                // another parent is first removed there and then re-parented.
                if (item.Parent != owner)
                {
                    item.Parent?.children.Remove(item);
                    item.parent = owner;
                    base.InsertItem(index, item);
                }
            }

            protected override void RemoveItem(int index)
            {
                // Clears the link before the base removal raises its notification.
                this[index].parent = null;
                base.RemoveItem(index);
            }

            protected override void SetItem(int index, TreeNode item)
            {
                if (item == null)
                    throw new ArgumentNullException(nameof(item));

                // Replacement runs as a remove and then an insert, so both parent links are
                // updated and two notifications are raised instead of one Replace.
                RemoveAt(index);
                InsertItem(index, item);
            }
        }
    }
}
