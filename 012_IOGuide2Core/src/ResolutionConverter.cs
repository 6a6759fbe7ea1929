/*
 * Scales a raw integer by a fixed Resolution for display and editing, alongside plain decimal and
 * hex modes. The converted text is raw × Resolution with DecimalPlaces digits, and parsing divides
 * by Resolution. The static ResolutionConvert is also used by PulseWidthPeriodConverter. Parse
 * builds an instance from "Resolution(decimalPlaces,resolution)", e.g. "Resolution(1,0.1)".
 */
using Common.SolmetorParam;
using Common.SolmetorParam.Converters;
using Common.SolmetorParam.Exceptions;
using System;
using IOGuide2.Core.Models;

namespace IOGuide2.Core
{
    public class ResolutionConverter : DisplayModeConverter<int>
    {
        public const string NAME = "Resolution";

        public override string ConvertedDescription => "";
        public override string DecimalDescription => "";
        public override string HexaDescription => "";


        /// <summary>
        /// 표시되는 데이터의 소수점 자리수
        /// </summary>
        public int DecimalPlaces { get; }
        /// <summary>
        /// 데이터가 Resolution 설정된 값만큼 증가했을때 Data에서 1만큼 증가한다
        /// </summary>
        public float Resolution { get; }
        public ResolutionConverter(int decimalPlaces, float resolution)
        {
            DecimalPlaces = decimalPlaces;
            Resolution = resolution;
        }

        public override string HexConvert(IParam param, int value, int size)
        {
            // size is a byte count, so a two-byte value prints four hex digits.
            return "0x" + value.ToString(string.Format("X{0}", size * 2));
        }

        public override int HexConvertBack(IParam param, string value)
        {
            if (value.ToLower().StartsWith("0x")) value = value.Substring(2, value.Length - 2);
            // Decimal and hex input are returned without any range check.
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
            // The raw value -32768, the smallest 16-bit signed number, is shown as a marker
            // instead of a scaled number.
            if (value == -32768) return "[OPEN or OVER-RANGED]";
            else
            {
                return ResolutionConvert(value, Resolution, DecimalPlaces);
            }
        }

        public override int ConvertedConvertBack(IParam param, string value)
        {
            float floatValue = float.Parse(value);
            // E.g. "25.3" with Resolution 0.1 gives 253; Math.Round picks the nearest integer and
            // sends exact halves to the even neighbour.
            return (int)Math.Round(floatValue / Resolution);
        }

        public static string ResolutionConvert(int value, float resolution, int decimalPlaces)
        {
            // E.g. 253 × 0.1 with one decimal place prints "25.3"; F formatting rounds any extra
            // digits instead of cutting them off.
            return (value * resolution).ToString("F" + decimalPlaces);
        }

        /// <summary>
        /// Create a ResolutionConverter by parsing the string.
        /// </summary>
        /// <param name="value">string from ToString() function of ResolutionConverter</param>
        /// <returns></returns>
        public static ResolutionConverter Parse(string value)
        {
            if(string.IsNullOrEmpty(value)) throw new ArgumentNullException(nameof(value));
            // Splitting on both brackets must give the name, the argument list and an empty tail;
            // nested or missing brackets fail the three-part check.
            string[] array = value.Trim().Split('(', ')');
            if (array.Length == 3)
            {
                if (array[0] == NAME)
                {
                    string[] targettedArray = array[1].Split(',');
                    // Exactly two comma-separated arguments are required; unparsable numbers throw
                    // from int.Parse or float.Parse directly.
                    if (targettedArray.Length == 2)
                    {
                        var decimalPlaces = int.Parse(targettedArray[0]);
                        var resolution = float.Parse(targettedArray[1]);
                        return new ResolutionConverter(decimalPlaces, resolution);
                    }
                }
            }
            throw new FormatException("Failed to parse '" + value + "' as ResolutionConverter");
        }
    }
}
