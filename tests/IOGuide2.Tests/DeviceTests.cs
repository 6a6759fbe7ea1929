/*
 * IOGuide2's device jobs through CommManager and the adapter models, against the I/O device stand-in. An adapter is
 * pointed at the stand-in as a user points it at a device, by its comm bus IP address; the program's Modbus TCP port
 * is 502, so the stand-ins listen there on loopback addresses.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Common.SolmetorParam;
using Common.SolmetorParam.Clients;
using Common.SolmetorParam.CommInfos;
using Common.SolmetorParam.Ports;
using IODeviceStandIn;
using IOGuide2.Core.Extensions;
using IOGuide2.Core.Models;
using IOGuide2.Core.Utilities;
using IOGuide2.Managers;
using IOGuide2.Models;
using IOGuide2.Services;
using Xunit;

namespace IOGuide2.Tests
{
    public partial class IOGuide2Tests
    {
        // NA-MT01 with DI-16, DO-16 and TC-4 on 127.0.0.1, answering discovery on a free UDP port.
        private static readonly Lazy<IODevice> s_device = new Lazy<IODevice>(() => StartDevice("127.0.0.1", "DI,DO,TC"));

        private static IODevice StartDevice(string address, string modules)
        {
            var device = new IODevice(IPAddress.Parse(address), 502, 0, modules);
            device.Start();
            return device;
        }

        /// <summary>
        /// Clones an NA-MT01 at revision 1.2 and each named module at 1.0 from the product catalog,
        /// adds the modules in slot order and points the adapter at the address through its comm
        /// bus.
        /// </summary>
        private static SolmetorNA NewAdapter(string address, params string[] modules)
        {
            var na = Products.NAGetClone("NA-MT01", new Revision(1, 2));
            na.SetCommBus(new TCPCommBus(IPAddress.Parse(address)));
            foreach (var module in modules)
            {
                na.IOExpansionSlot.Add(Products.IOGetClone(module, new Revision(1, 0)));
            }
            return na;
        }

        private static SolmetorNA NewLine()
        {
            _ = s_device.Value;
            return NewAdapter("127.0.0.1", "DI-16", "DO-16", "TC-4");
        }

        /// <summary>
        /// Single throws unless the adapter has exactly one parameter with that name.
        /// </summary>
        private static ICommParam Watchdog(SolmetorNA na) => na.Parameters.Single(x => x.Name == "Watchdog Time");

        /// <summary>
        /// The first module's parameter tree must have exactly one child, and that child is
        /// returned as the comm parameter.
        /// </summary>
        private static ICommParam InputFilter(SolmetorNA na) => (ICommParam)na.IOExpansionSlot[0].Parameters.Children.Single();

        [Fact]
        public async Task ScanNamesTheAdapterAndModulesFoundByDiscovery()
        {
            var device = s_device.Value;
            byte[] reply;
            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                var request = new SolmetorUdpGetRequest((ushort)DeviceType.IO, (ushort)DeviceID.None).ToArray();
                await udp.SendAsync(request, request.Length, new IPEndPoint(IPAddress.Loopback, device.DiscoveryPort));
                var receive = udp.ReceiveAsync();
                // Assert.Same checks that the reply finished before the 3 second delay, so Result
                // below does not block.
                Assert.Same(receive, await Task.WhenAny(receive, Task.Delay(3000)));
                reply = receive.Result.Buffer;
            }

            var found = new SolmetorUdpDeviceResponse(new SolmetorUdpGetResponse(reply).Data);
            Assert.True(IPAddress.Loopback.IsInSubnet(found.IPAddress, IPAddress.Parse("255.255.255.0")));
            var commBus = new TCPCommBus(found.IPAddress);
            try
            {
                // Scanning needs a comm port allocated for the bus, and the finally releases it
                // even when the scan or an assert fails.
                var scanned = await CommManager.This.ScanAsync(CommManager.This.AllocateCommPort(commBus), commBus, CancellationToken.None);

                Assert.Equal(("NA-MT01", new Revision(1, 2), true), (scanned.Name, scanned.FirmwareVersion, scanned.IsCompatible));
                Assert.Equal(new[] { "DI-16", "DO-16", "TC-4" }, scanned.IOList.Select(x => x.Name));
                // Each module found must also be reported as compatible, not just named.
                Assert.All(scanned.IOList, x => Assert.True(x.IsCompatible));
            }
            finally
            {
                await CommManager.This.ReleaseCommPortAsync(commBus);
            }
        }

        [Fact]
        public async Task OnlineComparisonFindsTheDeviceEqualOrDiffering()
        {
            var project = new Project();
            project.NAList.Add(NewLine());
            var shorter = NewAdapter("127.0.0.1", "DI-16", "DO-16");
            var line = NewLine();
            Watchdog(line).ProjectRawValue = (ushort)77;

            // As the comparison dialog does it, for a project and for one adapter.
            CommManager.This.AllocateCommPorts(project.NAList);
            CommManager.This.AllocateCommPorts(new[] { shorter, line });
            try
            {
                var equal = await CommManager.This.OnlineCompareAsync(project, true, ComparisonOptions.Configuration, CancellationToken.None);
                var differing = await CommManager.This.OnlineCompareAsync(shorter, true, ComparisonOptions.All, CancellationToken.None);
                var otherParameter = await CommManager.This.OnlineCompareAsync(line, true, ComparisonOptions.All, CancellationToken.None);

                Assert.Equal((OnlineComparisonCode.Matched, true), (equal.OnlineComparisonCode, equal.OnlineValue));
                Assert.Equal(OnlineComparisonCode.ConfigurationMismatch, differing.OnlineComparisonCode);
                // The third compared module shows the device's TC-4 where the adapter has none.
                Assert.Equal("TC-4", differing.IOItems[2].OnlineValue);
                // When the configuration differs, no parameter items are compared.
                Assert.Empty(differing.ParamItems);
                Assert.Equal(OnlineComparisonCode.ParameterMismatch, otherParameter.OnlineComparisonCode);
                // The mismatch is reported on the same watchdog object that was changed.
                Assert.Equal(ComparisonResult.Mismatch, otherParameter.ParamItems.Single(x => x.Model == Watchdog(line)).ComparisonResult);
            }
            finally
            {
                await CommManager.This.ReleaseCommPorts(project.NAList);
                await CommManager.This.ReleaseCommPorts(new[] { shorter, line });
            }
        }

        [Fact]
        public async Task ParameterDownloadThenUploadGivesBackTheWrittenValues()
        {
            var na = NewLine();
            var output = na.IOExpansionSlot[1];
            // Sets project values on the adapter, on the first module's input filter and on the
            // output module's parameters, and the download with true sends them all.
            Watchdog(na).ProjectRawValue = (ushort)30;
            InputFilter(na).ProjectRawValue = (ushort)7;
            output.Parameters.ProjectRawValue = new byte[] { 1, 0 };

            await CommManager.This.ParameterDownloadAsync(na, true, CancellationToken.None);
            // Going offline and changing the project values make sure what the later asserts see
            // came from the device and not from what was set before.
            na.SetParameterOffline();
            Watchdog(na).ProjectRawValue = (ushort)50;
            output.Parameters.ProjectRawValue = new byte[] { 0, 0 };

            await CommManager.This.ParameterUploadAsync(na, false, CancellationToken.None);
            // 30 is the downloaded value, not the project's 50.
            Assert.Equal((ushort)30, Watchdog(na).OnlineRawValue);
            Assert.Equal(IPAddress.Loopback.ToString(), na.IPAddressCommParam.OnlineValue);
            // Uploading the adapter with false leaves the output module's parameters unread.
            Assert.False(output.Parameters.IsOnline);

            await CommManager.This.ParameterUploadAsync(output, false, CancellationToken.None);
            Assert.Equal(new byte[] { 1, 0 }, output.Parameters.OnlineRawValue);
            // The uploaded bytes show through the output's single child parameter as Hold.
            Assert.Equal("Hold", ((ICommParam)output.Parameters.Children.Single()).OnlineEnumValue);

            // Copying with true moves online values into project values for the adapter and its
            // modules, so the output goes back from 0, 0 to the uploaded 1, 0.
            await CommManager.This.ParameterCopyOnlineValueAsync(na, true, CancellationToken.None);
            Assert.Equal((ushort)30, Watchdog(na).ProjectRawValue);
            // The ushort 7 set on the input filter sits in the module's parameter bytes low byte
            // first, 7 then 0.
            Assert.Equal(new byte[] { 7, 0 }, na.IOExpansionSlot[0].Parameters.ProjectRawValue);
            Assert.Equal(new byte[] { 1, 0 }, output.Parameters.ProjectRawValue);
        }

        [Fact]
        public async Task ProcessImageWriteThenReadGivesTheOutputsAndInputs()
        {
            var na = NewLine();
            var output = na.IOExpansionSlot[1].Output;
            output.ProjectRawValue = new byte[] { 0x11, 0x22 };

            await CommManager.This.ProcessImageDownloadAsync(na, CancellationToken.None);
            // Clearing the project value means the online value asserted below can only come from
            // the upload.
            output.ProjectRawValue = new byte[] { 0, 0 };
            await CommManager.This.ProcessImageUploadAsync(na, CancellationToken.None);

            Assert.Equal(new byte[] { 0x11, 0x22 }, output.OnlineRawValue);
            Assert.Equal(new byte[] { 0xFA, 0, 0xFA, 0, 0xFA, 0, 0xFA, 0 }, na.IOExpansionSlot[2].Input.OnlineRawValue);

            await CommManager.This.ProcessImageCopyOnlineValueAsync(na, CancellationToken.None);
            // The copy brings the online 11 22 back into the project value that was cleared above.
            Assert.Equal(new byte[] { 0x11, 0x22 }, output.ProjectRawValue);
        }

        [Fact]
        public async Task IPAddressChangeWritesTheAddressAndRestartsTheAdapter()
        {
            var device = StartDevice("127.0.0.3", "DI");
            var na = NewAdapter("127.0.0.3", "DI-16");
            IPAddress currentIP = null;
            try
            {
                // As the change-IP splash does it, the new address being what the dialog returns.
                await CommManager.This.RunAsyncWithCheckConfiguration(na, false, CancellationToken.None, async () =>
                {
                    await na.IPAddressCommParam.ReadAsync(CancellationToken.None);
                    // The raw value is the four address bytes, which IPAddress turns back into
                    // 127.0.0.3.
                    currentIP = new IPAddress(na.IPAddressCommParam.OnlineRawValue);
                    await CommManager.This.ChangeIPAddressAsync(na, IPAddress.Parse("127.0.0.4"), CancellationToken.None);
                    await Task.Delay(500);
                    await CommManager.This.RestartNetworkAdapterAsync(na, CancellationToken.None);
                });

                Assert.Equal(IPAddress.Parse("127.0.0.3"), currentIP);
                Assert.Equal(new byte[] { 127, 0, 0, 4 }, na.IPAddressCommParam.OnlineRawValue);
                // The adapter takes a moment to come back on its new address: scan it until it answers.
                var moved = new TCPCommBus(IPAddress.Parse("127.0.0.4"));
                NAScanItem scanned = null;
                // Each try allocates a port for the new address and releases it afterwards. A scan
                // exception is not caught here, so only a null result leads to another try, 100 ms
                // later, until 5 seconds have passed.
                for (var watch = Stopwatch.StartNew(); scanned == null && watch.ElapsedMilliseconds < 5000; await Task.Delay(100))
                {
                    try
                    {
                        scanned = await CommManager.This.ScanAsync(CommManager.This.AllocateCommPort(moved), moved, CancellationToken.None);
                    }
                    finally
                    {
                        await CommManager.This.ReleaseCommPortAsync(moved);
                    }
                }
                // ?. makes the assert fail on null, instead of throwing, when no scan answered in
                // time.
                Assert.Equal("NA-MT01", scanned?.Name);
            }
            finally
            {
                device.Stop();
            }
        }

        [Fact]
        public async Task DeviceExceptionReplyEndsTheFlowWithItsCode()
        {
            var na = NewLine();
            // A parameter of a newer catalog than the device knows.
            na.Parameters.Add(new UShortCommParam("Reserved", 0) { CommInfo = new ModbusCommInfo(0x1300, 2) });
            var watch = Stopwatch.StartNew();

            // ThrowsAnyAsync accepts any exception type, because the ModbusException can arrive
            // wrapped in another exception.
            var exception = await Assert.ThrowsAnyAsync<Exception>(() => CommManager.This.ParameterUploadAsync(na, false, CancellationToken.None));

            // FindInnerException searches the wrapped exceptions for the device's ModbusException
            // and its code.
            Assert.Equal(ModbusExceptionCode.IllegalDataAddress, exception.FindInnerException<ModbusException>().ExceptionCode);
            // Staying under 1.5 seconds shows that the exception reply ended the upload at once,
            // with no retries or timeout waits.
            Assert.True(watch.ElapsedMilliseconds < 1500);
            // Only the last entry with a CommManagerCode is checked, because other entries can
            // follow it in the shared log.
            Assert.Equal(CommManagerCode.ParameterUploadFailed, LogService.This.Logs.Last(x => x.MessageCode is CommManagerCode).MessageCode);
        }

        [Fact]
        public async Task MonitoringReadsTheInputImageOnItsIntervalAndSynchronizationWritesTheProject()
        {
            var project = new Project { MonitoringInterval = 100 };
            var na = NewLine();
            project.NAList.Add(na);
            var input = na.IOExpansionSlot[2].Input;
            var reads = new System.Collections.Concurrent.ConcurrentQueue<long>();
            var watch = Stopwatch.StartNew();
            // Each time the TC-4 input's online value changes, the elapsed milliseconds are
            // queued; the queue is concurrent because the handler is not tied to the test thread.
            input.OnlineValueChanged += (sender, args) => reads.Enqueue(watch.ElapsedMilliseconds);
            Watchdog(na).ProjectRawValue = (ushort)25;

            // As CommManager.StartMonitoringAsync and StartSynchronizeAsync do once the configuration compares equal.
            CommManager.This.AllocateCommPorts(project.NAList);
            // Monitoring and synchronizing both need the ports allocated first.
            project.StartMonitoring(LogService.This, CommManager.This);
            project.StartSynchronize(LogService.This, CommManager.This);
            // 1.5 seconds at a 100 ms interval leaves room for many more than the 4 reads the
            // asserts require.
            await Task.Delay(1500);

            Assert.True(na.IsConnected);
            Assert.Equal(new byte[] { 0xFA, 0, 0xFA, 0, 0xFA, 0, 0xFA, 0 }, input.OnlineRawValue);
            Assert.True(reads.Count >= 4, $"{reads.Count} reads");
            // Averages the gap between the first and last reads: five reads at 0, 100, 200, 300
            // and 400 ms give 400 / 4 = 100, which passes the 80 ms floor.
            Assert.True((reads.Last() - reads.First()) / (reads.Count - 1) >= 80);
            // Synchronization wrote the project's 25 to the device.
            Assert.Equal((ushort)25, Watchdog(na).OnlineRawValue);
            // A module's firmware version is not changed while its adapter communicates.
            Assert.Null(SolutionManager.This.IOUpdateVersion(na.IOExpansionSlot[0], new Revision(1, 0)));
            Assert.Equal(3, na.IOExpansionSlot.Count);

            Watchdog(na).ProjectRawValue = (ushort)40;
            // 25 is passed as the previous value, and the new project value 40 then reaches the
            // device.
            await CommManager.This.ParameterSynchronizeAsync(Watchdog(na), (ushort)25, CancellationToken.None);
            Assert.Equal((ushort)40, Watchdog(na).OnlineRawValue);
            await CommManager.This.ParameterSynchronizeResetAsync(na, CancellationToken.None);
            // Resetting synchronization leaves both the project and the online watchdog at 10.
            Assert.Equal(((ushort)10, (ushort)10), ((ushort)Watchdog(na).ProjectRawValue, (ushort)Watchdog(na).OnlineRawValue));

            await project.StopMonitoringAsync(LogService.This);
            await project.StopSynchronizeAsync(LogService.This);
            // The count is taken after both stops, and the next 300 ms, three intervals, must add
            // no reads.
            var count = reads.Count;
            await Task.Delay(300);

            // Stopping releases the comm port and marks the input offline.
            Assert.Equal((false, null), (project.IsCommunicating, na.CommPort));
            Assert.False(input.IsOnline);
            Assert.Equal(count, reads.Count);
        }

        [Fact]
        public async Task TemperatureControllerComponentRunsItsCommands()
        {
            var na = NewLine();
            // The temperature controller is the third component of the third module, the TC-4.
            var component = (TempControllerComponent)na.IOExpansionSlot[2].Components[2];
            var outOfRange = Record.Exception(() => component.SetValueParam.ProjectValue = "2600.0");
            // 2600.0 is refused, and the log collection turns the exception into its user-facing
            // message.
            Assert.Equal("Invalid value (Set Value (SV)).", SolmetorLogCollection.GetExceptionMessage(outOfRange));
            component.SetValueParam.ProjectRawValue = (short)300;
            // unreachable wraps no port, so every read on it fails before reaching a device;
            // refused wraps the real port once that port exists inside the job.
            CountingPort refused = null, unreachable = new CountingPort(null);

            // As the component splash and window do it, channel 3 being the module's third. Reading and writing all
            // parameters goes through their command providers, whose busy notices need a WPF dispatcher.
            await CommManager.This.RunAsyncWithCheckConfiguration(na, false, CancellationToken.None, async () =>
            {
                // Activation works out which channel of the module the component drives, and that
                // channel is checked as 3 below.
                await component.ActivateChannel(CancellationToken.None);
                await TempControllerComponent.WriteParameterAsync(component.SetValueParam, CancellationToken.None);
                await component.SetLockAsync(true, CancellationToken.None);
                await component.SetPIDRunStateAsync(true, CancellationToken.None);
                await TempControllerComponent.ReadParameterAsync(component.PIDControlParam, CancellationToken.None);
                await TempControllerComponent.WriteParameterAsync(component.TuningControlParam, TempControllerComponent.AutoTuningRun, CancellationToken.None);
                await TempControllerComponent.ReadParameterAsync(component.StatusParam, CancellationToken.None);
                // A device's exception reply is final; a failure to reach it is tried again, three times in all.
                refused = new CountingPort(na.CommPort);
                await Assert.ThrowsAnyAsync<Exception>(() => TempControllerComponent.ReadParameterAsync(refused, new ModbusCommInfo(0x1300, 2), CancellationToken.None));
                await Assert.ThrowsAnyAsync<Exception>(() => TempControllerComponent.ReadParameterAsync(unreachable, new ModbusCommInfo(0x1300, 2), CancellationToken.None));
            });

            Assert.Equal(3, component.CalculatedTempControllerChannel);
            // The written set value appears in the status parameter's online value, and lock, PID
            // run and auto-tuning each read back as 1.
            Assert.Equal((short)300, component.SetValueStatusParam.OnlineRawValue);
            Assert.Equal((ushort)1, component.ParameterLockParam.OnlineRawValue);
            Assert.Equal((byte)1, component.PIDStatusParam.OnlineRawValue);
            Assert.Equal((byte)1, component.AutoTuningStatusParam.OnlineRawValue);
            // One read for the exception reply and three for the port that cannot be reached.
            Assert.Equal((1, 3), (refused.Reads, unreachable.Reads));
        }

        /// <summary>
        /// Wraps another port and counts its reads; the count goes up before delegating, so a read
        /// that throws still counts, while writes pass through uncounted.
        /// </summary>
        private sealed class CountingPort(ICommPort port) : ICommPort
        {
            public int Reads;

            public IClient Client => port.Client;

            public Task<byte[]> ReadAsync(ICommInfo info, CancellationToken cancellationToken)
            {
                Reads++;
                return port.ReadAsync(info, cancellationToken);
            }

            public Task<byte[]> WriteAsync(ICommInfo info, object value, CancellationToken cancellationToken) => port.WriteAsync(info, value, cancellationToken);
        }
    }
}
