using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using IODeviceStandIn;
using ModbusProtocolMessenger.Models;
using ModbusProtocolMessenger.Services;
using ModbusProtocolMessenger.ValueConverters;
using ModbusProtocolMessenger.ViewModels;
using Xunit;

namespace ModbusProtocolMessenger.Tests
{
    /// <summary>The main view model as the bootstrapper joins it, sending to the device stand-in on loopback.</summary>
    public class MessengerTests : IDisposable
    {
        /// <summary>
        /// The port the TCP setting uses is read back from _device.Port after Start, not taken from
        /// this constructor argument.
        /// </summary>
        private readonly IODevice _device = new IODevice(IPAddress.Loopback, 0, 0);
        private readonly MessageLogger _status = new MessageLogger();
        private readonly MainViewModel _main;

        public MessengerTests()
        {
            _device.Start();
            var logService = new LogService(_status);
            // Every IoC lookup, whatever its type or key, returns this one log service.
            IoC.GetInstance = (type, key) => logService;
            _main = new MainViewModel(new CommService(logService), new DialogWindowManager(), logService, _status);
            // Replaces slot 0 with a TCP setting aimed at the started device; slot 1 stays the RTU
            // setting used by the RTU cases.
            _main.CommSettings[0] = new TcpSettingViewModel(new TcpSetting(_device.Port, 3000) { IPAddress = "127.0.0.1" });
            _main.SelectedCommSetting = _main.CommSettings[0];
        }

        public void Dispose() => _device.Stop();

        /// <summary>Stands in for the window manager: the splash runs as its view would run it, the serial dialog is confirmed with 19200 baud.</summary>
        private class DialogWindowManager : IWindowManager
        {
            /// <summary>
            /// Returns true for both dialogs; a root model that is neither a serial setting nor a
            /// splash fails the cast below.
            /// </summary>
            public Task<bool?> ShowDialogAsync(object rootModel, object context = null, IDictionary<string, object> settings = null)
            {
                if (rootModel is SerialSettingViewModel serialSetting)
                {
                    serialSetting.BaudRate = 19200;
                    return Task.FromResult<bool?>(true);
                }

                var splash = (CommSplashViewModel)rootModel;
                splash.OnWindowLoaded();
                // Blocks until the splash has a Result and is no longer working, or fails the test
                // after 10 seconds.
                Assert.True(SpinWait.SpinUntil(() => splash.Result != null && !splash.IsAsyncWorking, 10000));
                return Task.FromResult<bool?>(true);
            }

            public Task ShowWindowAsync(object rootModel, object context = null, IDictionary<string, object> settings = null) => throw new NotSupportedException();
        }

        private string Send(byte functionCode, ushort address, ushort quantity, string sendData = null)
        {
            _main.SelectedFunction = _main.Functions.Single(x => x.FunctionCode == functionCode);
            _main.StartAddress = address;
            _main.Quantity = quantity;
            _main.SendData = sendData;
            return Send();
        }

        private string Send()
        {
            // Runs OnSend on a pool thread and blocks until that task ends, so ResponseData and
            // the status are final before they are read.
            Task.Run(() => _main.OnSend()).Wait();
            // Renders with the view model's current display settings, so a built-in message or an
            // earlier test step can change the format.
            return Display(_main.ResponseData, _main.DisplayMode, _main.TrimLength, _main.SwapWord);
        }

        /// <summary>
        /// The value array follows the converter's order: data, mode, trim length, swap flag.
        /// </summary>
        private static string Display(byte[] data, DisplayMode mode, ushort trim, bool swap) =>
            (string)new ResponseDisplayModeConverter().Convert([data, mode, trim, swap], typeof(string), null, CultureInfo.InvariantCulture);

        [Theory]
        [InlineData(3, 0x1002, 2, "XYZ", "0A01 0102")]
        [InlineData(4, 0x0001, 2, null, "00FA 00FA")]
        [InlineData(2, 0x0010, 16, null, "FA00")]
        [InlineData(8, 0x0000, 2, "ABCD 1234", "ABCD 1234")]
        public void ReadFunctionsShowTheDeviceReply(byte functionCode, ushort address, ushort quantity, string sendData, string expected)
        {
            Assert.Equal(expected, Send(functionCode, address, quantity, sendData));
            // A read only passes if the status also reports success, not just if the text matches.
            Assert.StartsWith("Success : ", _status.Message);
        }

        [Theory]
        [InlineData(5, 3, 1, "FF00", 3, 0x0800, 1, "0008")]
        [InlineData(15, 4, 10, "FFFF", 3, 0x0800, 1, "3FF0")]
        [InlineData(6, 0x0800, 1, "1234", 1, 0, 16, "3412")]
        [InlineData(16, 0x0800, 1, "ABCD", 3, 0x0800, 1, "ABCD")]
        public void WriteFunctionsChangeTheDevice(byte functionCode, ushort address, ushort quantity, string sendData, byte readCode, ushort readAddress, ushort readQuantity, string expected)
        {
            // A write reply carries no data to show, so the display is "-". The read-back cases
            // expect coils and register 0x0800 to share bits: coil 3 on reads 0x0008, ten coils
            // from 4 read 0x3FF0, and 0x1234 written to the register reads back through coils 0 to
            // 15 low byte first as "3412".
            Assert.Equal("-", Send(functionCode, address, quantity, sendData));
            Assert.StartsWith("Success : Write 0x", _status.Message);
            Assert.Equal(expected, Send(readCode, readAddress, readQuantity));
        }

