/*
 * Builds a six-byte read request for holding registers: slave address, function code, start
 * address and count, both written high byte first. A reply is accepted only when its byte count
 * equals two per requested register. The count is limited to 1..125 when the request is
 * constructed, and parsing into this type is not supported.
 */
using System;

namespace IOGuide2.Core.Models
{
    public class ReadHoldingRegistersRequest : ModbusMessage, IModbusRequest
    {
        private ushort quantityOfRegisters;

        public override int PacketLength => MinimumFrameSize;
        public override int MinimumFrameSize => 6;
        public override byte FunctionCode => (byte)ModbusFunctionCode.ReadHoldingRegisters;
        public ushort StartingAddress { get; set; }
        public ushort QuantityOfRegisters
        {
            get { return quantityOfRegisters; }
            private set
            {
                // 0x007D is 125, so counts such as 0 or 126 throw and a request outside the range
                // is never created.
                if (value < 0x0001 || value > 0x007D)
                    throw new Exception(string.Format("QuantityOfRegisters range {0}..{1}", 0x0001, 0x007D));

                quantityOfRegisters = value;
            }
        }

        public ReadHoldingRegistersRequest(byte slaveAddress, ushort startingAddress, ushort quantityOfRegisters) : base(slaveAddress)
        {
            StartingAddress = startingAddress;

            // Assigned through the property so that the range check runs during construction.
            QuantityOfRegisters = quantityOfRegisters;
        }

        protected override bool Initialize(byte[] frame)
        {
            throw new NotSupportedException();
        }

        public override byte[] ToArray()
        {
            byte[] buffer = new byte[PacketLength];

            buffer[0] = SlaveAddress;
            buffer[1] = FunctionCode;
            // High byte first, so start address 0x0102 becomes 0x01 followed by 0x02.
            buffer[2] = (byte)((StartingAddress >> 8) & 0xFF);
            buffer[3] = (byte)((StartingAddress >> 0) & 0xFF);
            buffer[4] = (byte)((QuantityOfRegisters >> 8) & 0xFF);
            buffer[5] = (byte)((QuantityOfRegisters >> 0) & 0xFF);

            return buffer;
        }

        public bool ValidateResponse(IModbusMessage response)
        {
            if (response is ReadHoldingRegistersResponse readHoldingRegistersResponse)
            {
                // Two bytes per register, so 10 registers expect ByteCount 20. Neither the
                // register values nor the start address are checked.
                var registerCount = QuantityOfRegisters * 2;

                if (registerCount == readHoldingRegistersResponse.ByteCount)
                    return true;
            }
            return false;
        }
    }
}
