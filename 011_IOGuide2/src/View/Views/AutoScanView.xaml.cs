/*
 * Code-behind that forwards the firmware version binding's SourceUpdated event and the tree view's
 * selection changes to the AutoScanViewModel in DataContext. The cast throws if another type is
 * set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using IOGuide2.ViewModel.ViewModels;

namespace IOGuide2.View.Views
{
    public partial class AutoScanView : UserControl
    {
        public AutoScanView()
        {
            InitializeComponent();
        }

        private void OnFirmwareVersionSourceUpdated(object sender, DataTransferEventArgs e) => ((AutoScanViewModel)DataContext).OnFirmwareVersionSourceUpdated(sender, e);

        private void OnTreeViewSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e) => ((AutoScanViewModel)DataContext).OnTreeViewSelectedItemChanged(sender, e);
    }
}
