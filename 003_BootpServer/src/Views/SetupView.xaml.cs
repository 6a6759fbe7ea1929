/*
 * Once loaded, the setup window moves keyboard focus to its IP address control and calls Select(0)
 * on it.
 */
using System.Windows;

namespace BootpServer.Views
{
    public partial class SetupView
    {
        public SetupView()
        {
            InitializeComponent();
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            IPAddressTextBox.Focus();
            IPAddressTextBox.Select(0);
        }
    }
}
