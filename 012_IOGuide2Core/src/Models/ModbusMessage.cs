/*
 * Base class for the body of each Modbus request and reply. It keeps the slave address and leaves
 * length, function code, parsing and serialization to subclasses. FromArray checks the frame
 * against MinimumFrameSize, takes the address from byte 0 and then passes the whole frame, address
 * included, to Initialize.
 */
namespace IOGuide2.Core.Models
{
    public abstract class ModbusMessage : IModbusMessage, IPacket
    {
        public byte SlaveAddress { get; protected set; }
        public abstract int PacketLength { get; }
        public abstract byte FunctionCode { get; }
        public abstract int MinimumFrameSize { get; }

        public ModbusMessage(byte slaveAddress)
        {
            SlaveAddress = slaveAddress;
        }

        /// <summary>
        /// Modbus Message를 생성한다.
        /// </summary>
        /// <param name="frame"></param>
        /// <returns></returns>
        public bool FromArray(byte[] frame)
        {
            // Shorter frames return false here, before any subclass code reads fixed offsets that
            // would be out of range.
            if (frame.Length >= MinimumFrameSize)
            {
                SlaveAddress = frame[0];
                return Initialize(frame);
            }
            return false;
        }

        /// <summary>
        /// 초기화 한다.
        /// </summary>
        /// <param name="frame"></param>
        /// <returns></returns>
        protected abstract bool Initialize(byte[] frame);
        public abstract byte[] ToArray();
    }
}
