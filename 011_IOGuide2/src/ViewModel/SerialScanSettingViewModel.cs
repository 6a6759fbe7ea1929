/*
 * View model for the serial auto-scan settings. Every property reads from and writes to the
 * application settings rather than keeping fields. The two node address limits are validated
 * against each other. CreateSerialCommBus turns the current values into an RTU bus configured with
 * the scan node range, serial line settings, port and node address.
 */
using System;
using System.IO.Ports;
using GalaSoft.MvvmLight;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Properties;
using Settings = IOGuide2.Properties.Settings;

namespace IOGuide2.ViewModel
{
    public class SerialScanSettingViewModel : ViewModelBase
    {
        public byte MinNodeAddress
        {
            get { return Settings.Default.AutoScanMinNodeAddress; }
            set
            {
                // NodeRange checks the single value first; the ordering check against the other
                // limit follows.
                NodeRange.ValidateNodeAddress(value);

                // Equal limits are allowed. With limits 1 and 10, setting the minimum to 10 works,
                // while 11 throws and leaves the stored value unchanged.
                if (value > MaxNodeAddress)
                {
                    throw new Exception(LanguageManager.This.UI["Popup.SerialScanSetting.Message.InvalidMinNodeAddress"]);
                }

                Settings.Default.AutoScanMinNodeAddress = value;
                RaisePropertyChanged(nameof(MinNodeAddress));
            }
        }

        public byte MaxNodeAddress
        {
            get { return Settings.Default.AutoScanMaxNodeAddress; }
            set
            {
                NodeRange.ValidateNodeAddress(value);

                // Mirror of the minimum check. Moving the range from 1–10 to 20–30 therefore
                // requires setting the maximum before the minimum.
                if (value < MinNodeAddress)
                {
                    throw new Exception(LanguageManager.This.UI["Popup.SerialScanSetting.Message.InvalidMaxNodeAddress"]);
                }

                Settings.Default.AutoScanMaxNodeAddress = value;
                RaisePropertyChanged(nameof(MaxNodeAddress));
            }
        }

        public int BaudRate
        {
            get { return Settings.Default.AutoScanBaudRate; }
            set
            {
                // Stored without any range check here.
                Settings.Default.AutoScanBaudRate = value;
                RaisePropertyChanged(nameof(BaudRate));
            }
        }

        public int DataBits
        {
            get { return Settings.Default.AutoScanDataBits; }
            set
            {
                Settings.Default.AutoScanDataBits = value;
                RaisePropertyChanged(nameof(DataBits));
            }
        }

        public Parity Parity
        {
            get { return Settings.Default.AutoScanParity; }
            set
            {
                Settings.Default.AutoScanParity = value;
                RaisePropertyChanged(nameof(Parity));
            }
        }

        public StopBits StopBits
        {
            get { return Settings.Default.AutoScanStopBits; }
            set
            {
                Settings.Default.AutoScanStopBits = value;
                RaisePropertyChanged(nameof(StopBits));
            }
        }

        public RTUCommBus CreateSerialCommBus(int comPort, byte nodeAddress)
        {
            var serialSetting = GetScanSerialSetting();
            // The range is built from the stored limits at call time, so later setting changes do
            // not affect a bus already created.
            var scanNodeRange = new NodeRange(MinNodeAddress, MaxNodeAddress);
            return new RTUCommBus(scanNodeRange, serialSetting)
            {
                ComPort = comPort,
                NodeAddress = nodeAddress
            };
        }

        private SerialSetting GetScanSerialSetting()
        {
            // A fresh snapshot of the four line settings.
            return new SerialSetting()
            {
                BaudRate = BaudRate,
                DataBits = DataBits,
                Parity = Parity,
                StopBits = StopBits
            };
        }
    }
}
