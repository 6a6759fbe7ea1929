/*
 * Code-behind of a tool item view; path button clicks go to the ToolItemViewModel bound as
 * DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using IOGuide2.ViewModel.ViewModels;

namespace IOGuide2.View.Views
{
    public partial class ToolItemView : UserControl
    {
        public ToolItemView()
        {
            InitializeComponent();
        }

        private void OnPathButtonClick(object sender, RoutedEventArgs e) => ((ToolItemViewModel)DataContext).OnPathButtonClick(sender, e);
    }
}
