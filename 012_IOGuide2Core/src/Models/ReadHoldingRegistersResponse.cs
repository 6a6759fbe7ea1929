/*
 * Parses a holding register read reply. Byte 2 gives the byte count, and that many of the
 * following bytes become network-order register words. The type is read-only and serializing
 * throws.
 */
using System;
using System.Linq;

namespace IOGuide2.Core.Models
{
    public class ReadHoldingRegistersResponse : ModbusMessage, IModbusMessageWithData
    {
        public override int PacketLength => 3 + ByteCount;
        public override byte FunctionCode => (byte)ModbusFunctionCode.ReadHoldingRegisters;
        public override int MinimumFrameSize => 3;
        public byte ByteCount { get; set; }
        public RegisterCollection Data { get; private set; }

        public ReadHoldingRegistersResponse() : base(0) { }

        protected override bool Initialize(byte[] frame)
        {
            // The frame must hold the three leading bytes plus the announced count, so a count of
            // 4 needs 7 bytes. Otherwise nothing is set and false is returned.
            if (frame.Length >= MinimumFrameSize + frame[2])
            {
                ByteCount = frame[2];
                // Take(ByteCount) ignores any bytes beyond the announced count.
                Data = RegisterCollection.FromNetworkBytes(frame.Skip(3).Take(ByteCount).ToArray());
                return true;
            }
            else
            {
                return false;
            }
        }
        public override byte[] ToArray()
        {
            throw new NotSupportedException();
        }
    }
}
