/*
 * Builds the outgoing Modbus diagnostics request. The frame is the slave address, the function
 * code, a two-byte sub-function code and then the data words. ValidateResponse accepts a parsed
 * reply only when it carries the same sub-function code. The type is only serialized: Initialize
 * throws, so it cannot be filled from received bytes.
 */
using System;
using System.Linq;

namespace IOGuide2.Core.Models
{
    public class DiagnosticsRequest : ModbusMessage, IModbusMessageWithData, IModbusRequest
    {
        /// <summary>
        /// Slave address, function code and the two-byte sub-function code make the 4 fixed bytes,
        /// so two data words give 4 + 4 = 8.
        /// </summary>
        public override int PacketLength => 4 + Data.ByteCount;
        public override int MinimumFrameSize => 6;
        public override byte FunctionCode => (byte)ModbusFunctionCode.Diagnostics;
        public ushort SubFunctionCode { get; set; }
        public RegisterCollection Data { get; private set; }

        public DiagnosticsRequest(byte slaveAddress, ushort subFunctionCode, byte[] data) : base(slaveAddress)
        {
            SubFunctionCode = subFunctionCode;
            // The caller's raw bytes become register words through RegisterCollection.FromBytes,
            // and ToArray writes them back out through NetworkBytes.
            Data = RegisterCollection.FromBytes(data);
        }

        protected override bool Initialize(byte[] data)
        {
            throw new NotSupportedException();
        }

        public override byte[] ToArray()
        {
            var stream = new MemoryStreamWriter(PacketLength);

            stream.WriteByte(SlaveAddress);
            stream.WriteByte(FunctionCode);

            stream.WriteUInt16(SubFunctionCode, false);
            stream.WriteBytes(Data.NetworkBytes);

            return stream.ToArray();
        }

        public bool ValidateResponse(IModbusMessage response)
        {
            // Only the sub-function code is compared. The data returned in the reply is not
            // checked.
            if (response is DiagnosticsResponse diagnostics)
            {
                if (SubFunctionCode == diagnostics.SubFunctionCode)
                    return true;
            }
            return false;
        }
    }
}
