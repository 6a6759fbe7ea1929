/*
 * Builds a write-multiple-registers request. The frame is the address and function code, the start
 * address and count high byte first, a byte count, and then the register values in network order.
 * The values come from the caller's bytes through RegisterCollection. A reply is accepted when it
 * echoes the same start address and count, and parsing into this type is not supported.
 */
using System;
using System.Linq;

namespace IOGuide2.Core.Models
{
    public class WriteMultipleRegistersRequest : ModbusMessage, IModbusMessageWithData, IModbusRequest
    {
        #region Fields...
        /// <summary>
        /// 프로퍼티의 계산 값을 반환한다.
        /// </summary>
        public override int PacketLength => MinimumFrameSize + QuantityOfRegisters * 2;
        /// <summary>
        /// Seven fixed bytes: address, function code, two for the start, two for the count and one
        /// byte count. PacketLength adds two per register, so 3 registers give 7 + 6 = 13.
        /// </summary>
        public override int MinimumFrameSize => 7;
        public override byte FunctionCode => (byte)ModbusFunctionCode.WriteMultipleRegisters;
        public ushort StartingAddress { get; set; }
        public ushort QuantityOfRegisters { get; set; }
        /// <summary>
        /// Derived from the count rather than from Data, and the byte cast wraps once the count
        /// exceeds 127.
        /// </summary>
        public byte ByteCount => (byte)(QuantityOfRegisters * 2);
        #endregion
        #region Constructors...
        /// <param name="slaveAddress">장치 노드 번호.</param>
        /// <param name="startingAddress">쓰기 레지스터 시작 주소.</param>
        /// <param name="quantityOfRegisters">레지스터 개수.</param>
        /// <param name="registerValue">쓸 레지스터 값.</param>
        public WriteMultipleRegistersRequest(byte slaveAddress, ushort startingAddress, ushort quantityOfRegisters, byte[] registerValue) : base(slaveAddress)
        {
            if (registerValue == null)
            {
                throw new ArgumentNullException("registerValue");
            }

            StartingAddress = startingAddress;
            QuantityOfRegisters = quantityOfRegisters;
            // QuantityOfRegisters is stored as given and is not compared with the number of words
            // in registerValue. ToArray writes whatever Data holds.
            Data = RegisterCollection.FromBytes(registerValue);
        }
        #endregion


        public RegisterCollection Data { get; private set; }

        protected override bool Initialize(byte[] frame)
        {
            throw new NotSupportedException();
        }
        public override byte[] ToArray()
        {
            var stream = new MemoryStreamWriter(PacketLength);

            stream.WriteByte(SlaveAddress);
            stream.WriteByte(FunctionCode);
            stream.WriteUInt16(StartingAddress, false);
            stream.WriteUInt16(QuantityOfRegisters, false);
            stream.WriteByte(ByteCount);
            // The data words are written high byte first, after the byte count.
            stream.WriteBytes(Data.NetworkBytes);

            return stream.ToArray();
        }
        public bool ValidateResponse(IModbusMessage response)
        {
            if (response is WriteMultipleRegistersResponse writeResponse)
            {
                // Only the start address and count are compared, since those are the two fields
                // the reply carries.
                if (StartingAddress == writeResponse.StartingAddress
                    && QuantityOfRegisters == writeResponse.QuantityOfRegisters)
                    return true;
            }
            return false;
        }
    }
}
