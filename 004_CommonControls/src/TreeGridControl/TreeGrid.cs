/*
 * Turns a tree model into the flat, ordered row list that the DataGrid binds to, and keeps that
 * list in step as nodes are shown or hidden. Setting TreeModel or ShowRoot triggers a full
 * rebuild. The old rows and root node are cleared, CreateNode wraps the model's root and every
 * descendant in TreeNode objects, and CreateRows inserts the visible ones. After that, nodes call
 * back through ITreeControl to insert or drop their own rows. The grid raises TreeModelChanged
 * after each rebuild and TreeNodePropertyChanged when a node reports a tag change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;

namespace Common.Controls.TreeGridControl
{
	public class TreeModelChangedEventArgs : EventArgs
	{
		public ITreeModel TreeModel { get; }

		public TreeNode RootNode { get; }

		public TreeModelChangedEventArgs(ITreeModel treeModel, TreeNode rootNode)
		{
			this.TreeModel = treeModel;
			this.RootNode = rootNode;
		}
	}

	public class TagPropertyChangedEventArgs : EventArgs
	{
		public TreeNode Node { get; private set; }

		public string PropertyName { get; private set; }

		public TagPropertyChangedEventArgs(TreeNode node, string propertyName)
		{
			this.Node = node;
			this.PropertyName = propertyName;
		}
	}

	/// <summary>
	/// The row list registers its lock with WPF collection synchronization, so bound views take the
	/// same lock when they read the list.
	/// </summary>
	internal class AsyncRowCollection : System.Collections.ObjectModel.ObservableCollection<TreeNode>
	{
		public bool IsAsync { get; internal set; }

		private readonly object _lock;

		public AsyncRowCollection()
		{
			_lock = new object();
			BindingOperations.EnableCollectionSynchronization(this, _lock);
		}

		protected override void InsertItem(int index, TreeNode item)
		{
			lock (_lock)
			{
				base.InsertItem(index, item);
			}
		}

		protected override void RemoveItem(int index)
		{
			lock (_lock)
			{
				base.RemoveItem(index);
			}
		}

		protected override void SetItem(int index, TreeNode item)
		{
			lock (_lock)
			{
				base.SetItem(index, item);
			}
		}

		protected override void ClearItems()
		{
			lock (_lock)
			{
				base.ClearItems();
			}
		}

		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			// Only Reset notifications move to a worker task, and only while IsAsync is set. Adds
			// and removes are still raised synchronously, so a Reset may reach listeners after
			// later changes.
			if (IsAsync && e.Action == NotifyCollectionChangedAction.Reset)
			{
				Task.Run(() =>
				{
					lock (_lock)
					{
						base.OnCollectionChanged(e);
					}
				});
			}
			else
			{
				base.OnCollectionChanged(e);
			}
		}
	}
}

namespace Common.Controls
{
	using Common.Controls.TreeGridControl;

	public class TreeGrid : DataGrid, ITreeControl
	{

		public static readonly DependencyProperty RootProperty;

		public static readonly DependencyProperty TreeModelProperty;

		public static readonly DependencyProperty ShowRootProperty;

		private static readonly DependencyPropertyKey RootPropertyKey;

		private readonly AsyncRowCollection _rows;

		public ITreeModel TreeModel
		{
			get { return (ITreeModel)GetValue(TreeModelProperty); }
			set { SetValue(TreeModelProperty, value); }
		}

		public bool ShowRoot
		{
			get { return (bool)GetValue(ShowRootProperty); }
			set { SetValue(ShowRootProperty, value); }
		}

		public TreeNode Root
		{
			get { return (TreeNode)GetValue(RootProperty); }
			private set { SetValue(RootPropertyKey, value); }
		}

		public IList<TreeNode> Rows
		{
			get { return _rows; }
		}

		public ICollection<TreeNode> SelectedNodes
		{
			get { return SelectedItems.Cast<TreeNode>().ToArray(); }
		}

		public TreeNode SelectedNode
		{
			get
			{
				if (this.SelectedItems.Count > 0)
				{
					return this.SelectedItems[0] as TreeNode;
				}

				return null;
			}
		}

		public bool IsAsync
		{
			get { return _rows.IsAsync; }
			set { _rows.IsAsync = value; }
		}

		/// <summary>
		/// These hide the DataGrid properties behind an internal setter, so outside code can read
		/// them but not set them through a TreeGrid reference. They still use the underlying
		/// DataGrid dependency properties.
		/// </summary>
		public new bool CanUserAddRows
		{
			get { return (bool)GetValue(CanUserAddRowsProperty); }
			internal set { SetValue(CanUserAddRowsProperty, value); }
		}

		public new bool CanUserDeleteRows
		{
			get { return (bool)GetValue(CanUserDeleteRowsProperty); }
			internal set { SetValue(CanUserDeleteRowsProperty, value); }
		}

		public new bool CanUserResizeRows
		{
			get { return (bool)GetValue(CanUserResizeRowsProperty); }
			internal set { SetValue(CanUserResizeRowsProperty, value); }
		}

		public new bool CanUserSortColumns
		{
			get { return (bool)GetValue(CanUserSortColumnsProperty); }
			internal set { SetValue(CanUserSortColumnsProperty, value); }
		}

		public event TreeModelChangedEventHandler TreeModelChanged;

		public event TagPropertyChangedEventHandler TreeNodePropertyChanged;

		static TreeGrid()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeGrid), new FrameworkPropertyMetadata(typeof(TreeGrid)));

			RootPropertyKey = DependencyProperty.RegisterReadOnly(
				"Root",
				typeof(TreeNode),
				typeof(TreeGrid),
				new FrameworkPropertyMetadata(null));

			ShowRootProperty = DependencyProperty.Register(
				"ShowRoot",
				typeof(bool),
				typeof(TreeGrid),
				new FrameworkPropertyMetadata(false, OnShowRootPropertyChanged));

			TreeModelProperty = DependencyProperty.Register(
				"TreeModel",
				typeof(ITreeModel),
				typeof(TreeGrid),
				new FrameworkPropertyMetadata(null, OnModelPropertyChanged));

			RootProperty = RootPropertyKey.DependencyProperty;
		}

		/// <summary>
		/// ItemsSource is bound to the control's own Rows property, so the grid shows _rows.
		/// Assigning ItemsSource directly would replace this binding.
		/// </summary>
		public TreeGrid()
		{
			this._rows = new AsyncRowCollection();
			var rowsBinding = new Binding("Rows") { RelativeSource = RelativeSource.Self };
			this.SetBinding(ItemsControl.ItemsSourceProperty, rowsBinding);
		}

		/// <summary>
		/// Returning null means no automation peer is created for the grid.
		/// </summary>
		protected override AutomationPeer OnCreateAutomationPeer()
		{
			return null;
		}

		void ITreeControl.CreateRows(TreeNode node)
		{
			this.CreateRows(node);
		}

		void ITreeControl.DropRows(TreeNode node)
		{
			this.DropRows(node);
		}

		void ITreeControl.SetNodeVisible(TreeNode node)
		{
			this.SetNodeVisible(node);
		}

		TreeNode ITreeControl.CreateNode(object data)
		{
			return this.CreateNode(data);
		}

		void ITreeControl.InvokeTagPropertyChanged(TreeNode node, string propertyName)
		{
			this.InvokeTagPropertyChanged(node, propertyName);
		}

		/// <summary>
		/// Builds the whole subtree eagerly, recursing once per level. If TreeModel is null or
		/// GetChildren returns null, the result is a leaf. ChildrenSource is non-null only when the
		/// child enumerable raises collection changes.
		/// </summary>
		internal TreeNode CreateNode(object data)
		{
			var newNode = new TreeNode(this, data);
			var children = TreeModel?.GetChildren(data);

			if (children != null)
			{
				newNode.ChildrenSource = children as INotifyCollectionChanged;

				foreach (var child in children)
				{
					var childNode = CreateNode(child);	
					newNode.children.Add(childNode);
				}
			}

			return newNode;
		}

		/// <summary>
		/// For the root, rows are inserted from index 0: the root first when ShowRoot is true, then
		/// its visible descendants in order. Rows already present are skipped without advancing the
		/// index. For example, with ShowRoot on and visible children A and B, Root goes to 0, A to
		/// 1 and B to 2.
		/// </summary>
		internal void CreateRows(TreeNode node)
		{
			if (node == Root)
			{
				int index = 0;
				if (ShowRoot)
				{
					_rows.Insert(index++, Root);
				}
				foreach (var child in node.AllVisibleNodes)
				{
					if (!_rows.Contains(child))
					{
						_rows.Insert(index++, child);
					}
				}
			}
			else
			{
				// For any other node, the walk starts just after the parent's row and covers the
				// parent's visible descendants. The index advances for every node, whether
				// inserted or already present, so new rows fill the gaps between existing ones. If
				// the parent has no row, IndexOf gives -1 and insertion starts at 0.
				int idx = _rows.IndexOf(node.Parent) + 1;
				foreach (var child in node.Parent.AllVisibleNodes)
				{
					if (!_rows.Contains(child))
					{
						_rows.Insert(idx, child);
					}
					idx++;
				}
			}
		}

		internal void DropRows(TreeNode node)
		{
			// Removes the node's row plus a row for each node in AllNodes. Removing a node that
			// has no row changes nothing.
			_rows.Remove(node);
			foreach (var item in node.AllNodes)
			{
				_rows.Remove(item);
			}
		}

		internal void UpdateModel()
		{
			// Clear runs only when rows exist, so an empty list raises no Reset.
			if (_rows.Any())
				_rows.Clear();

			// The old node tree is cleared before Root is replaced; on the first build this
			// receives null.
			TreeNode.ClearNode(Root);

			if (TreeModel == null)
			{
				Root = null;
			}
			else
			{
				Root = CreateNode(TreeModel.Root);
				CreateRows(Root);
			}

			InvokeTreeModelChanged();
		}
		/// <summary>
		/// A newly visible node and its visible descendants are inserted by CreateRows, which walks
		/// the parent's visible descendants in order, so the node lands after the rows of its
		/// earlier siblings' subtrees. Under a hidden root, index is -1 and the walk starts at row 0.
		/// </summary>
		internal void SetNodeVisible(TreeNode node)
		{
			if (node.IsVisible)
			{
				var index = this.Rows.IndexOf(node.Parent);
				if (index > -1 || (node.Parent == Root))
				{
					CreateRows(node);
				}
			}
			else DropRows(node);
		}

		private void InvokeTreeModelChanged()
		{
			this.TreeModelChanged?.Invoke(this, new TreeModelChangedEventArgs(TreeModel, Root));
		}

		private void InvokeTagPropertyChanged(TreeNode node, string propertyName)
		{
			this.TreeNodePropertyChanged?.Invoke(this, new TagPropertyChangedEventArgs(node, propertyName));
		}

		/// <summary>
		/// Any change to TreeModel rebuilds all rows and nodes.
		/// </summary>
		private static void OnModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is TreeGrid treeGrid)
			{
				treeGrid.UpdateModel();
			}
		}

		/// <summary>
		/// Toggling ShowRoot also rebuilds the whole node tree, not just the root row.
		/// </summary>
		private static void OnShowRootPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is TreeGrid treeGrid)
			{
				treeGrid.UpdateModel();
			}
		}
	}
}
