/*
 * Parses conversion rules written as "Name[priority]:value" into typed Conversion objects, each
 * carrying the priority from the brackets. Parse is the single entry point. The literal null as
 * the value gives a Converter, Unit or Enumeration rule with no payload. Enumeration values are
 * names looked up in the given enum-set table.
 */
using Common.SolmetorParam.Conversions;
using Common.SolmetorParam.EnumEntries;
using IOGuide2.Core.Utilities;
using System;
using System.Collections.Generic;

namespace IOGuide2.Core.Models
{
    public abstract class Conversion : IConversion
    {
        /// <summary>
        /// Value text that stands for an absent payload.
        /// </summary>
        public const string NULL = "null";

        public int Priority { get; }

        public Conversion(int priority)
        {
            Priority = priority;
        }

        public static Conversion Parse(string value, Dictionary<string, IEnumSet> enumSetTable)
        {
            if (string.IsNullOrEmpty(value)) throw new ArgumentNullException(nameof(value));

            // Exactly one colon is allowed, so a value that itself contains a colon fails.
            var values = value.Trim().Split(':');
            if (values.Length == 2)
            {
                // "BitShift[2]:4" gives "BitShift[2]", which splits into "BitShift", "2" and an
                // empty tail, and so yields a BitShiftConversion of 4 with priority 2. Any other
                // bracket layout changes the count and fails.
                var nameAndPriority = values[0].Split('[', ']');
                if (nameAndPriority.Length == 3)
                {
                    // A non-integer priority throws from int.Parse rather than reaching the
                    // FormatException below.
                    var priority = int.Parse(nameAndPriority[1]);
                    switch (nameAndPriority[0])
                    {
                        case "Flag":
                            // Enum.Parse is case-sensitive here and throws for an unknown flag
                            // name.
                            var flagValue = (FlagValue)Enum.Parse(typeof(FlagValue), values[1]);
                            return new FlagConversion(flagValue, priority);
                        case BitShiftConversion.NAME:
                            var bitShift = int.Parse(values[1]);
                            return new BitShiftConversion(bitShift, priority);
                        case ConverterConversion.NAME:
                            if (values[1] == NULL)
                            {
                                return new ConverterConversion(null, priority);
                            }
                            return new ConverterConversion(ConverterUtility.Parse(values[1]), priority);
                        case UnitConversion.NAME:
                            if (values[1] == NULL)
                            {
                                return new UnitConversion(null, priority);
                            }
                            return new UnitConversion(values[1], priority);
                        case "Enumeration":
                            if (values[1] == NULL)
                            {
                                return new EnumerationConversion(null, priority);
                            }
                            // A name missing from enumSetTable throws KeyNotFoundException.
                            return new EnumerationConversion(enumSetTable[values[1]], priority);
                    }
                }
            }

            // Reached for a wrong part count or an unrecognised name.
            throw new FormatException($"Failed to parse '{value}' as {nameof(Conversion)}");
        }
    }

    public class BitShiftConversion : Conversion
    {
        public const string NAME = "BitShift";
        public int BitShift { get; }

        public BitShiftConversion(int bitShift, int priority) : base(priority)
        {
            BitShift = bitShift;
        }
    }

    public class ConverterConversion : Conversion
    {
        public const string NAME = "Converter";
        public Common.SolmetorParam.Converters.IConverter Converter { get; }

        public ConverterConversion(Common.SolmetorParam.Converters.IConverter converter, int priority) : base(priority)
        {
            Converter = converter;
        }
    }

    public class UnitConversion : Conversion
    {
        public const string NAME = "Unit";
        public string Unit { get; }

        public UnitConversion(string unit, int priority) : base(priority)
        {
            Unit = unit;
        }
    }
}
