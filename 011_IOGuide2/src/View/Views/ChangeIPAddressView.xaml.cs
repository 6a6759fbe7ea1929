/*
 * Code-behind of the IP address change view; it hands preview key presses to the
 * ChangeIPAddressViewModel bound as its DataContext.
 */
using System.Windows.Controls;
using System.Windows.Input;
using IOGuide2.ViewModel.ViewModels;

namespace IOGuide2.View.Views
{
    public partial class ChangeIPAddressView : UserControl
    {
        public ChangeIPAddressView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The cast throws if the DataContext is not a ChangeIPAddressViewModel.
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e) => ((ChangeIPAddressViewModel)DataContext).OnPreviewKeyDown(sender, e);
    }
}
