/*
 * Starts drags from the catalog tree. The press position is stored, and a move with the left
 * button down past the system drag distance wraps the item's module in an adorner. DoDragDrop then
 * shows that adorner on the window's root while the WPF drag runs. The image view model's matching
 * drag-mode flag is true only for the length of the drag. An I/O module can be dragged only while
 * the image view has a selected NA, and the adorner gets that NA's expansion slot.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using IOGuide2.Core.Models;
using IOGuide2.Managers;
using IOGuide2.View.Adorners;
using IOGuide2.ViewModel.ViewModels;

namespace IOGuide2.View.Views
{
    /// <summary>
    /// The NA or I/O explorer: the product catalog as a searchable tree whose modules are dragged onto the image view.
    /// </summary>
    public partial class ModuleExplorerView : UserControl
    {
        /// <summary>
        /// The position where the left button went down, in this view's coordinates, used as the
        /// origin of the drag distance.
        /// </summary>
        private Point _dragStart;

        public ModuleExplorerView()
        {
            InitializeComponent();
        }

        private void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e) => ((ModuleExplorerViewModel)DataContext).OnTreeViewSelectedItemChanged(sender, e);

        /// <summary>
        /// Selects the item on a right press so it becomes the current selection; Handled stops the
        /// event at this item.
        /// </summary>
        private void OnItemMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            ((TreeViewItem)sender).IsSelected = true;
            e.Handled = true;
        }

        /// <summary>
        /// Runs on the preview pass, so the start point is stored before tree items handle the
        /// press.
        /// </summary>
        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) => _dragStart = e.GetPosition(this);

        private void OnItemMouseMove(object sender, MouseEventArgs e)
        {
            var distance = e.GetPosition(this) - _dragStart;
            // Either axis reaching its minimum starts a drag. For example, with minimums of 4
            // pixels a move of (3, -2) returns here, while (5, 0) starts a drag.
            if (e.LeftButton != MouseButtonState.Pressed
                || (Math.Abs(distance.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(distance.Y) < SystemParameters.MinimumVerticalDragDistance))
            {
                return;
            }

            e.Handled = true;
            // The adorner is placed on the window's content so it can be drawn over the whole
            // window, not just this tree.
            var root = (UIElement)Window.GetWindow(this).Content;
            var imageViewModel = ViewManager.This.ImageViewModel;
            switch (((TreeViewItem)sender).DataContext)
            {
                case SolmetorNA na:
                    DoDragDrop(new NADragAdorner(root, na, default), x => imageViewModel.NADragMode = x);
                    break;
                // An I/O drag needs a selected NA; without one no case matches and nothing is
                // dragged.
                case SolmetorIO io when imageViewModel.SelectedNA is SolmetorNA target:
                    var adorner = new IODragAdorner(root, io, target.IOExpansionSlot, default);
                    DoDragDrop(adorner, x => imageViewModel.IODragMode = x);
                    // Clears any preview left in the image view's list, whether the drag ended on
                    // it, ended elsewhere or was cancelled.
                    adorner.RemoveFromListView();
                    break;
            }
        }

        /// <summary>
        /// Drags the module, drawn by its adorner under the cursor, with the adorner as the data the image view reads.
        /// </summary>
        private void DoDragDrop<T>(ModuleDragAdorner<T> adorner, Action<bool> setDragMode) where T : class, ISolmetorModule
        {
            var layer = AdornerLayer.GetAdornerLayer(adorner.AdornedElement);
            // Redraws the adorner on each GiveFeedback event, which the source receives repeatedly
            // while the drag runs.
            GiveFeedbackEventHandler feedback = (s, e) => adorner.UpdateVisual(adorner.AdornedElement);
            layer.Add(adorner);
            GiveFeedback += feedback;
            setDragMode(true);
            try
            {
                // DragDrop.DoDragDrop blocks until the drag ends. The finally block then undoes
                // each setup step, even if an exception is thrown.
                DragDrop.DoDragDrop(this, adorner, DragDropEffects.Copy);
            }
            finally
            {
                setDragMode(false);
                GiveFeedback -= feedback;
                layer.Remove(adorner);
            }
        }
    }
}
