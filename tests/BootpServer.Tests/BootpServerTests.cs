/*
 * The BOOTP server on loopback: an interface on 127.0.0.1:67 (root may bind it here) and a client on
 * an ephemeral loopback port that sends requests and reads the replies. Nothing leaves the machine.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using BootpServer.Managers;
using BootpServer.Models;
using BootpServer.ViewModels;
using Xunit;

namespace BootpServer.Tests
{
    public class BootpServerTests : IDisposable
    {
        /// <summary>
        /// Takes the first loopback adapter; First throws if the host has none.
        /// </summary>
        private static readonly NetworkInterface Loopback = NetworkInterface.GetAllNetworkInterfaces().First(n => n.NetworkInterfaceType == NetworkInterfaceType.Loopback);
        private static readonly IPAddress LoopbackMask = IPAddress.Parse("255.0.0.0");
        /// <summary>
        /// Server is null when the port can't be bound, hence the null-conditional dispose.
        /// </summary>
        private readonly BootpInterface _interface = new BootpInterface(Loopback, IPAddress.Loopback, LoopbackMask, null);
        private readonly UdpClient _client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));

        public BootpServerTests()
        {
            // A five-second timeout makes Receive throw when no reply comes, instead of waiting
            // forever.
            _client.Client.ReceiveTimeout = 5000;
        }

        public void Dispose()
        {
            _interface.Server?.Dispose();
            _client.Close();
        }

        /// <summary>
        /// Builds a 300-byte BOOTP request: op 1, hardware type 1, address length 6. The
        /// transaction id goes at offset 4 and the hardware address at 28. The magic cookie sits at
        /// 236, followed by option 53 carrying the message type and then end option 255. With
        /// Undefined, byte 240 becomes 255 so the options end at once and the packet is plain
        /// BOOTP. macEnd sets the last address byte so tests can tell devices apart; vendor picks
        /// which address prefix is used.
        /// </summary>
        private static byte[] Request(byte macEnd, uint xid, DhcpMessageType type = DhcpMessageType.Undefined, bool vendor = true)
        {
            var data = new byte[300];
            data[0] = 1;
            data[1] = 1;
            data[2] = 6;
            // Network byte order puts 0x44444444 or 0x11111111 into bytes 4 to 7 high byte first,
            // whatever the host's endianness, as the reply check expects.
            BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)xid)).CopyTo(data, 4);
            (vendor ? new byte[] { 0x00, 0x14, 0xF7, 0, 0, macEnd } : new byte[] { 0x02, 0, 0, 0, 0, macEnd }).CopyTo(data, 28);
            new byte[] { 99, 130, 83, 99, 53, 1, (byte)type, 255 }.CopyTo(data, 236);
            if (type == DhcpMessageType.Undefined)
                data[240] = 255;
            return data;
        }

        /// <summary>
        /// Requests go to the server port on loopback; replies come back to the client's own port.
        /// </summary>
        private void Send(byte[] data) => _client.Send(data, data.Length, new IPEndPoint(IPAddress.Loopback, SolmetorBootpServer.BootpServerPort));

        /// <summary>
        /// Polls every 10 ms and fails the test after five seconds.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            var stopwatch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(stopwatch.ElapsedMilliseconds < 5000, "timed out");
                Thread.Sleep(10);
            }
        }

        [Fact]
        public void RequestsAppearNewestFirstAndRepeatsAreMerged()
        {
            _interface.Run();
            Send(Request(1, 0x11111111));
            WaitFor(() => _interface.Requests.Count == 1);
            var vendorDevice = _interface.Requests[0];
            Assert.Equal(BootpType.BOOTP, vendorDevice.Protocol);
            Assert.Equal(IPAddress.Loopback, vendorDevice.IPAddress);

            // A 100-byte datagram is too short to be a request. Requests.Count reaching only 2
            // after the next valid request shows that it was dropped.
            Send(new byte[100]);
            Send(Request(2, 0x22222222, vendor: false));
            WaitFor(() => _interface.Requests.Count == 2);
            Assert.False(_interface.Requests[0].IsVendorDevice);
            // A device without the vendor prefix isn't flagged as a vendor device, and its address
            // is 0.0.0.0.
            Assert.Equal(IPAddress.Any, _interface.Requests[0].IPAddress);

            // A second request from MAC end 1, now a DHCP Discover, updates the existing entry in
            // place. The entry moves to the front, its count becomes 2, and its protocol and
            // transaction id change. The interface counts three requests though the list holds two
            // entries.
            Send(Request(1, 0x33333333, DhcpMessageType.Discover));
            WaitFor(() => vendorDevice.Count == 2);
            Assert.Same(vendorDevice, _interface.Requests[0]);
            Assert.Equal(BootpType.DHCP, vendorDevice.Protocol);
            Assert.Equal(0x33333333u, vendorDevice.TransActionID);
            Assert.Equal(3, _interface.Count);
        }

        [Fact]
        public void ReplyGivesTheAddressAndResetRefusesBothToTheSender()
        {
            _interface.Run();
            Send(Request(5, 0x44444444, DhcpMessageType.Discover));
            WaitFor(() => _interface.Requests.Count == 1);

            BootpManager.This.Reply(_interface.Requests[0], IPAddress.Parse("127.0.0.2"));
            var remote = new IPEndPoint(IPAddress.Any, 0);
            var reply = _client.Receive(ref remote);
            Assert.Equal(SolmetorBootpServer.BootpServerPort, remote.Port);
            Assert.Equal(2, reply[0]);
            Assert.Equal(new byte[] { 0x44, 0x44, 0x44, 0x44 }, reply.Skip(4).Take(4));
            Assert.Equal(new byte[] { 127, 0, 0, 2 }, reply.Skip(16).Take(4));
            Assert.Equal(new byte[] { 0x00, 0x14, 0xF7, 0, 0, 5 }, reply.Skip(28).Take(6));
            Assert.Equal(DhcpMessageType.Offer, new DhcpPacket(reply, reply.Length).MessageType);

            // Reset answers the same device with a NAK whose offered address is 0.0.0.0.
            BootpManager.This.Reset(_interface.Requests[0]);
            var nak = _client.Receive(ref remote);
            Assert.Equal(DhcpMessageType.Nak, new DhcpPacket(nak, nak.Length).MessageType);
            Assert.Equal(IPAddress.Any, new DhcpPacket(nak, nak.Length).YIAddr);
        }

        [Fact]
        public void ReplyDialogGivesTheFourDecimalNumbersTypedOrAnError()
        {
            // Each part is read as a decimal number, so "010" is 10 and "08" is 8. The indexer
            // gives the validation error for a property, null when the text is valid.
            var setup = new SetupViewModel(IPAddress.Loopback) { IPAddress = "10.0.0.010" };
            Assert.Equal(IPAddress.Parse("10.0.0.10"), setup.Address);
            setup.IPAddress = "10.0.0.08";
            Assert.Equal(IPAddress.Parse("10.0.0.8"), setup.Address);
            Assert.Null(setup[nameof(setup.IPAddress)]);

            // 256 is out of range for a part, so there is no address and the property reports an
            // error.
            setup.IPAddress = "10.0.0.256";
            Assert.Null(setup.Address);
            Assert.NotNull(setup[nameof(setup.IPAddress)]);
        }

        [Fact]
        public void StoppedServerDropsRequestsAndABusyPortLeavesNoServer()
        {
            _interface.Run();
            _interface.Stop();
            Send(Request(1, 1));
            // The request sent while stopped gets half a second to arrive; only MAC end 2, sent
            // after Run, is expected in the list.
            Thread.Sleep(500);
            _interface.Run();
            Send(Request(2, 2));
            WaitFor(() => _interface.Requests.Count > 0);
            Assert.Equal(2, _interface.Requests.Single().MacAddress[5]);

            // While the first interface holds the port, a second one on the same address can't
            // bind and is left without a server.
            Assert.Null(new BootpInterface(Loopback, IPAddress.Loopback, LoopbackMask, null).Server);
        }

        [Fact]
        public void ListKeepsTheNewestHundredAndRemoveAndClearEmptyIt()
        {
            // 101 requests with distinct MAC ends 0 to 100 are added directly. The list keeps the
            // newest 100 with the newest first. The dropped oldest request loses its link to the
            // interface.
            var requests = Enumerable.Range(0, 101).Select(i => new BootpRequest(null, BootpType.BOOTP, new byte[] { 2, 0, 0, 0, 0, (byte)i }, IPAddress.Any, (uint)i)).ToList();
            requests.ForEach(_interface.AddRequest);
            Assert.Equal(100, _interface.Count);
            Assert.Same(requests[100], _interface.Requests[0]);
            Assert.Null(requests[0].BootpInterface);

            _interface.RemoveRequest(requests[100]);
            Assert.Equal(99, _interface.Count);
            _interface.ClearRequests();
            Assert.Equal(0, _interface.Count);
        }

        [Fact]
        public void UpdateListsTheAddressesOfTheAdaptersThatAreUpAndClearFreesTheirPorts()
        {
            BootpManager.This.Update();
            var listed = BootpManager.This.BootpInterfaces.ToList();
            var up = NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses).Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork);
            // Update lists every IPv4 unicast address of the adapters that are up, in the order
            // the system reports them.
            Assert.Equal(up.Select(a => a.Address), listed.Select(i => i.IPAddress));

            BootpManager.This.Clear();
            Assert.Empty(BootpManager.This.BootpInterfaces);
            // Binding a new interface on each address that had a running server succeeds only if
            // Clear freed the port. Otherwise Server is null and Dispose throws.
            foreach (var freed in listed.Where(i => i.Server != null))
                new BootpInterface(freed.NetworkInterface, freed.IPAddress, freed.SubnetMask, null).Server.Dispose();
        }
    }
}
