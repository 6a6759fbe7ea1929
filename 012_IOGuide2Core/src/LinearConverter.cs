/*
 * Maps a raw integer onto a linear engineering range for display and editing, alongside plain
 * decimal and hex modes. MinData..MaxData corresponds to MinRange..MaxRange. Setting BitShift
 * recomputes the shifted data limits and the Resolution per data step. Decimal and hex input are
 * checked against the shifted limits, while converted input is checked against the engineering
 * range. Parse builds an instance from "Linear(decimalPlaces,minData,maxData,minRange,maxRange)".
 */
using Common.SolmetorParam;
using Common.SolmetorParam.Converters;
using Common.SolmetorParam.Exceptions;
using Newtonsoft.Json;
using System;
using IOGuide2.Core.Models;

namespace IOGuide2.Core
{
    /// <summary>
    /// Data를 연속형 Range로 변경해줄 수 있는 Converter
    /// </summary>
    public class LinearConverter : DisplayModeConverter<int>
    {
        public const string NAME = "Linear";
        private const string HEXA_PREFIX = "0x";

        private int _bitShift;
        private readonly string _floatFormat;

        /// <summary>
        /// E.g. MinRange 0 and MaxRange 10 with two decimal places give "0.00 ~ 10.00".
        /// </summary>
        public override string ConvertedDescription => MinRange.ToString(_floatFormat) + " ~ " + MaxRange.ToString(_floatFormat);
        public override string DecimalDescription => $"{CalculatedMinData} ~ {CalculatedMaxData}";
        /// <summary>
        /// Each limit is padded to at least four hex digits, e.g. "0x0000 ~ 0x0FA0" for limits 0
        /// and 4000.
        /// </summary>
        public override string HexaDescription => $"{HEXA_PREFIX}{CalculatedMinData:X4} ~ {HEXA_PREFIX}{CalculatedMaxData:X4}";

        /// <summary>
        /// 데이터의 최소값
        /// </summary>
        public int MinData { get; }

        /// <summary>
        /// 데이터의 최대값
        /// </summary>
        public int MaxData { get; }

        /// <summary>
        /// 디스플레이되는 연속형 Range 의 최소값
        /// </summary>
        public float MinRange { get; }

        /// <summary>
        /// 디스플레이 되는 연속형 Range 의 최대값
        /// </summary>
        public float MaxRange { get; }

        /// <summary>
        /// 표시되는 데이터의 소수점 자리수
        /// </summary>
        public int DecimalPlaces { get; }

        /// <summary>
        /// Data 에서 1만큼 증가했을때 변경되는 연속형 Range 
        /// </summary>
        [JsonIgnore]
        public float Resolution { get; private set; }

        /// <summary>
        /// 현재 BitShift를 반영한 데이터의 최소값
        /// </summary>
        [JsonIgnore]
        public int CalculatedMinData { get; private set; }

        /// <summary>
        /// 현재 BitShift를 반영한 데이터의 최대값
        /// </summary>
        [JsonIgnore]
        public int CalculatedMaxData { get; private set; }

        /// <summary>
        /// 데이터의 최소값과 최대값을 몇비트 Shift할것인지에 대한 정보 (양수는 왼쪽, 음수는 오른쪽)
        /// </summary>
        [JsonIgnore]
        public int BitShift
        {
            get
            {
                return _bitShift;
            }
            set
            {
                // Assigning the field then recomputes CalculatedMinData, CalculatedMaxData and
                // Resolution and raises a Description change notification.
                _bitShift = value;
                UpdateBitShift();
            }
        }

        public LinearConverter(int decimalPlaces, int minData, int maxData, float minRange, float maxRange)
        {
            DecimalPlaces = decimalPlaces;
            MinData = minData;
            MaxData = maxData;
            MinRange = minRange;
            MaxRange = maxRange;
            // Must come after the data and range assignments, because the setter reads them to
            // compute the shifted limits and Resolution.
            BitShift = 0;
            _floatFormat = $"F{decimalPlaces}";

        }

        private void UpdateBitShift()
        {
            CalculatedMinData = GetShiftedValue(MinData, BitShift);
            CalculatedMaxData = GetShiftedValue(MaxData, BitShift);

            try
            {
                // With MinData 0, MaxData 1000, MinRange 0, MaxRange 10 and no shift, this is 0.01
                // per step; BitShift 2 turns the limits into 0 and 4000 and the step into 0.0025.
                Resolution = (MaxRange - MinRange) / (CalculatedMaxData - CalculatedMinData);
            }
            catch
            {
                Resolution = 0;
            }

            // Notifies listeners of Description, since the calculated limits have just changed.
            RaisePropertyChanged(nameof(Description));
        }

