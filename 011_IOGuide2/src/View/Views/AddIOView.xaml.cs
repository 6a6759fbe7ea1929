/*
 * Code-behind that forwards the source item mouse-down and target item double-click of the Add-IO
 * view to AddIOViewModel. A DataContext of another type makes the cast throw.
 */
using System.Windows.Controls;
using System.Windows.Input;
using IOGuide2.ViewModel.ViewModels;

namespace IOGuide2.View.Views
{
    public partial class AddIOView : UserControl
    {
        public AddIOView()
        {
            InitializeComponent();
        }

        private void OnSourceItemPreviewMouseDown(object sender, MouseButtonEventArgs e) => ((AddIOViewModel)DataContext).OnSourceItemPreviewMouseDown(sender, e);

        private void OnTargetItemMouseDoubleClick(object sender, MouseButtonEventArgs e) => ((AddIOViewModel)DataContext).OnTargetItemMouseDoubleClick(sender, e);
    }
}
