/*
 * Shows one connection setting. The non-generic base lets the main view model offer TCP and RTU side by side and
 * send through whichever is chosen.
 */
using Caliburn.Micro;
using ModbusProtocolMessenger.Models;

namespace ModbusProtocolMessenger.ViewModels
{
    public abstract class CommSettingViewModel : Screen
    {
        public abstract ICommSetting CommSetting { get; }
    }

    public class CommSettingViewModel<T> : CommSettingViewModel
        where T : ICommSetting
    {
        public T Setting { get; }

        public override ICommSetting CommSetting => Setting;

        public CommSettingViewModel(T setting)
        {
            Setting = setting;
            DisplayName = setting.Name;
        }
    }
}
