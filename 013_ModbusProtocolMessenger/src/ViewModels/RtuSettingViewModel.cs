/*
 * Keeps the list of serial ports offered for an RTU connection and lets the user edit the serial
 * line settings in a modal dialog. On construction and on each OnUpdate, the port list is rebuilt
 * from the operating system's port names: only names starting with "COM" in any letter case are
 * kept, and only the part after that prefix is stored. OnSerialSetting copies the current Setting
 * into a SerialSettingViewModel, shows it as a dialog, and writes the four line values back only
 * when the dialog returns true.
 */
using System.Collections.ObjectModel;
using System.IO.Ports;
using System;
using Caliburn.Micro;
using ModbusProtocolMessenger.Services;
using ModbusProtocolMessenger.Models;

namespace ModbusProtocolMessenger.ViewModels
{
    public class RtuSettingViewModel : CommSettingViewModel<RtuSetting>
    {
        public const string COMPrefix = "COM";

        private readonly ILogService _logService;
        private readonly IWindowManager _windowManager;

        public ObservableCollection<string> AvailablePorts { get; }

        public RtuSettingViewModel(ILogService logService, IWindowManager windowManager, RtuSetting setting)
            : base(setting)
        {
            _logService = logService;
            _windowManager = windowManager;
            AvailablePorts = new ObservableCollection<string>();
            UpdateAvailablePorts();
        }

        private void UpdateAvailablePorts()
        {
            AvailablePorts.Clear();
            var ports = SerialPort.GetPortNames();
            foreach (var port in ports)
            {
                if (port.StartsWith(COMPrefix, StringComparison.OrdinalIgnoreCase))
                {
                    // Stores only the text after the prefix, so "COM3" is listed as "3" and a name
                    // such as "com10" as "10".
                    AvailablePorts.Add(port.Substring(COMPrefix.Length));
                }
            }
        }

        public void OnUpdate()
        {
            // The chosen port is saved before the list is cleared and written back afterwards, so
            // it survives the refresh even if that port is no longer listed.
            var previousComPort = Setting.ComPort;
            UpdateAvailablePorts();
            Setting.ComPort = previousComPort;
            _logService.Info("Success", "Available COM ports have been updated.");
        }

        public async void OnSerialSetting()
        {
            var childViewModel = new SerialSettingViewModel(Setting);
            var result = await _windowManager.ShowDialogAsync(childViewModel, null, childViewModel.WindowSettings);
            // ShowDialogAsync gives a nullable bool, so a false or null result leaves Setting
            // untouched.
            if (result == true)
            {
                Setting.Parity = childViewModel.Parity;
                Setting.BaudRate = childViewModel.BaudRate;
                Setting.DataBits = childViewModel.DataBits;
                Setting.StopBits = childViewModel.StopBits;
            }
        }
    }
}
