/*
 * Stand-in for the NModbus library, which is not served: a Modbus master over a TCP or an RTU transport. A reply with
 * the function code | 0x80 throws SlaveException; an I/O, timeout or format error sends the request again, Retries times.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using NModbus.Message;

namespace NModbus
{
    /// <summary>
    /// Builds the standard Modbus requests, sends them through the transport, and checks the reply
    /// frame's slave, function and byte count before reading values out of it.
    /// </summary>
    internal class ModbusMaster : IModbusMaster
    {
        private readonly ModbusTransport _transport;

        public IModbusTransport Transport => _transport;

        public ModbusMaster(ModbusTransport transport)
        {
            _transport = transport;
        }

        /// <summary>
        /// Counts are not checked here, while NModbus throws ArgumentException for zero points or
        /// for too many.
        /// </summary>
        public bool[] ReadCoils(byte slaveAddress, ushort startAddress, ushort numberOfPoints) => ReadBits(slaveAddress, 1, startAddress, numberOfPoints);

        public bool[] ReadInputs(byte slaveAddress, ushort startAddress, ushort numberOfPoints) => ReadBits(slaveAddress, 2, startAddress, numberOfPoints);

        public ushort[] ReadHoldingRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints) => ReadRegisters(slaveAddress, 3, startAddress, numberOfPoints);

        public ushort[] ReadInputRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints) => ReadRegisters(slaveAddress, 4, startAddress, numberOfPoints);

        public void WriteSingleCoil(byte slaveAddress, ushort coilAddress, bool value) =>
            Execute(new Request(slaveAddress, 5, [coilAddress, value ? (ushort)0xFF00 : (ushort)0]));

        public void WriteSingleRegister(byte slaveAddress, ushort registerAddress, ushort value) =>
            Execute(new Request(slaveAddress, 6, [registerAddress, value]));

        public void WriteMultipleRegisters(byte slaveAddress, ushort startAddress, ushort[] data) =>
            Execute(new Request(slaveAddress, 16, [startAddress, (ushort)data.Length], new[] { (byte)(data.Length * 2) }.Concat(new Data.RegisterCollection(data).NetworkBytes).ToArray()));

        public TResponse ExecuteCustomMessage<TResponse>(IModbusMessage request) where TResponse : IModbusMessage, new()
        {
            var response = new TResponse();
            response.Initialize(Execute(request));
            return response;
        }

        private bool[] ReadBits(byte slaveAddress, byte functionCode, ushort startAddress, ushort numberOfPoints)
        {
            var frame = Execute(new Request(slaveAddress, functionCode, [startAddress, numberOfPoints]), (numberOfPoints + 7) / 8);
            return new BitArray(frame.Skip(3).Take(frame[2]).ToArray()).Cast<bool>().Take(numberOfPoints).ToArray();
        }

        private ushort[] ReadRegisters(byte slaveAddress, byte functionCode, ushort startAddress, ushort numberOfPoints)
        {
            var frame = Execute(new Request(slaveAddress, functionCode, [startAddress, numberOfPoints]), numberOfPoints * 2);
            return new Data.RegisterCollection(frame.Skip(3).Take(frame[2]).ToArray()).ToArray();
        }

        /// <summary>Returns the reply frame; a read reply must carry byteCount data bytes.</summary>
        private byte[] Execute(IModbusMessage request, int byteCount = -1)
        {
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    var frame = _transport.Exchange(request);
                    // A busy-device reply throws at once here, where NModbus waits and sends the
                    // request again.
                    if (frame[1] == (request.FunctionCode | 0x80))
                    {
                        throw new SlaveException(request.FunctionCode, frame[2]);
                    }

                    if (frame[0] != request.SlaveAddress || frame[1] != request.FunctionCode)
                    {
                        throw new IOException($"Received reply from slave {frame[0]}, function {frame[1]}; expected slave {request.SlaveAddress}, function {request.FunctionCode}.");
                    }

                    if (byteCount >= 0 && frame[2] != byteCount)
                    {
                        throw new FormatException($"Reply carries {frame[2]} data bytes; expected {byteCount}.");
                    }

                    return frame;
                }
                catch (Exception e) when (e is IOException or TimeoutException or FormatException && attempt < _transport.Retries)
                {
                }
            }
        }

        public void Dispose() => _transport.Dispose();
    }
}
