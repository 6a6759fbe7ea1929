/*
 * Shows the TCP setting; its fields bind to the setting directly.
 */
namespace ModbusProtocolMessenger.Views
{
    public partial class TcpSettingView
    {
        public TcpSettingView()
        {
            InitializeComponent();
        }
    }
}
