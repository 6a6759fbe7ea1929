/*
 * Turns a converter specification into an IConverter. Splitting on parentheses gives one part for
 * a bare name, which maps to a fixed parameterless converter. It gives three parts for a
 * "Name(args)" form, whose prefix picks the converter type and whose full text goes to that type's
 * own Parse. Any other shape or unknown name throws FormatException.
 */
using System;

using Common.SolmetorParam.Converters;
using Common.SolmetorParam.EnumEntries;

using IOGuide2.Core.Models;

namespace IOGuide2.Core.Utilities;
public static class ConverterUtility
{ 
    public static IConverter Parse(string value)
    {
        // E.g. "Linear(2,0)" splits into "Linear", "2,0" and an empty tail, which is three parts;
        // "ASCII" gives one, and nested or repeated parentheses give more, which lands in the
        // default case.
        string[] splitted = value.Trim().Split('(', ')');
        switch(splitted.Length)
        {
            case 1:
                // The bare name is matched against the untrimmed value, so a name with surrounding
                // spaces passes the split but reaches the default case.
                switch(value)
                {
                    case "RTC":
                        return new RTCConverter();

                    case "ASCII":
                        return new ASCIIConverter();

                    case "Reverse":
                        return new ReverseConverter();

                    case "ByteSwap":
                        return new ByteSwapConverter();

                    case "Firmware":
                        return new FirmwareConverter();

                    case "IPAddress":
                        return new IPAddressConverter();

                    case "MACAddress":
                        return new MACAddressConverter();

                    case "FirmwareDate":
                        return new FirmwareDateConverter();

                    default:
                        throw new FormatException($"Failed to parse '{value}' as IConverter");
                }

            case 3:
                switch (splitted[0])
                {
                    case "Linear":
                        // Each parameterized converter receives the whole original string, not
                        // just the text between the parentheses.
                        return LinearConverter.Parse(value);

                    case "BitIndexer":
                        return BitIndexerConverter.Parse(value);

                    case "Resolution":
                        return ResolutionConverter.Parse(value);

                    case "PulseWidthPeriod":
                        return PulseWidthPeriodConverter.Parse(value);

                    default:
                        throw new FormatException($"Failed to parse '{value}' as IConverter");
                }

            default:
                throw new FormatException($"Failed to parse '{value}' as IConverter");
        }

    }
}
