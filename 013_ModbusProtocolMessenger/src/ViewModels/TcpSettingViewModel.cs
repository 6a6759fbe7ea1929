/*
 * Shows the TCP connection setting (IP address); the view edits the setting itself.
 */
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
