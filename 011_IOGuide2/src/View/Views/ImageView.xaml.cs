/*
 * Accepts modules dropped on the network-adapter list. Drag-over picks the allowed effect by
 * asking each explorer's AddCommand whether the dragged module can be added, and the drop runs
 * that same command. Only I/O drags put a hover preview into the list, and the leave and drop
 * handlers take it out again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IOGuide2.Managers;
using IOGuide2.View.Adorners;
using IOGuide2.ViewModel.ViewModels;

namespace IOGuide2.View.Views
{
    /// <summary>
    /// The selected network adapter with its modules; takes the modules dragged from the explorers.
    /// </summary>
    public partial class ImageView : UserControl
    {
        public ImageView()
        {
            InitializeComponent();
        }

        private void OnNAListViewSelectionChanged(object sender, SelectionChangedEventArgs e) => ((ImageViewModel)DataContext).OnNAListViewSelectionChanged(sender, e);

        private void OnNAListViewPreviewKeyDown(object sender, KeyEventArgs e) => CommandsManager.This.OnPreviewKeyDown(sender, e);

        private void OnDragOver(object sender, DragEventArgs e)
        {
            // Starts from no effect, so data that is not an addable NA or I/O adorner is refused.
            e.Effects = DragDropEffects.None;
            if (e.Data.GetData(typeof(NADragAdorner)) is NADragAdorner na && ViewManager.This.NAExplorerViewModel.AddCommand.CanExecute(na.Module))
            {
                e.Effects = DragDropEffects.Copy;
            }
            else if (e.Data.GetData(typeof(IODragAdorner)) is IODragAdorner io && ViewManager.This.IOExplorerViewModel.AddCommand.CanExecute(io.Module))
            {
                // Only an I/O module gets a preview entry in the list while it hovers.
                io.AddToListView(NAListView);
                e.Effects = DragDropEffects.Copy;
            }
            // Handled is set even when the drag is refused, which stops the event from bubbling
            // further.
            e.Handled = true;
        }

        private void OnDragLeave(object sender, DragEventArgs e)
        {
            // DragLeave also fires when the cursor moves onto a child element, so the preview is
            // removed only when the point lies outside this view's bounds.
            if (!new Rect(RenderSize).Contains(e.GetPosition(this)))
            {
                (e.Data.GetData(typeof(IODragAdorner)) as IODragAdorner)?.RemoveFromListView();
            }
        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetData(typeof(NADragAdorner)) is NADragAdorner na)
            {
                na.Dropped = true;
                ViewManager.This.NAExplorerViewModel.AddCommand.Execute(na.Module);
            }
            else if (e.Data.GetData(typeof(IODragAdorner)) is IODragAdorner io)
            {
                // The hover preview is removed before the I/O explorer's add command runs.
                io.RemoveFromListView();
                ViewManager.This.IOExplorerViewModel.AddCommand.Execute(io.Module);
            }
        }
    }
}
