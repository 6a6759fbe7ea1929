/*
 * Parses the reply to a multiple register write, which echoes the start address and register count
 * after the address and function code. Both fields are high byte first. The reply can be read but
 * not serialized.
 */
using System;
using System.Net;

namespace IOGuide2.Core.Models
{
    public class WriteMultipleRegistersResponse : ModbusMessage
    {
        #region Fields...
        /// <summary>
        /// 프로퍼티의 계산 값을 반환한다.
        /// </summary>
        public override int PacketLength => MinimumFrameSize;
        public override int MinimumFrameSize => 6;
        public override byte FunctionCode => (byte)ModbusFunctionCode.WriteMultipleRegisters;
        public ushort StartingAddress { get; set; }
        public ushort QuantityOfRegisters { get; set; }
        #endregion
        #region Constructors..
        public WriteMultipleRegistersResponse() : base(0)
        {
        }
        #endregion


        protected override bool Initialize(byte[] frame)
        {
            // The body must be exactly six bytes. Any shorter body, or one with trailing bytes,
            // returns false and leaves both fields unset.
            if (frame.Length == MinimumFrameSize)
            {
                // Bytes 2–3 and 4–5 are big-endian, so 0x00 0x10 0x00 0x02 gives start address 16
                // and count 2.
                StartingAddress = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(frame, 2));
                QuantityOfRegisters = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(frame, 4));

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
