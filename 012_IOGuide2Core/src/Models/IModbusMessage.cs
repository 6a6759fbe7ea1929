namespace IOGuide2.Core.Models
{
    /// <summary>
    /// Modbus Message Interfaeface 정의
    /// </summary>
    public interface IModbusMessage : IPacket
    {
        byte SlaveAddress { get; }

        byte FunctionCode { get; }

        int PacketLength { get; }

        int MinimumFrameSize { get; }
    }
}
