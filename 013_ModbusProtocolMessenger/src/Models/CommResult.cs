/*
 * The outcome of one request: the reply bytes of a read (null for a write or a failure) and, on a failure, the
 * error text.
 */
namespace ModbusProtocolMessenger.Models
{
    public class CommResult
    {
        public byte[] ResponseData { get; }
        public string Error { get; }

        public CommResult(byte[] responseData, string error)
        {
            ResponseData = responseData;
            Error = error;
        }
    }
}
