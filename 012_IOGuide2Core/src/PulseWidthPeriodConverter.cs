/*
 * Displays a 32-bit raw value as a pulse width and a pulse period that share one scale and unit,
 * alongside plain decimal and hex modes. The low 16 bits hold the width and the high 16 bits hold
 * the period. Each half is multiplied by Resolution through ResolutionConverter.ResolutionConvert.
 * Only decimal and hex text can be written back, and all range descriptions are empty.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.Converters;
using System;
using IOGuide2.Core.Models;

namespace IOGuide2.Core
{
    public class PulseWidthPeriodConverter : DisplayModeConverter<int>
    {
        public const string NAME = "PulseWidthPeriod";
        /// <summary>
        /// Placeholder 2 is the unit, which both numbers share.
        /// </summary>
        public const string VALUE_FORMAT = "Pulse Width: {0}{2} / Pulse Period: {1}{2}";

        public override string ConvertedDescription => "";
        public override string DecimalDescription => "";
        public override string HexaDescription => "";

        /// <summary>
        /// 표시되는 Pulse Width / Period의 단위 (Ms or us)
        /// </summary>
        public string Unit { get; }
        /// <summary>
        /// 데이터가 증가할때 Period가 몇 Ms(or us) 증가하는지에 대한 정보
        /// </summary>
        public float Resolution { get; }

        public int DecimalPlaces { get; }
        public PulseWidthPeriodConverter(int decimalPlaces, float resolution, string unit)
        {
            Unit = unit;
            Resolution = resolution;
            DecimalPlaces = decimalPlaces;
        }

        public override string HexConvert(IParam param, int value, int size)
        {
            // size is in bytes, so a four-byte value prints eight hex digits, e.g. "0x00C80064".
            return "0x" + value.ToString(string.Format("X{0}", size * 2));
        }

        public override int HexConvertBack(IParam param, string value)
        {
            if (value.ToLower().StartsWith("0x")) value = value.Substring(2, value.Length - 2);
            // There is no range check here or in DecConvertBack; any parsable int is returned.
            return int.Parse(value, System.Globalization.NumberStyles.HexNumber);
        }

        public override string DecConvert(IParam param, int value)
        {
            return value.ToString();
        }

        public override int DecConvertBack(IParam param, string value)
        {
            return int.Parse(value);
        }

        public override string ConvertedConvert(IParam param, int value)
        {
            // For 0x00C80064, the width is 0x0064 = 100 and the period is 0x00C8 = 200.
            ushort width = (ushort)(value & 0xffff);
            string widthString = ResolutionConverter.ResolutionConvert(width, Resolution, DecimalPlaces);

            // Masking after the shift discards sign-extended bits, so a negative raw value still
            // splits into two unsigned halves.
            ushort period = (ushort)((value >> 16) & 0xffff);
            string periodString = ResolutionConverter.ResolutionConvert(period, Resolution, DecimalPlaces);

            // With Resolution 0.5, one decimal place and unit "ms", the example reads "Pulse
            // Width: 50.0ms / Pulse Period: 100.0ms".
            return string.Format(VALUE_FORMAT, widthString, periodString, Unit);
        }

        public override int ConvertedConvertBack(IParam param, string value)
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Create a PulseWidthPeriodConverter by parsing the string.
        /// </summary>
        /// <param name="value">string from ToString() function of PulseWidthPeriodConverter</param>
        /// <returns></returns>
        public static PulseWidthPeriodConverter Parse(string value)
        {
            if (string.IsNullOrEmpty(value)) throw new ArgumentNullException("value");
            // Expects "PulseWidthPeriod(decimalPlaces,resolution,unit)", e.g.
            // "PulseWidthPeriod(1,0.5,ms)"; splitting on both brackets must give the name, the
            // arguments and an empty tail.
            string[] array = value.Trim().Split('(', ')');
            if (array.Length == 3)
            {
                if (array[0] == NAME)
                {
                    string[] targettedArray = array[1].Split(',');
                    if (targettedArray.Length == 3)
                    {
                        var decimalPlaces = int.Parse(targettedArray[0]);
                        var resolution = float.Parse(targettedArray[1]);
                        // The unit is taken exactly as written, so spaces after its comma stay
                        // part of it.
                        var unit = targettedArray[2];
                        return new PulseWidthPeriodConverter(decimalPlaces, resolution, unit);
                    }
                }
            }
            throw new FormatException("Failed to parse '" + value + "' as PulseWidthPeriodConverter");
        }
    }
}
