/*
 * Describes a serial Modbus RTU connection: a COM port number plus line settings that the UI binds
 * to with change notification. Changing any line setting also refreshes the one-line Description
 * summary. OpenModbusMaster builds a SerialPort from the current values, opens it and wraps it in
 * an RTU master from the shared factory, so the settings must be final before that call. The
 * static lists supply the choices a view can offer.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using Caliburn.Micro;
using ModbusProtocolMessenger.Utilities;
using NModbus;
using NModbus.Serial;

namespace ModbusProtocolMessenger.Models
{
    public class RtuSetting : PropertyChangedBase, ICommSetting
    {
        /// <summary>
        /// These lists only offer choices; the setters accept any value.
        /// </summary>
        public static readonly List<int> BaudRateEnumSet = [1200, 2400, 4800, 9600, 14400, 19200, 38400, 56000, 57600, 115200, 128000, 256000];
        public static readonly List<int> DataBitsEnumSet = [5, 6, 7, 8];
        public static readonly List<Parity> ParityEnumSet = [Parity.None, Parity.Odd, Parity.Even];
        /// <summary>
        /// Supplies the stop-bit label in Description, so StopBits must hold one of these keys or
        /// reading Description throws KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<StopBits, string> StopBitsEnumSet = new()
        {
            { StopBits.One, "1" },
            { StopBits.OnePointFive, "1.5" },
            { StopBits.Two, "2" },
        };

        private int _comPort;
        private int _baudRate;
        private int _dataBits;
        private Parity _parity;
        private StopBits _stopBits;

        public string Name => "Modbus RTU";

        /// <summary>
        /// The value becomes part of the port name "COM" plus the number.
        /// </summary>
        public int ComPort
        {
            get { return _comPort; }
            // Only 1 to 256 are stored; anything else throws and leaves the field unchanged.
            // Description does not include the port, so it is not refreshed here.
            set
            {
                if (value >= 1 && value <= 256)
                {
                    _comPort = value;
                    NotifyOfPropertyChange();
                }
                else
                {
                    throw new Exception("COM port must be between 1 and 256.");
                }
            }
        }

        public int BaudRate
        {
            get { return _baudRate; }
            set
            {
                _baudRate = value;
                NotifyOfPropertyChange();
                NotifyDescriptionChanged();
            }
        }

        public int DataBits
        {
            get { return _dataBits; }
            set
            {
                _dataBits = value;
                NotifyOfPropertyChange();
                NotifyDescriptionChanged();
            }
        }

        public Parity Parity
        {
            get { return _parity; }
            set
            {
                _parity = value;
                NotifyOfPropertyChange();
                NotifyDescriptionChanged();
            }
        }

        public StopBits StopBits
        {
            get { return _stopBits; }
            set
            {
                _stopBits = value;
                NotifyOfPropertyChange();
                NotifyDescriptionChanged();
            }
        }

        /// <summary>
        /// With the defaults this reads "9600, 8, None, 1".
        /// </summary>
        public string Description => $"{BaudRate}, {DataBits}, {Parity}, {StopBitsEnumSet[StopBits]}";

        public RtuSetting()
        {
            // Goes through the setters so the range check and notifications run; port 1 passes.
            ComPort = 1;
            BaudRate = 9600;
            DataBits = 8;
            Parity = Parity.None;
            StopBits = StopBits.One;
        }

        /// <summary>
        /// Nothing is checked here; ComPort is range-checked in its setter.
        /// </summary>
        public void Validate()
        {
        }

        /// <summary>
        /// If Open throws because the port cannot be opened, no master is created.
        /// </summary>
        public IModbusMaster OpenModbusMaster()
        {
            var comPort = new SerialPort($"COM{ComPort}")
            {
                BaudRate = BaudRate,
                DataBits = DataBits,
                Parity = Parity,
                StopBits = StopBits,
            };
            comPort.Open();
            return ModbusExtendUtility.Factory.CreateRtuMaster(comPort);
        }

        /// <summary>
        /// Called by every line-setting setter so that views bound to Description update.
        /// </summary>
        private void NotifyDescriptionChanged()
        {
            NotifyOfPropertyChange(nameof(Description));
        }
    }
}
