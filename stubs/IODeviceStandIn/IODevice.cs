/*
 * I/O device stand-in, not the vendor's device: plays one network adapter (NA) with I/O modules as a Modbus TCP
 * slave (unit 1) that holds its registers and coils in memory, laid out as IOGuide2 reads them, and answers the UDP
 * discovery request of IOGuide2's NetworkScanner. Product codes and register layout: README, "stubs/".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace IODeviceStandIn
{
    public class IODevice
    {
        public const byte UnitId = 1;
        public const ushort NAProductCode = 0x0A01;
        public const ushort NARevision = 0x0102;
        public const ushort IORevision = 0x0100;
        public const ushort VendorId = 0x0001;
        public const ushort NAParameters = 0x1200;
        public const ushort OutputImage = 0x0800;
        public const ushort TCArea = 0x4000;
        public const ushort TCActiveChannel = 0x400F;
        public const ushort TCBank = 0x4010;
        public const short TCPresentValue = 250;
        public const int AutoTuningTime = 3000;

        /// <summary>Product code, input bits, output bits and temperature channels of each module the NA can carry.</summary>
        public static readonly Dictionary<string, (ushort Code, int InputBits, int OutputBits, int Channels)> Modules = new()
        {
            ["DI"] = (0x1001, 16, 0, 0),
            ["DO"] = (0x2002, 0, 16, 0),
            ["TC"] = (0x5001, 64, 0, 4),
        };

        private const byte Read = 1, ReadWrite = 2;
        private readonly ushort[] _registers = new ushort[0x10000];
        private readonly byte[] _access = new byte[0x10000];
        private readonly ushort[,] _tcBanks;
        private readonly DateTime[] _tuningEnds;
        private readonly int _inputBits, _outputBits;
        private IPAddress _address;
        private readonly List<TcpClient> _clients = new();
        private TcpListener _listener;
        private UdpClient _udp;
        private int _port, _discoveryPort;

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;
        public int DiscoveryPort => ((IPEndPoint)_udp.Client.LocalEndPoint).Port;

        public IODevice(IPAddress address, int port = 502, int discoveryPort = 8000, string modules = "DI,DO,TC")
        {
            _address = address;
            _port = port;
            _discoveryPort = discoveryPort;
            var slots = modules.Split(',').Select(x => Modules[x.Trim().ToUpperInvariant()]).ToArray();
            _inputBits = slots.Sum(x => x.InputBits);
            _outputBits = slots.Sum(x => x.OutputBits);
            int channels = slots.Sum(x => x.Channels);
            _tcBanks = new ushort[channels, 0x200 - (TCBank - TCArea)];
            _tuningEnds = new DateTime[channels];

            Hold(0x0000, (_inputBits + 15) / 16, Read);
            Hold(OutputImage, (_outputBits + 15) / 16, ReadWrite);
            Hold(0x1000, 0x114 + slots.Length, Read);
            _registers[0x1002] = NAProductCode;
            _registers[0x1003] = NARevision;
            _registers[0x1108] = (ushort)_inputBits;
            _registers[0x1109] = (ushort)_outputBits;
            _registers[0x1110] = (ushort)slots.Length;
            _registers[0x1113] = NAProductCode;

            // NA parameters: IP address, subnet mask, gateway (4 bytes each), output hold, watchdog time (x100 ms).
            Hold(NAParameters, 8, ReadWrite);
            SetBytes(NAParameters, 0, address.GetAddressBytes());
            SetBytes(NAParameters, 4, new byte[] { 255, 255, 255, 0 });
            _registers[NAParameters + 7] = 10;

            int inputByte = 0;
            for (int i = 0; i < slots.Length; i++)
            {
                int block = 0x2000 + 32 * i;
                Hold(block, 32, Read);
                Hold(block + 0x11, 6, ReadWrite);
                _registers[0x1114 + i] = _registers[block] = slots[i].Code;
                _registers[block + 0x08] = (ushort)slots[i].InputBits;
                _registers[block + 0x09] = (ushort)slots[i].OutputBits;
                _registers[block + 0x17] = IORevision & 0xFF;
                _registers[block + 0x18] = IORevision >> 8;
                for (int c = 0; c < slots[i].Channels; c++)
                {
                    SetBytes(0x0000, inputByte + 2 * c, BitConverter.GetBytes(TCPresentValue));
                }
                inputByte += slots[i].InputBits / 8;
            }

            if (channels > 0)
            {
                Hold(TCArea, 0x200, ReadWrite);
                Hold(0x4071, 4, Read);
                _registers[TCActiveChannel] = 1;
            }
        }

        public void Start()
        {
            Listen();
            _udp = new UdpClient(new IPEndPoint(IPAddress.Any, _discoveryPort));
            _discoveryPort = DiscoveryPort;
            new Thread(Discover) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            StopListening();
            _udp.Close();
        }

        private void Listen()
        {
            _listener = new TcpListener(_address, _port);
            _listener.Start();
            _port = Port;
            new Thread(Accept) { IsBackground = true }.Start();
        }

        private void StopListening()
        {
            _listener.Stop();
            lock (_clients)
            {
                _clients.ForEach(x => x.Close());
                _clients.Clear();
            }
        }

        /// <summary>Restarting communications drops the connections and listens again on the IP address parameter.</summary>
        private void Restart()
        {
            lock (_registers)
            {
                _address = new IPAddress(new[] { 0, 1 }.SelectMany(i => BitConverter.GetBytes(_registers[NAParameters + i])).ToArray());
            }
            StopListening();
            Listen();
        }

        private void Hold(int start, int count, byte access)
        {
            for (int i = start; i < start + count; i++) _access[i] = access;
        }

        /// <summary>The programs' byte arrays are little-endian per register: byte k is in register start + k/2, even k low.</summary>
        private void SetBytes(int start, int offset, byte[] bytes)
        {
            for (int k = 0; k < bytes.Length; k++)
            {
                int reg = start + (offset + k) / 2, shift = (offset + k) % 2 * 8;
                _registers[reg] = (ushort)(_registers[reg] & ~(0xFF << shift) | bytes[k] << shift);
            }
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    var client = _listener.AcceptTcpClient();
                    lock (_clients) _clients.Add(client);
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception e) when (e is SocketException or ObjectDisposedException or InvalidOperationException) { }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                using (client)
                {
                    var stream = client.GetStream();
                    var header = new byte[7];
                    while (ReadExactly(stream, header))
                    {
                        int length = header[4] << 8 | header[5];
                        if (length < 2 || length > 254) break;
                        var pdu = new byte[length - 1];
                        if (!ReadExactly(stream, pdu)) break;
                        var reply = header[6] == UnitId ? Handle(pdu) : new byte[] { (byte)(pdu[0] | 0x80), 11 };
                        var frame = new byte[7 + reply.Length];
                        // The transaction and protocol identifiers (bytes 0 to 3) are copied back
                        // without a check, so a frame whose protocol identifier is not the 0 that
                        // Modbus TCP requires is still answered.
                        Array.Copy(header, frame, 4);
                        frame[4] = (byte)((reply.Length + 1) >> 8);
                        frame[5] = (byte)(reply.Length + 1);
                        frame[6] = header[6];
                        reply.CopyTo(frame, 7);
                        stream.Write(frame, 0, frame.Length);
                        if (header[6] == UnitId && pdu.Length > 2 && pdu[0] == 8 && (pdu[1] << 8 | pdu[2]) == 1) Restart();
                    }
                }
            }
            catch (Exception e) when (e is IOException or ObjectDisposedException or SocketException) { }
            finally
            {
                lock (_clients) _clients.Remove(client);
            }
        }

        private static bool ReadExactly(Stream stream, byte[] buffer)
        {
            for (int read = 0, n; read < buffer.Length; read += n)
            {
                if ((n = stream.Read(buffer, read, buffer.Length - read)) == 0) return false;
            }
            return true;
        }

        private class DeviceException(byte code) : Exception
        {
            public byte Code { get; } = code;
        }

        /// <summary>Answers one request PDU with its reply PDU, or with an exception reply (function | 0x80, code).</summary>
        public byte[] Handle(byte[] pdu)
        {
            byte fc = pdu[0];
            try
            {
                if (pdu.Length < 5 && fc is >= 1 and <= 6 or 15 or 16) throw new DeviceException(3);
                int address = pdu.Length > 2 ? pdu[1] << 8 | pdu[2] : 0;
                int quantity = pdu.Length > 4 ? pdu[3] << 8 | pdu[4] : 0;
                lock (_registers)
                {
                    switch (fc)
                    {
                        case 1:
                        case 2:
                            {
                                Check(quantity, 2000, address + quantity <= (fc == 1 ? _outputBits : _inputBits));
                                var bits = new byte[(quantity + 7) / 8];
                                int start = fc == 1 ? OutputImage : 0;
                                for (int i = 0; i < quantity; i++)
                                {
                                    int bit = address + i;
                                    if ((_registers[start + bit / 16] >> bit % 16 & 1) != 0) bits[i / 8] |= (byte)(1 << i % 8);
                                }
                                return new[] { fc, (byte)bits.Length }.Concat(bits).ToArray();
                            }
                        case 3:
                        case 4:
                            {
                                Check(quantity, 125, fc == 3 || address + quantity <= (_inputBits + 15) / 16);
                                var reply = new List<byte> { fc, (byte)(quantity * 2) };
                                for (int i = 0; i < quantity; i++)
                                {
                                    ushort value = Get(address + i);
                                    reply.Add((byte)(value >> 8));
                                    reply.Add((byte)value);
                                }
                                return reply.ToArray();
                            }
                        case 5:
                            if (quantity != 0xFF00 && quantity != 0) throw new DeviceException(3);
                            if (address >= _outputBits) throw new DeviceException(2);
                            SetCoil(address, quantity != 0);
                            return pdu;
                        case 6:
                            Set(new[] { (ushort)quantity }, address);
                            return pdu;
                        case 15:
                            Check(quantity, 1968, address + quantity <= _outputBits);
                            if (pdu.Length < 6 || pdu[5] != (quantity + 7) / 8 || pdu.Length != 6 + pdu[5]) throw new DeviceException(3);
                            for (int i = 0; i < quantity; i++) SetCoil(address + i, (pdu[6 + i / 8] >> i % 8 & 1) != 0);
                            return pdu.Take(5).ToArray();
                        case 16:
                            Check(quantity, 123, true);
                            if (pdu.Length < 6 || pdu[5] != quantity * 2 || pdu.Length != 6 + pdu[5]) throw new DeviceException(3);
                            Set(Enumerable.Range(0, quantity).Select(i => (ushort)(pdu[6 + 2 * i] << 8 | pdu[7 + 2 * i])).ToArray(), address);
                            return pdu.Take(5).ToArray();
                        // Of the diagnostic sub-functions that Modbus defines, only 0 and 1 are
                        // answered and any other gets exception 1; for sub-function 1, Serve
                        // restarts the TCP listener only after the echo has been written.
                        case 8:
                            // Sub-function 0 echoes its data; 1 (restart communications) is acknowledged.
                            if (pdu.Length < 3 || address > 1) throw new DeviceException(1);
                            return pdu;
                        // Only functions 1 to 6, 8, 15 and 16 of the Modbus standard are served;
                        // any other function code gets exception 1, illegal function.
                        default:
                            throw new DeviceException(1);
                    }
                }
            }
            catch (DeviceException e)
            {
                return new[] { (byte)(fc | 0x80), e.Code };
            }
        }

        private static void Check(int quantity, int max, bool held)
        {
            if (quantity < 1 || quantity > max) throw new DeviceException(3);
            if (!held) throw new DeviceException(2);
        }

        private void SetCoil(int bit, bool on)
        {
            int reg = OutputImage + bit / 16;
            _registers[reg] = (ushort)(on ? _registers[reg] | 1 << bit % 16 : _registers[reg] & ~(1 << bit % 16));
        }

        private ushort Get(int address)
        {
            if (address > 0xFFFF || _access[address] == 0) throw new DeviceException(2);
            if (address < TCBank || address >= TCArea + 0x200) return _registers[address];
            int channel = _registers[TCActiveChannel] - 1, reg = address - TCBank;
            if (DateTime.Now >= _tuningEnds[channel]) _tcBanks[channel, 0x4080 - TCBank] = 0;
            bool tuning = _tcBanks[channel, 0x4080 - TCBank] == 1;
            switch (address)
            {
                case 0x4071: return _tcBanks[channel, 0x4041 - TCBank];
                case 0x4072: return (ushort)TCPresentValue;
                case 0x4073: return 0;
                case 0x4074: return (ushort)(tuning ? 0x11 : 0x01);
                default: return _tcBanks[channel, reg];
            }
        }

        /// <summary>Writes all registers or none; temperature-controller registers from 0x4010 belong to the active channel.</summary>
        private void Set(ushort[] values, int address)
        {
            for (int i = 0; i < values.Length; i++)
            {
                if (address + i > 0xFFFF || _access[address + i] != ReadWrite) throw new DeviceException(2);
                if (address + i == TCActiveChannel && (values[i] < 1 || values[i] > _tuningEnds.Length)) throw new DeviceException(3);
            }

            for (int i = 0; i < values.Length; i++)
            {
                int reg = address + i;
                ushort value = values[i];
                if (reg < TCBank || reg >= TCArea + 0x200)
                {
                    _registers[reg] = value;
                    continue;
                }

                int channel = _registers[TCActiveChannel] - 1;
                ref ushort pid = ref _tcBanks[channel, 0x4180 - TCBank];
                switch (reg)
                {
                    // PID control: {1, run} sets the running state (low byte), {1, run} in the next register saves it (high byte).
                    case 0x4180:
                        if ((value & 0xFF) == 1) pid = (ushort)(pid & 0xFF00 | value >> 8);
                        break;
                    case 0x4181:
                        if ((value & 0xFF) == 1) pid = (ushort)(pid & 0x00FF | value & 0xFF00);
                        break;
                    default:
                        if (reg == 0x4080) _tuningEnds[channel] = value == 1 ? DateTime.Now.AddMilliseconds(AutoTuningTime) : DateTime.MinValue;
                        _tcBanks[channel, reg - TCBank] = value;
                        break;
                }
            }
        }

        private void Discover()
        {
            while (true)
            {
                var address = _address.GetAddressBytes();
                var remote = new IPEndPoint(IPAddress.Any, 0);
                byte[] request;
                try
                {
                    request = _udp.Receive(ref remote);
                }
                catch (Exception e) when (e is SocketException or ObjectDisposedException)
                {
                    return;
                }

                // A get request (FF FF EE EE, service 0x000E) from this device's own /24 network gets the device data.
                if (request.Length < 12 || !request.Take(6).SequenceEqual(new byte[] { 0xFF, 0xFF, 0xEE, 0xEE, 0x0E, 0x00 })
                    || !remote.Address.GetAddressBytes().Take(3).SequenceEqual(address.Take(3)))
                {
                    continue;
                }

                var data = new List<byte>(address);
                data.AddRange(new byte[] { 255, 255, 255, 0, 0, 0, 0, 0 });
                data.AddRange(new byte[] { 0x00, 0x14, 0xF7, 0x00, 0x00, 0x01 });
                foreach (ushort value in new[] { VendorId, BitConverter.ToUInt16(request, 10), NAProductCode, NARevision, (ushort)1 })
                {
                    data.AddRange(BitConverter.GetBytes(value));
                }

                var reply = new List<byte> { 0xEE, 0xEE, 0xFF, 0xFF, 0x0E, 0x80, (byte)data.Count, 0 };
                reply.AddRange(data);
                reply.AddRange(new byte[] { 0xEE, 0xEE });
                _udp.Send(reply.ToArray(), reply.Count, remote);
            }
        }
    }
}
