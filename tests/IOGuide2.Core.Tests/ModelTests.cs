using Common.SolmetorParam;
using Common.SolmetorParam.Clients;
using Common.SolmetorParam.CommInfos;
using Common.SolmetorParam.Ports;
using Common.SolmetorParam.Utilities;
using IODeviceStandIn;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using IOGuide2.Core.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace IOGuide2.Core.Tests
{
    public class ModelTests
    {
        /// <summary>
        /// The category, series and repository objects are static, shared by every test in the
        /// class and wired together once in the static constructor.
        /// </summary>
        static readonly NASeriesCategory s_category = new NASeriesCategory("GN", "GNIcon", "GN", false);
        static readonly NASeries s_naSeries = new NASeries("GN", "GN", 0);
        static readonly IOSeries s_ioSeries = new IOSeries("GT", "GT");
        static readonly NARepository s_naRepository = new NARepository();
        static readonly IORepository s_ioRepository = new IORepository();

        static ModelTests()
        {
            s_category.SeriesList.Add(s_naSeries);
            new IOSeriesCategory("GT", "GTIcon", s_category).SeriesList.Add(s_ioSeries);
        }

        /// <summary>
        /// Builds an adapter on a TCP comm bus with a maximum of 4 for input and 4 for output, then
        /// adds it to the shared repository and rebuilds the repository before returning.
        /// </summary>
        static SolmetorNA NewNA(string modelName, ushort deviceID, int currentForIO)
        {
            var commBus = new CommBusCollection { new TCPCommBus(IPAddress.Parse("192.168.1.10")) };
            var na = new SolmetorNA(NetworkAdapterType.Normal, modelName, deviceID, "GN", new IOMaxSize(new TotalValue(4), new TotalValue(4)), commBus,
                new Revision(1, 2), "na.png", new Dimension(12, 99, 70), null, 4, currentForIO, 200, 0, true, false);
            s_naRepository.Add(na, s_naSeries);
            s_naRepository.Build();
            return na;
        }

        /// <summary>
        /// A shared counter: each NewIO takes the next ID, so module names run GT-1001, GT-1002 and
        /// onward in creation order.
        /// </summary>
        static ushort s_nextDeviceID = 0x1001;

        /// <summary>
        /// input and output are fixed data sizes that add up into the adapter's input and output
        /// lengths; powerExpansion and powerDissipation feed the power check traced in
        /// ConfigurationSizesAddressesAndPower.
        /// </summary>
        static SolmetorIO NewIO(byte input, byte output, int powerExpansion, int powerDissipation)
        {
            var deviceID = s_nextDeviceID++;
            var io = new SolmetorIO($"GT-{deviceID:X4}", deviceID, "GT", new Revision(1, 0), "io.png", new Dimension(12, 99, 70), null,
                new FixedSize(input, output), new FieldPower(24), powerExpansion, powerDissipation, false, false, false, false);
            s_ioRepository.Add(io, s_ioSeries);
            s_ioRepository.Build();
            return io;
        }

        [Fact]
        public void ConfigurationSizesAddressesAndPower()
        {
            var na = NewNA("GN-9289", 0x0A01, 0);
            var input1 = NewIO(2, 0, 0, 60);
            na.IOExpansionSlot.Add(input1);
            // With currentForIO at 0 and no power module yet, the adapter asks for a power supply
            // and the module that dissipates 60 is over its limit.
            Assert.True(na.ValidationError.HasFlag(NAValidationCodes.IOPowerSupplyRequired));
            Assert.Equal("A power supply module is required.", LanguageManager.This.GetModuleValidationFlags(na.ValidationError)[NAValidationCodes.IOPowerSupplyRequired]);
            Assert.Equal("Max Expansion", na.MaxExpansionProperty.Name);
            Assert.True(input1.ValidationError.HasFlag(IOValidationCodes.MaxPowerExceeded));

            // A module that expands power by 100, placed in front of the input module, covers its
            // 60 and clears both flags.
            na.IOExpansionSlot.Insert(0, NewIO(0, 0, 100, 0));
            Assert.Equal(NAValidationCodes.Valid, na.ValidationError);
            Assert.Equal(IOValidationCodes.Valid, input1.ValidationError);

            var output = NewIO(0, 2, 0, 60);
            var input2 = NewIO(2, 0, 0, 0);
            na.IOExpansionSlot.Add(output);
            na.IOExpansionSlot.Add(input2);
            // Two input modules of 2 each make 4, and the power module adds no data size.
            Assert.Equal(4, na.InputLength);
            Assert.Equal(2, na.OutputLength);
            // Inputs are laid out back to back in slot order, so the second one starts at 2, after
            // the first one's 2, while the output area starts at 4096.
            Assert.Equal(new[] { 0, 2 }, new[] { input1.Input.Address, input2.Input.Address });
            Assert.Equal(4096, output.Output.Address);
            // The adapter and four modules, each 70 long, give 5 × 70 = 350.
            Assert.Equal(350f, na.TotalModuleSize.Length);
            Assert.Equal(IOValidationCodes.MaxPowerExceeded, output.ValidationError);
            // The output module's running dissipation adds the input module's 60 to its own 60 for
            // 120, which exceeds the 100 from the power module.
            Assert.Equal(120, output.CurPowerDissipation);

            var tooMuchInput = NewIO(2, 0, 0, 0);
            na.IOExpansionSlot.Add(tooMuchInput);
            // A third input module would bring input to 6, above the adapter's maximum of 4, and
            // the module's error also sets the adapter's IOValidationError flag.
            Assert.True(tooMuchInput.ValidationError.HasFlag(IOValidationCodes.MaxInputSizeExceeded));
            Assert.True(na.ValidationError.HasFlag(NAValidationCodes.IOValidationError));

            na.IOExpansionSlot.Remove(tooMuchInput);
            // Removing that module brings the adapter back to Valid.
            Assert.Equal(NAValidationCodes.Valid, na.ValidationError);
        }

        [Fact]
        public void NARoundTripsThroughJson()
        {
            var na = NewNA("GN-9386", 0x0A02, 500);
            na.Parameters.Add(new UShortCommParam("Watchdog", 10) { IsEditable = true, CommInfo = new ModbusCommInfo(0x1207, 2) });
            na.Parameters[0].ProjectRawValue = (ushort)30;

            // The adapter goes out and back through JsonUtility, and the casts and IsType below
            // pass only if the concrete comm bus, size, parameter and comm info types come back.
            var copy = JsonUtility.DeserializeObject<SolmetorNA>(JsonUtility.SerializeObject(na));

            Assert.Equal(("GN-9386", (ushort)0x0A02, 500, 4), (copy.ModelName, copy.DeviceID, copy.CurrentForIO, copy.MaxExpansion));
            Assert.Equal(new Revision(1, 2), copy.FirmwareVersion);
            Assert.Equal(IPAddress.Parse("192.168.1.10"), ((TCPCommBus)copy.CommBus).IPAddress);
            Assert.Equal(4, ((IOMaxSize)copy.MaxDataSize).Input.Size);
            var watchdog = Assert.IsType<UShortCommParam>(copy.Parameters.Single());
            // The raw value set before serializing survives in place of the default 10.
            Assert.Equal((ushort)30, watchdog.ProjectRawValue);
            Assert.Equal(0x1207, ((ModbusCommInfo)watchdog.CommInfo).Address);
        }

        [Fact]
        public async Task MonitoringAgainstTheDeviceStandIn()
        {
            var device = new IODevice(IPAddress.Loopback, 0, 0, "DI,DO,TC");
            device.Start();
            try
            {
                var na = NewNA("GN-9289M", 0x0A03, 500);
                var output = NewIO(0, 2, 0, 0);
                var temperatures = NewIO(8, 0, 0, 0);
                na.IOExpansionSlot.Add(NewIO(2, 0, 0, 0));
                na.IOExpansionSlot.Add(output);
                na.IOExpansionSlot.Add(temperatures);
                new Project().NAList.Add(na);
                // The adapter talks through this test's own TcpCommPort instead of a port the
                // program allocates.
                na.SetCommPort(new TcpCommPort(device.Port));

                var log = new Log();
                var communicator = new NACommunicator(log, new CommService(), na, 10);
                using (var cts = new CancellationTokenSource())
                {
                    var check = communicator.ConnectionCheckAsync(cts.Token);
                    // Polls IsConnected every 10 ms for at most 5 seconds, then cancels the check
                    // and awaits it so it has ended before the asserts run.
                    await Task.WhenAny(Task.Delay(5000), Task.Run(async () => { while (!na.IsConnected) await Task.Delay(10); }));
                    cts.Cancel();
                    await check;
                }
                Assert.True(na.IsConnected);
                Assert.Equal(new Enum[] { CommManagerCode.Connected }, log.Codes);

                output.Output.ProjectRawValue = new byte[] { 0x11, 0x22 };
                await na.ProcessImageWriteAsync(CancellationToken.None);
                Assert.Equal(new byte[] { 0x11, 0x22 }, output.Output.OnlineRawValue);
                Assert.Equal(new byte[] { 0xFA, 0, 0xFA, 0, 0xFA, 0, 0xFA, 0 }, temperatures.Input.OnlineRawValue);
            }
            finally
            {
                device.Stop();
            }
        }

        /// <summary>
        /// Records only the codes logged; the overloads that take an exception rethrow it instead
        /// of storing it, so a logged failure does not pass unseen.
        /// </summary>
        class Log : ILogService
        {
            public List<Enum> Codes { get; } = new List<Enum>();
            public void AddLog(Enum code, params object[] args) => Codes.Add(code);
            public void AddLog(Exception exception, bool writeOut = true) => throw exception;
            public void AddLogWithException(Enum code, Exception exception, params object[] args) => throw exception;
        }

        class CommService : ICommService
        {
            /// <summary>
            /// A fixed diagnostic value and register info for NACommunicator, the same pair that
            /// the RTU diagnostics test frames.
            /// </summary>
            public ushort DiagValue => 0xABCD;
            public ModbusDiagCommInfo DiagCommInfo => new ModbusDiagCommInfo(0, 2);
            /// <summary>
            /// Releasing does nothing, because this test creates and holds its own TcpCommPort.
            /// </summary>
            public Task ReleaseCommPortAsync(IModbusCommBus commBus) => Task.CompletedTask;
        }

        // Sends each request through IOGuide2.Core's Modbus TCP framing, as the program's comm port does.
        class TcpCommPort : ICommPort
        {
            private readonly NetworkStream _stream;

            public TcpCommPort(int port) => _stream = new TcpClient("127.0.0.1", port).GetStream();

            public IClient Client => null;

            public Task<byte[]> ReadAsync(ICommInfo info, CancellationToken cancellationToken)
                => SendAsync((IModbusCommInfo)info, ((IModbusCommInfo)info).ReadFunctionCode, null);

            public Task<byte[]> WriteAsync(ICommInfo info, object value, CancellationToken cancellationToken)
                => SendAsync((IModbusCommInfo)info, ((IModbusCommInfo)info).WriteFunctionCode, value.ValueToByteArray());

            /// <summary>
            /// Writes one framed request for unit 1, then reads until the protocol can parse a full
            /// reply, and returns the reply's data bytes, or null when the reply carries none, as
            /// for a write.
            /// </summary>
            private async Task<byte[]> SendAsync(IModbusCommInfo info, ModbusFunctionCode functionCode, byte[] data)
            {
                var request = ModbusTcpProtocol.This.GetRequestPacket(1, functionCode, info, data);
                var frame = request.ToArray();
                await _stream.WriteAsync(frame, 0, frame.Length);
                // 260 bytes is the largest Modbus TCP frame.
                var buffer = new byte[260];
                for (int length = 0; ;)
                {
                    length += await _stream.ReadAsync(buffer, length, buffer.Length - length);
                    // A null parse means the reply is not complete yet, so the loop appends more
                    // bytes after those already buffered; an exception reply throws out of the
                    // loop instead.
                    if (ModbusTcpProtocol.This.GetResponseMessage(request, buffer.Take(length).ToArray()) is IModbusMessage response)
                        return (response as IModbusMessageWithData)?.Data.Bytes;
                }
            }
        }
    }
}
