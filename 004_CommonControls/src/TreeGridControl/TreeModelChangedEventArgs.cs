/*
 * Declares handler signatures for tree-model changes and data-object property changes.
 */
namespace Common.Controls.TreeGridControl
{
    public delegate void TreeModelChangedEventHandler(object sender, TreeModelChangedEventArgs e);
    public delegate void TagPropertyChangedEventHandler(object sender, TagPropertyChangedEventArgs e);
}
