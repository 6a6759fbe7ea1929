/*
 * Base for size values that carry an integer Size and a description. Parse reads a number with an
 * optional "ea" suffix, which gives an each-slot value; a plain number gives a total.
 */
using Newtonsoft.Json;
using System;

namespace IOGuide2.Core.Models
{
    public abstract class SizeValue : ISizeValue
    {
        public int Size { get; }
        public abstract string Description { get; }

        public SizeValue(int size)
        {
            Size = size;
        }

        public static ISizeValue Parse(string stringValue)
        {
            if (string.IsNullOrEmpty(stringValue)) throw new ArgumentNullException(nameof(stringValue));

            if (stringValue.EndsWith("ea", StringComparison.CurrentCultureIgnoreCase))
            {
                // For example, "4ea" or "4EA" gives an EachSlotValue of 4, and "16" gives a
                // TotalValue of 16. Non-numeric text makes int.Parse throw.
                return new EachSlotValue(int.Parse(stringValue.Substring(0, stringValue.Length - "ea".Length)));
            }
            else
            {
                return new TotalValue(int.Parse(stringValue));
            }
        }
    }
}
