/*
 * Masks the inclusive bit range LSB..MSB: LSB=4 and MSB=5 give BitLength 2 and Mask 0x30.
 */
using System.Numerics;
namespace Common.SolmetorParam.BitMasks
{
    public sealed class MultiBitMask : BitMask
    {
        public int LSB { get; }
        public int MSB { get; }

        public override int BitLength => MSB - LSB + 1;
        public override int BitShift => LSB;

        public MultiBitMask(int LSB, int MSB)
        {
            this.LSB = LSB;
            this.MSB = MSB;
            CreateMask();
        }

        protected override void CreateMask()
        {
            this.Mask = new BigInteger(0);
            // Sets BitLength low bits, then shifts them up to LSB; if MSB is below LSB the loop
            // never runs and Mask stays 0.
            for (int i = 0; i < this.BitLength; i++)
            {
                this.Mask |= BigInteger.One << i;
            }
            this.Mask <<= this.BitShift;
        }
    }
}
