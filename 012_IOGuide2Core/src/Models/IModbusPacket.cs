/*
 * Wraps one Modbus message with frame-length bounds. It builds a message from raw frame bytes and
 * checks a response packet against the request.
 */
namespace IOGuide2.Core.Models
{
    /// <summary>
    /// ModBus Packet 인터페이스 정의
    /// </summary>
    public interface IModbusPacket : IPacket
    {
        int MinimumFrameLength { get; }

        int MaximumFrameLength { get; }

        IModbusMessage Message { get; }

        IModbusMessage BuildMessage(byte[] frame);

        bool ValidateResponse(IModbusPacket response);
    }
}
