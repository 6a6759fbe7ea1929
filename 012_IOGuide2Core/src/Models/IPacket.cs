/*
 * Base for packets that convert to and from raw bytes; FromArray reports whether parsing
 * succeeded.
 */
namespace IOGuide2.Core.Models
{
    public interface IPacket
    {
        bool FromArray(byte[] data);

        byte[] ToArray();
    }
}
