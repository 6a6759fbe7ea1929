/*
 * Contract for reading and writing a masked bit range of a byte-array field.
 */
using System.Numerics;

namespace Common.SolmetorParam.BitMasks
{
    public interface IBitMask
    {
        BigInteger Mask { get; }

        int BitLength { get; }
        int BitShift { get; }

        void GetValue(ref byte[] field, int length);
        void SetValue(ref byte[] field, byte[] value);
    }
}
