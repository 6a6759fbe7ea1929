/*
 * Code-behind of the rename view; OK clicks go to the RenameViewModel bound as DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using IOGuide2.ViewModel.ViewModels;

namespace IOGuide2.View.Views
{
    public partial class RenameView : UserControl
    {
        public RenameView()
        {
            InitializeComponent();
        }

        private void OnOKButtonClick(object sender, RoutedEventArgs e) => ((RenameViewModel)DataContext).OnOKButtonClick(sender, e);
    }
}
