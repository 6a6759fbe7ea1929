using ModbusProtocolMessenger.Models;

namespace ModbusProtocolMessenger.ViewModels
{
    public class TcpSettingViewModel : CommSettingViewModel<TcpSetting>
    {
        public TcpSettingViewModel(TcpSetting setting)
            : base(setting)
        {
        }
    }
}
