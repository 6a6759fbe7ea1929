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
