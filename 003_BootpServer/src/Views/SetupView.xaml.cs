/*
 * Once loaded, the setup window moves keyboard focus to its IP address control and calls Select(0)
 * on it. OK closes it only while the address is valid.
 */
using System.Windows;
using BootpServer.ViewModels;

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

        /// <summary>
        /// Closes the dialog with true only while the entered address is valid.
        /// </summary>
        private void OnOKClick(object sender, RoutedEventArgs e)
        {
            if (((SetupViewModel)DataContext).Address != null)
                DialogResult = true;
        }
    }
}