        /// <summary>
        /// Shift된 Value를 반환함
        /// </summary>
        /// <param name="value">데이터</param>
        /// <param name="bitShift">Shift Count</param>
        /// <returns>Shift된 데이터</returns>
        private int GetShiftedValue(int value, int bitShift)
        {
            // Zero or no shift needs no work. Otherwise the magnitude is shifted and the sign
            // restored, so -5 shifted right by one gives -2, not the -3 an arithmetic shift would
            // give.
            if (value == 0 || bitShift == 0)
            {
                return value;
            }
            else
            {
                int moveBitCount = Math.Abs(bitShift);
                int convertedValue = Math.Abs(value);

                if (bitShift > 0)
                {
                    convertedValue = convertedValue << moveBitCount;
                }
                else
                {
                    convertedValue = convertedValue >> moveBitCount;
                }

                return convertedValue * Math.Sign(value);
            }
        }

        public override string HexConvert(IParam param, int value, int size)
        {
            // size is a byte count, so a two-byte parameter prints four hex digits, e.g. 255 as
            // "0x00FF".
            return "0x" + value.ToString(string.Format("X{0}", size * 2));
        }

        public override int HexConvertBack(IParam param, string value)
        {
            if (value.ToLower().StartsWith("0x")) value = value.Substring(2, value.Length - 2);
            int result = int.Parse(value, System.Globalization.NumberStyles.HexNumber);
            // Hex input is bounded by the shifted data limits, not by the parameter size; values
            // outside them throw SolmetorParamException.
            ValidateShortValue(param, result);
            return result;
        }

        public override string DecConvert(IParam param, int value)
        {
            return value.ToString();
        }

        public override int DecConvertBack(IParam param, string value)
        {
            int result = int.Parse(value);
            ValidateShortValue(param, result);
            return result;
        }

        public override string ConvertedConvert(IParam param, int value)
        {
            // Raw values outside the shifted limits show a marker instead of an extrapolated
            // number.
            if (value < CalculatedMinData) return "[UNDERRUN]";
            else if (value > CalculatedMaxData) return "[OVERRUN]";
            else
            {
                // With the 0..1000 to 0..10 example, 500 becomes 500 × 0.01 = 5, rounded to two
                // places, plus MinRange 0, shown as "5.00".
                return ((float)Math.Round((value - CalculatedMinData) * Resolution, 2) + MinRange).ToString(_floatFormat);
            }
        }

        public override int ConvertedConvertBack(IParam param, string value)
        {
            float floatValue = float.Parse(value);
            // Input is checked against MinRange..MaxRange before conversion, not against the data
            // limits.
            ValidateFloatValue(param, floatValue);
            // Inverse of the display formula: with BitShift 2, "5" gives 5 / 0.0025 = 2000 plus
            // CalculatedMinData 0. The cast truncates any fraction left after rounding to two
            // places.
            return (int)(Math.Round((floatValue - MinRange) / Resolution, 2) + CalculatedMinData);
        }

        /// <summary>
        /// Create a LinearConverter by parsing the string.
        /// </summary>
        /// <param name="value">string from ToString() function of LinearConverter</param>
        /// <returns></returns>
        public static LinearConverter Parse(string value)
        {
            if (string.IsNullOrEmpty(value)) throw new ArgumentNullException(nameof(value));
            // For "Linear(2,0,1000,0,10)", splitting on both brackets yields "Linear", the
            // argument list and an empty tail, hence the check for exactly three parts.
            string[] array = value.Trim().Split('(', ')');
            if (array.Length == 3)
            {
                if (array[0] == NAME)
                {
                    string[] targettedArray = array[1].Split(',');
                    // Exactly five comma-separated values are required. A number that fails to
                    // parse throws from int.Parse or float.Parse itself, not with the message
                    // below.
                    if (targettedArray.Length == 5)
                    {
                        var decimalPlaces = int.Parse(targettedArray[0]);
                        var minData = int.Parse(targettedArray[1]);
                        var maxData = int.Parse(targettedArray[2]);
                        var minRange = float.Parse(targettedArray[3]);
                        var maxRange = float.Parse(targettedArray[4]);
                        return new LinearConverter(decimalPlaces, minData, maxData, minRange, maxRange);
                    }
                }
            }
            throw new FormatException("Failed to parse '" + value + "' as LinearConverter");
        }

        private void ValidateShortValue(IParam param, int value)
        {
            // Uses the shifted limits, so the accepted raw range widens as BitShift grows.
            if (value > CalculatedMaxData || value < CalculatedMinData) throw new SolmetorParamException(ParameterCode.InvalidValue, param.Name, Description);
        }

        private void ValidateFloatValue(IParam param, float value)
        {
            if (value > MaxRange || value < MinRange) throw new SolmetorParamException(ParameterCode.InvalidValue, param.Name, Description);
        }
    }
}
