/*
 * Defines what a tree node needs from its owning control: the model, root and row list, creating
 * nodes for data items, creating and dropping rows, visibility updates and forwarding data-object
 * property changes.
 */
using System.Collections.Generic;

namespace Common.Controls.TreeGridControl
{
    public interface ITreeControl
    {
        ITreeModel TreeModel { get; set; }

        TreeNode Root { get; }

        bool ShowRoot { get; set; }

        IList<TreeNode> Rows { get; }

        event TreeModelChangedEventHandler TreeModelChanged;
        event TagPropertyChangedEventHandler TreeNodePropertyChanged;

        void CreateRows(TreeNode node);
        void DropRows(TreeNode node);

        TreeNode CreateNode(object data);
        void SetNodeVisible(TreeNode node);
        void InvokeTagPropertyChanged(TreeNode node, string propertyName);
    }
}