        [Fact]
        public void BuiltInMessageFillsTheRequest()
        {
            // Picking a built-in message fills the request by itself; Send() is called without
            // setting function, address or quantity.
            _main.SelectedBuiltInMessage = _main.BuiltInMessages.Single(x => x.Name == "Expansion Slot No");
            Assert.Equal("3", Send());
        }

        [Fact]
        public void DeviceExceptionReplyIsShownByItsText()
        {
            // An address the device rejects yields an exception reply, shown by its text rather
            // than by its code.
            Assert.Equal("-", Send(3, 0xFF00, 1));
            Assert.Equal("Failed : Illegal Data Address", _status.Message);
        }

        [Theory]
        [InlineData("TCP", "10", "Failed : Invalid IP address format.")]
        [InlineData("TCP", "127.0.0.1", "Failed : ")]
        [InlineData("RTU", null, "Failed : ")]
        [InlineData("HEX", "127.0.0.1", "Invalid Value : ")]
        [InlineData("EMPTY", "127.0.0.1", "Invalid Value : ")]
        [InlineData("COIL", "127.0.0.1", "Failed : The send data of function 5 must be 0xFF00(true) or 0x0000(false)")]
        public void FailuresAreReportedNotThrown(string kind, string ipAddress, string expected)
        {
            ((TcpSetting)_main.CommSettings[0].CommSetting).IPAddress = ipAddress;
            // Only "RTU" switches to slot 1; every other kind keeps the TCP setting with the
            // address just set.
            _main.SelectedCommSetting = _main.CommSettings[kind == "RTU" ? 1 : 0];
            // With a valid address the device is stopped, so the connection itself fails; "10"
            // fails earlier, as a malformed address.
            if (ipAddress == "127.0.0.1" && kind == "TCP")
            {
                _device.Stop();
            }

            // HEX and EMPTY write registers with "12G4" and "" so the send data fails to parse;
            // COIL sends "01" to function 5, which only accepts FF00 or 0000.
            var functionCode = kind switch { "COIL" => (byte)5, "HEX" or "EMPTY" => (byte)16, _ => (byte)3 };
            Assert.Equal("-", Send(functionCode, 0x1002, 1, kind switch { "HEX" => "12G4", "EMPTY" => "", _ => "01" }));
            Assert.StartsWith(expected, _status.Message);
        }

        [Theory]
        [InlineData(DisplayMode.WordHex, 0, false, "1234 FFFF 4142")]
        [InlineData(DisplayMode.WordSigned, 0, false, "4660 -1 16706")]
        [InlineData(DisplayMode.WordUnsigned, 2, true, "65535 16961")]
        [InlineData(DisplayMode.ByteHex, 2, true, "FF FF 42 41")]
        [InlineData(DisplayMode.ByteBit, 4, false, "01000001 01000010")]
        [InlineData(DisplayMode.ByteDec, 5, false, "66")]
        [InlineData(DisplayMode.Ascii, 4, true, "BA")]
        [InlineData(DisplayMode.WordHex, 6, false, "-")]
        public void ReplyDisplayModesWithTrimAndSwap(DisplayMode mode, ushort trim, bool swap, string expected)
        {
            // Trim drops leading bytes and swap exchanges the bytes of each word: trim 2 with swap
            // leaves FFFF and 4241, giving "65535 16961"; trimming all 6 bytes leaves nothing and
            // shows "-".
            Assert.Equal(expected, Display([0x12, 0x34, 0xFF, 0xFF, 0x41, 0x42], mode, trim, swap));
        }

        [Theory]
        [InlineData("00FF", (ushort)255, null)]
        [InlineData("12G4", (ushort)0, "Invalid Value : ")]
        public void HexAddressEntry(string text, ushort expected, string status)
        {
            // "00FF" parses as hex to 255; text that is not hex gives 0 and leaves an "Invalid
            // Value" status.
            Assert.Equal(expected, new UShortHexConverter().ConvertBack(text, typeof(ushort), null, CultureInfo.InvariantCulture));
            // Formatting always pads to four hex digits, so 255 becomes "00FF".
            Assert.Equal("00FF", new UShortHexConverter().Convert((ushort)255, typeof(string), null, CultureInfo.InvariantCulture));
            if (status != null)
            {
                Assert.StartsWith(status, _status.Message);
            }
        }

        [Fact]
        public void SerialLineDialogAndPortListUpdateTheRtuSetting()
        {
            var rtu = (RtuSettingViewModel)_main.CommSettings[1];
            rtu.Setting.ComPort = 7;
            // Refreshing the port list keeps the chosen COM port 7.
            rtu.OnUpdate();
            Assert.Equal(7, rtu.Setting.ComPort);
            Assert.Equal("Success : Available COM ports have been updated.", _status.Message);

            // Goes through DialogWindowManager, which sets 19200 baud and confirms, so the
            // description shows the new rate.
            rtu.OnSerialSetting();
            Assert.Equal("19200, 8, None, 1", rtu.Setting.Description);
        }
    }
}
