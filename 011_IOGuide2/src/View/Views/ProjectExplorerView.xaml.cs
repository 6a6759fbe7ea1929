/*
 * Code-behind of the project tree. Selection changes and preview key presses go to the
 * ProjectExplorerViewModel. A left-button release on an item runs the view model's click command
 * with that item's data, and a right press selects the item.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IOGuide2.ViewModel.ViewModels;

namespace IOGuide2.View.Views
{
    public partial class ProjectExplorerView : UserControl
    {
        public ProjectExplorerView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Casts on every access, so a DataContext of another type throws as soon as a handler
        /// runs.
        /// </summary>
        private ProjectExplorerViewModel ViewModel => (ProjectExplorerViewModel)DataContext;

        private void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e) => ViewModel.OnTreeViewSelectedItemChanged(sender, e);

        private void OnPreviewKeyDown(object sender, KeyEventArgs e) => ViewModel.OnPreviewKeyDown(sender, e);

        private void OnItemMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The command parameter is the bound item, not the TreeViewItem.
            ViewModel.ItemMouseClickCommand.Execute(((TreeViewItem)sender).DataContext);
            // Handled stops the bubbling release at this item, so ancestor items with the same
            // handler do not run the command again.
            e.Handled = true;
        }

        /// <summary>
        /// A right press makes this item the selection; Handled stops the event at this item.
        /// </summary>
        private void OnItemMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            ((TreeViewItem)sender).IsSelected = true;
            e.Handled = true;
        }
    }
}
