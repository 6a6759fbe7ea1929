/*
 * Backs the modal serial-line dialog. It holds editable copies of baud rate, data bits, parity and
 * stop bits taken from an RtuSetting, so edits never touch that setting until the caller copies
 * them back. Each property raises change notification so the bound view stays in step. Only OnOK
 * closes the dialog with a true result, which is the result the caller checks before copying the
 * values.
 */
using System.Dynamic;
using System.IO.Ports;
using System.Windows;
using Caliburn.Micro;
using ModbusProtocolMessenger.Models;

namespace ModbusProtocolMessenger.ViewModels
{
    public class SerialSettingViewModel : Screen
    {
        private int _baudRate;
        private int _dataBits;
        private Parity _parity;
        private StopBits _stopBits;

        /// <summary>
        /// An ExpandoObject is used so that window properties can be set by name; it is passed to
        /// the window manager to fix the dialog's size and style.
        /// </summary>
        public dynamic WindowSettings { get; }

        public int BaudRate
        {
            get => _baudRate;
            set
            {
                _baudRate = value;
                NotifyOfPropertyChange(nameof(BaudRate));
            }
        }

        public int DataBits
        {
            get => _dataBits;
            set
            {
                _dataBits = value;
                NotifyOfPropertyChange(nameof(DataBits));
            }
        }

        public Parity Parity
        {
            get => _parity;
            set
            {
                _parity = value;
                NotifyOfPropertyChange(nameof(Parity));
            }
        }

        public StopBits StopBits
        {
            get => _stopBits;
            set
            {
                _stopBits = value;
                NotifyOfPropertyChange(nameof(StopBits));
            }
        }

        public SerialSettingViewModel(RtuSetting setting)
        {
            DisplayName = "Serial Communication Setting";
            WindowSettings = new ExpandoObject();
            WindowSettings.Width = 300;
            WindowSettings.Height = 250;
            WindowSettings.ResizeMode = ResizeMode.NoResize;
            WindowSettings.WindowStyle = WindowStyle.ToolWindow;
            WindowSettings.SizeToContent = SizeToContent.Manual;

            // The values are copied once here, and the RtuSetting passed in is never modified by
            // this class.
            BaudRate = setting.BaudRate;
            DataBits = setting.DataBits;
            Parity = setting.Parity;
            StopBits = setting.StopBits;
        }

        public void OnOK()
        {
            // Closing with true is what makes RtuSettingViewModel apply the edited values.
            TryCloseAsync(true);
        }
    }
}
