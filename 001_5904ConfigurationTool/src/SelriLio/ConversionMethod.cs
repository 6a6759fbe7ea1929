/*
 * How typed values are turned into bytes and shown: LOW writes from the low byte and shows bytes in
 * pairs, SWAP swaps each pair of bytes. MainWindow names the same enum POINTVALUE
 * by a using alias.
 */
namespace SelriLio
{
    public enum ConversionMethod
    {
        LOW = 0,
        SWAP
    }
}
