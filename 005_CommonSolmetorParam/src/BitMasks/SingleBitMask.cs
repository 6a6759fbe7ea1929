/*
 * Masks the single bit at position Bit, with a length of one.
 */
using System.Numerics;
namespace Common.SolmetorParam.BitMasks
{
    public class SingleBitMask : BitMask
    {
        public int Bit { get; }     

        public override int BitLength => 1;
        public override int BitShift => Bit;

        public SingleBitMask(int bit)
        {            
            this.Bit = bit;
            CreateMask();
        }

        protected override void CreateMask()
        {
            this.Mask = new BigInteger(0);
            // Bit 3 gives Mask 0x08, so GetValue returns 0 or 1.
            this.Mask |= BigInteger.One << this.BitShift;
        }
    }
}
