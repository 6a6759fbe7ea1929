/*
 * Code-behind that passes OK and Cancel clicks to the PropertyViewModel bound as DataContext; the
 * casts throw if another type is bound.
 */
using System.Windows;
using System.Windows.Controls;
using IOGuide2.ViewModel.ViewModels;

namespace IOGuide2.View.Views
{
    public partial class PropertyView : UserControl
    {
        public PropertyView()
        {
            InitializeComponent();
        }

        private void OnOK(object sender, RoutedEventArgs e) => ((PropertyViewModel)DataContext).OnOK(sender, e);

        private void OnCancel(object sender, RoutedEventArgs e) => ((PropertyViewModel)DataContext).OnCancel(sender, e);
    }
}
