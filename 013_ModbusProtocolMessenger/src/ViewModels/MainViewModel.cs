/*
 * The main window: the connection (Modbus TCP or RTU), the function, the slave address, start address, quantity
 * and send data in hex, and how the reply is shown. A built-in message fills in the request and display fields.
 * Send runs the request under the modal splash and keeps the reply bytes for display; the status line shows the
 * last log entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Caliburn.Micro;
using ModbusProtocolMessenger.Models;
using ModbusProtocolMessenger.Services;
using ModbusProtocolMessenger.Utilities;

namespace ModbusProtocolMessenger.ViewModels
{
    /// <summary>
    /// Each setter below raises a change notice under its own property name, so the view follows
    /// every change made here, including the ones SelectedBuiltInMessage makes.
    /// </summary>
    internal class MainViewModel : Screen
    {
        private readonly ICommService _commService;
        private readonly IWindowManager _windowManager;
        private readonly ILogService _logService;
        private CommSettingViewModel _selectedCommSetting;
        private ModbusFunction _selectedFunction;
        private BuiltInMessage _selectedBuiltInMessage;
        /// <summary>
        /// Starts at slave address 1 and, below, a quantity of 1, so a first request asks for one
        /// point from slave 1.
        /// </summary>
        private byte _slaveAddress = 1;
        private ushort _startAddress;
        private ushort _quantity = 1;
        private string _sendData;
        private DisplayMode _displayMode = DisplayMode.WordHex;
        private bool _swapWord;
        private ushort _trimLength;
        /// <summary>
        /// The bytes of the last reply. OnSend replaces it after every request that reaches the
        /// splash, with null when there is no result or the result holds no bytes.
        /// </summary>
        private byte[] _responseData;

        public MessageLogger MessageLogger { get; }
        public List<CommSettingViewModel> CommSettings { get; }

        /// <summary>
        /// Built once and kept for the life of the view model. The constructor and
        /// SelectedBuiltInMessage pick from it by FunctionCode.
        /// </summary>
        public List<ModbusFunction> Functions { get; } = new List<ModbusFunction>
        {
            new ReadCoilsFunction(),
            new ReadDiscreteInputsFunction(),
            new ReadHoldingRegistersFunction(),
            new ReadInputRegistersFunction(),
            new WriteSingleCoilFunction(),
            new WriteSingleRegisterFunction(),
            new DiagnosticsFunction(),
            new WriteMultipleCoilsFunction(),
            new WriteMultipleRegistersFunction(),
        };

        /// <summary>The identity registers of a network adapter.</summary>
        public List<BuiltInMessage> BuiltInMessages { get; } = new List<BuiltInMessage>
        {
            new BuiltInMessage("Product Code", 3, 0x1002, 1, DisplayMode.WordHex, false, 0),
            new BuiltInMessage("Revision", 3, 0x1003, 1, DisplayMode.WordHex, false, 0),
            new BuiltInMessage("Input Image Bit Size", 3, 0x1108, 1, DisplayMode.WordUnsigned, false, 0),
            new BuiltInMessage("Output Image Bit Size", 3, 0x1109, 1, DisplayMode.WordUnsigned, false, 0),
            new BuiltInMessage("Expansion Slot No", 3, 0x1110, 1, DisplayMode.WordUnsigned, false, 0),
        };

        public Array DisplayModes { get; } = Enum.GetValues(typeof(DisplayMode));

        /// <summary>
        /// OnSend reads CommSetting from this without a null check; the constructor selects the
        /// first entry, TCP.
        /// </summary>
        public CommSettingViewModel SelectedCommSetting
        {
            get => _selectedCommSetting;
            set
            {
                _selectedCommSetting = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Its IsWritable decides in OnSend whether SendData is parsed and sent.
        /// </summary>
        public ModbusFunction SelectedFunction
        {
            get => _selectedFunction;
            set
            {
                _selectedFunction = value;
                NotifyOfPropertyChange();
            }
        }

        public BuiltInMessage SelectedBuiltInMessage
        {
            get => _selectedBuiltInMessage;
            set
            {
                _selectedBuiltInMessage = value;
                NotifyOfPropertyChange();
                // Choosing a message sets the function, start address, quantity and display fields
                // in that order, and each raises its own change notice. Clearing the choice with
                // null leaves those fields as they are, and editing a field later does not clear
                // the choice. The slave address and send data are never touched here.
                if (value != null)
                {
                    // First throws InvalidOperationException when Functions holds no entry with
                    // the message's function code.
                    SelectedFunction = Functions.First(x => x.FunctionCode == value.FunctionCode);
                    StartAddress = value.Address;
                    Quantity = value.Quantity;
                    DisplayMode = value.DisplayMode;
                    SwapWord = value.SwapWord;
                    TrimLength = value.TrimLength;
                }
            }
        }

        public byte SlaveAddress
        {
            get => _slaveAddress;
            set
            {
                _slaveAddress = value;
                NotifyOfPropertyChange();
            }
        }

        public ushort StartAddress
        {
            get => _startAddress;
            set
            {
                _startAddress = value;
                NotifyOfPropertyChange();
            }
        }

        public ushort Quantity
        {
            get => _quantity;
            set
            {
                _quantity = value;
                NotifyOfPropertyChange();
            }
        }

        public string SendData
        {
            get => _sendData;
            set
            {
                _sendData = value;
                NotifyOfPropertyChange();
            }
        }

        public DisplayMode DisplayMode
        {
            get => _displayMode;
            set
            {
                _displayMode = value;
                NotifyOfPropertyChange();
            }
        }

        public bool SwapWord
        {
            get => _swapWord;
            set
            {
                _swapWord = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>A ushort, as the reply converter takes only that type.</summary>
        public ushort TrimLength
        {
            get => _trimLength;
            set
            {
                _trimLength = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Only OnSend sets this; the private setter keeps the view from writing it.
        /// </summary>
        public byte[] ResponseData
        {
            get => _responseData;
            private set
            {
                _responseData = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Both connection view models are built here, each around a new setting. They live as long
        /// as this view model, so each setting keeps its values while the user switches between TCP
        /// and RTU.
        /// </summary>
        public MainViewModel(ICommService commService, IWindowManager windowManager, ILogService logService, MessageLogger messageLogger)
        {
            _commService = commService;
            _windowManager = windowManager;
            _logService = logService;
            MessageLogger = messageLogger;
            DisplayName = "Modbus Protocol Messenger";
            CommSettings = new List<CommSettingViewModel>
            {
                new TcpSettingViewModel(new TcpSetting()),
                new RtuSettingViewModel(logService, windowManager, new RtuSetting()),
            };
            // Selects TCP and the function with code 3, so OnSend has a setting and a function
            // before the user picks any.
            SelectedCommSetting = CommSettings[0];
            SelectedFunction = Functions.First(x => x.FunctionCode == 3);
        }

        /// <summary>
        /// Returns void so the view's click handler can call it. The await lets the UI keep running
        /// while the modal splash waits for the reply.
        /// </summary>
        public async void OnSend()
        {
            // Stays null for a function that does not write, so the send data field is then
            // ignored.
            byte[] sendData = null;
            try
            {
                // Only the functions that write send the data. White space only separates the hex digits; the parser
                // would read it as a digit.
                if (SelectedFunction.IsWritable)
                {
                    // A null result from FromHexString becomes a FormatException, so empty input
                    // ends the same way as malformed input. For example, "01 0A ff" reaches
                    // FromHexString as "010Aff".
                    sendData = ByteArrayUtility.FromHexString(Regex.Replace(SendData ?? string.Empty, @"\s", string.Empty))
                        ?? throw new FormatException("No send data.");
                }
            }
            catch (FormatException ex)
            {
                // Only a FormatException is caught. It is logged, nothing is sent, and
                // ResponseData keeps the previous reply.
                _logService.Error("Invalid Value", ex.Message);
                return;
            }

            // The slave address, start address and quantity are copied as they are now, so edits
            // to those fields while the splash is open do not change this request.
            var splash = new CommSplashViewModel(_commService, SelectedCommSetting.CommSetting, SelectedFunction, SlaveAddress, StartAddress, Quantity, sendData);
            // Returns once the splash closes; the dialog's own result is not used.
            await _windowManager.ShowDialogAsync(splash);
            // A missing result or a failed request leaves null here, which replaces the previous
            // reply.
            ResponseData = splash.Result?.ResponseData;
        }
    }
}
