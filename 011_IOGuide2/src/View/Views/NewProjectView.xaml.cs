/*
 * Code-behind of the new project view; path button clicks go to the NewProjectViewModel bound as
 * DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using IOGuide2.ViewModel.ViewModels;

namespace IOGuide2.View.Views
{
    public partial class NewProjectView : UserControl
    {
        public NewProjectView()
        {
            InitializeComponent();
        }

        private void OnPathButtonClick(object sender, RoutedEventArgs e) => ((NewProjectViewModel)DataContext).OnPathButtonClick(sender, e);
    }
}
