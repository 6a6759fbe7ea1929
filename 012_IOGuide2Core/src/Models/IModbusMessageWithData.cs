/*
 * Implemented by messages that carry register data.
 */
namespace IOGuide2.Core.Models
{
    public interface IModbusMessageWithData
    {
        RegisterCollection Data { get; }
    }
}
