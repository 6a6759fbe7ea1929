/*
 * How the reply bytes are shown: as text, as 16-bit words (hex, signed, unsigned) or byte by byte (hex, bits,
 * decimal).
 */
namespace ModbusProtocolMessenger.Models
{
    public enum DisplayMode
    {
        Ascii,
        WordHex,
        WordSigned,
        WordUnsigned,
        ByteHex,
        ByteBit,
        ByteDec,
    }
}
