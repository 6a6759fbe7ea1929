/*
 * Reads and writes a bit field inside a little-endian byte array. Subclasses set Mask in
 * CreateMask, together with BitLength and BitShift. SetValue merges value bits into the field
 * under Mask, and GetValue pulls them back out right-aligned.
 */
using System.Linq;
using System.Numerics;
using Newtonsoft.Json;

namespace Common.SolmetorParam.BitMasks
{
    public abstract class BitMask : IBitMask
    {
        [JsonIgnore]
        public abstract int BitLength { get; }
        [JsonIgnore]
        public abstract int BitShift { get; }
        protected abstract void CreateMask();       

        [JsonIgnore]
        public BigInteger Mask { get; protected set; }

        public void SetValue(ref byte[] field, byte[] value)
        {
            var F = new BigInteger(field);

            var V = new BigInteger(value);
            V = (V & Mask >> this.BitShift) << this.BitShift; // 移除多餘的位元

            // Clears the masked bits, ORs in the new ones, then trims to the field width, so a
            // field read as negative becomes positive again: {0x80} with Mask 0x30 and value
            // {0x03} gives -80, trimmed to 0xB0.
            F = ((F & ~Mask) | V) & GetBigIntegerBitMask(field.Length * 8);

            field = ConvertToByteArray(F, field.Length);
        }

        public void GetValue(ref byte[] field, int length)
        {
            var F = new BigInteger(field);      

            F = (F & Mask) >> this.BitShift;

            field = ConvertToByteArray(F, length);
        }

        public static byte[] ConvertToByteArray(BigInteger value, int length)
        {
            // Take keeps the low-order bytes, which drops any extra sign byte, and Resize pads
            // with zero high bytes.
            var bytes = value.ToByteArray();
            if (bytes.Length > length)
            {
                bytes = bytes.Take(length).ToArray();
            }
            else if (bytes.Length < length)
            {
                System.Array.Resize(ref bytes, length);
            }
            return bytes;
        }

        private static BigInteger GetBigIntegerBitMask(int bitLength)
        {
            return (BigInteger.One << bitLength) - BigInteger.One;
        }
    }
}
