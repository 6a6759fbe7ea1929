/*
 * Stand-in for the NModbus library, which is not served: coil and register collections with their wire bytes.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;

namespace NModbus.Data
{
    /// <summary>Point i is bit i % 8 of byte i / 8.</summary>
    public class DiscreteCollection : Collection<bool>
    {
        public DiscreteCollection(params bool[] bits)
            : base(bits.ToList())
        {
        }

        public DiscreteCollection(params byte[] bytes)
            : base(new BitArray(bytes).Cast<bool>().ToList())
        {
        }

        public byte[] NetworkBytes
        {
            get
            {
                var bytes = new byte[(Count + 7) / 8];
                new BitArray(this.ToArray()).CopyTo(bytes, 0);
                return bytes;
            }
        }
    }

    /// <summary>Words go on the wire high byte first.</summary>
    public class RegisterCollection : Collection<ushort>
    {
        public RegisterCollection(params ushort[] registers)
            : base(registers.ToList())
        {
        }

        public RegisterCollection(byte[] networkBytes)
            : base(Enumerable.Range(0, networkBytes.Length / 2).Select(i => (ushort)(networkBytes[2 * i] << 8 | networkBytes[2 * i + 1])).ToList())
        {
        }

        public byte[] NetworkBytes => this.SelectMany(x => new[] { (byte)(x >> 8), (byte)x }).ToArray();
    }
}
