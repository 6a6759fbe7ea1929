/*
 * Base classes for tree models: subclasses supply GetChildren, and the generic form keeps a typed
 * root that the grid reads untyped through ITreeModel.Root.
 */
using System.Collections;
using System.ComponentModel;

namespace Common.Controls.TreeGridControl
{
	public abstract class TreeModel : ITreeModel, INotifyPropertyChanged
	{
		protected object root;

		public event PropertyChangedEventHandler PropertyChanged;

		public abstract IEnumerable GetChildren(object parent);

		public void NotifyPropertyChanged(string propName)
		{
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
		}

		object ITreeModel.Root
		{
			get { return root; }
		}
	}

	public abstract class TreeModel<T> : TreeModel
	{
		public T Root
		{
			// The cast throws if root holds a value of another type.
			get { return (T)root; }
			protected set { root = value; }
		}

		public TreeModel(T root)
		{
			Root = root;
		}
	}
}
