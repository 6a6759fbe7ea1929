/*
 * The serial-line dialog: OK hands the confirmation to the view model.
 */
using System.Windows;
using ModbusProtocolMessenger.ViewModels;

namespace ModbusProtocolMessenger.Views
{
    public partial class SerialSettingView
    {
        public SerialSettingView()
        {
            InitializeComponent();
        }

        private void OnOK(object sender, RoutedEventArgs e) => ((SerialSettingViewModel)DataContext).OnOK();
    }
}
