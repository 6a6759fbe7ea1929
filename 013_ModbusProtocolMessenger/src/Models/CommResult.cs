/*
 * The outcome of one request: the reply bytes of a read (null for a write or a failure).
 */
namespace ModbusProtocolMessenger.Models
{
    public class CommResult
    {
        public byte[] ResponseData { get; }

        public CommResult(byte[] responseData)
        {
            ResponseData = responseData;
        }
    }
}
