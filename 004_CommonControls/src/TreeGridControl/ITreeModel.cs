using System.Collections;

namespace Common.Controls.TreeGridControl
{
    /// <summary>
    /// Interface to be implemented by all tree model adapters.
    /// </summary>
    public interface ITreeModel
    {
        /// <summary>
        /// Gets the root node of the tree, or <c>null</c>, if the tree is empty.
        /// </summary>
        /// <value>The tree root.</value>
        object Root { get; }

        /// <summary>
        /// Gets the children of the specified parent node.
        /// </summary>
        /// <remarks>
        /// The parent node can be either the tree root or one of its descendants.
        /// For leaf nodes, you should return <see langword="null"/> - alternatively, empty list.
        /// </remarks>
        /// <param name="parent">The specified parent node.</param>
        /// <returns></returns>
        IEnumerable GetChildren(object parent);
    }
}
