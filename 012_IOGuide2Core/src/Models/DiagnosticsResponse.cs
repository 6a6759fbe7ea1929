/*
 * Parses a diagnostics reply frame. Bytes 2–3 give the sub-function code, and every byte from
 * offset 4 on becomes a network-order register word. The reply can be read but not serialized.
 */
using System;
using System.Linq;
using System.Net;

namespace IOGuide2.Core.Models
{
    public class DiagnosticsResponse : ModbusMessage, IModbusMessageWithData
    {
        public override int PacketLength => 4 + Data.ByteCount;
        public override byte FunctionCode => (byte)ModbusFunctionCode.Diagnostics;
        public ushort SubFunctionCode { get; set; }
        public override int MinimumFrameSize => 6;
        public RegisterCollection Data { get; private set; }

        public DiagnosticsResponse() : base(0) { }

        protected override bool Initialize(byte[] frame)
        {
            // Bytes 2–3 are in network (big-endian) order, so 0x00 0x0A gives 10. The ushort cast
            // keeps the full 0–65535 range after the signed conversion.
            SubFunctionCode = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(frame, 2));
            // All bytes after offset 4 are taken, so whatever the frame still holds at its end
            // becomes data words.
            Data = RegisterCollection.FromNetworkBytes(frame.Skip(4).ToArray());

            return true;
        }
        public override byte[] ToArray()
        {
            throw new NotSupportedException();
        }
    }
}
