/*
 * Code-behind that hands the tree grid's selection changes to the AddressMapViewModel cast from
 * DataContext.
 */
using System.Windows.Controls;
using IOGuide2.ViewModel.ViewModels;

namespace IOGuide2.View.Views
{
    public partial class AddressMapView : UserControl
    {
        public AddressMapView()
        {
            InitializeComponent();
        }

        private void OnTreeGridSelectionChanged(object sender, SelectionChangedEventArgs e) => ((AddressMapViewModel)DataContext).OnTreeGridSelectionChanged(sender, e);
    }
}
