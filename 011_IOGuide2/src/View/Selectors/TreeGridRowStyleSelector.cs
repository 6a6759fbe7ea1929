/*
 * Picks a row style for the tree grid by the item's model type. It first unwraps wrapper objects:
 * a TreeNode is replaced by its Tag, an ITreeViewNode by its Module, and the same method then runs
 * again on that inner object.
 */
using IOGuide2.Core.Models;
using System.Windows;
using System.Windows.Controls;

namespace IOGuide2.View.Selectors
{
    internal class TreeGridRowStyleSelector : StyleSelector
    {
        public Style ProjectStyle { get; set; }
        public Style NAStyle { get; set; }
        public Style IOStyle { get; set; }
        public Style ListStyle { get; set; }
        public Style DefaultStyle { get; set; }

        /// <summary>
        /// The checks run in order and the first match wins. An unwrapped null, or any type not
        /// listed, falls through to DefaultStyle.
        /// </summary>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is Common.Controls.TreeGridControl.TreeNode treeNode)
                return SelectStyle(treeNode.Tag, container);

            if (item is ITreeViewNode iTreeViewNode)
                return SelectStyle(iTreeViewNode.Module, container);

            if (item is Project)
                return ProjectStyle;

            if (item is SolmetorNA)
                return NAStyle;

            if (item is SolmetorIO)
                return IOStyle;

            if (item is System.Collections.IList)
                return ListStyle;

            return DefaultStyle;
        }
    }
}
