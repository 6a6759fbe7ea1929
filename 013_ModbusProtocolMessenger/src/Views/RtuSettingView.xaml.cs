/*
 * Shows the RTU setting and hands the port-list update and the serial-line dialog to the view model.
 */
using System.Windows;
using ModbusProtocolMessenger.ViewModels;

namespace ModbusProtocolMessenger.Views
{
    public partial class RtuSettingView
    {
        public RtuSettingView()
        {
            InitializeComponent();
        }

        private void OnUpdate(object sender, RoutedEventArgs e) => ((RtuSettingViewModel)DataContext).OnUpdate();

        private void OnSerialSetting(object sender, RoutedEventArgs e) => ((RtuSettingViewModel)DataContext).OnSerialSetting();
    }
}
