/*
 * UDP service codes. A response adds 0x8000 to the request code and an error response adds 0xC000.
 * For example, RequestGet 0x0E pairs with ResponseGet 0x800E and ResponseErrorGet 0xC00E.
 */
namespace IOGuide2.Core.Models
{
    /// <summary>
    /// UDP 서비스 코드의 정의
    /// </summary>
    public enum ServiceCode : ushort
    {
        RequestGet = 0x000E,        // 14
        RequestSet = 0x0010,        // 16
        ResponseGet = 0x8000 + 0x0E, // 32782
        ResponseSet = 0x8000 + 0x10, // 32784
        ResponseErrorGet = 0xC000 + 0x0E,  // 49166
        ResponseErrorSet = 0xC000 + 0x10,  // 49168
    }
}
