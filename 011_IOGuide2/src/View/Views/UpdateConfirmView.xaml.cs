/*
 * Code-behind of the update confirmation. Its Yes, No and disable-update-checks handlers each pass
 * the event to the matching UpdateConfirmViewModel method, and each handler casts the DataContext
 * anew.
 */
using System.Windows;
using System.Windows.Controls;
using IOGuide2.ViewModel.ViewModels;

namespace IOGuide2.View.Views
{
    public partial class UpdateConfirmView : UserControl
    {
        public UpdateConfirmView()
        {
            InitializeComponent();
        }

        private void OnYes(object sender, RoutedEventArgs e) => ((UpdateConfirmViewModel)DataContext).OnYes(sender, e);

        private void OnNo(object sender, RoutedEventArgs e) => ((UpdateConfirmViewModel)DataContext).OnNo(sender, e);

        private void OnDisableUpdateChecks(object sender, RoutedEventArgs e) => ((UpdateConfirmViewModel)DataContext).OnDisableUpdateChecks(sender, e);
    }
}
