using System;
using Common.SolmetorParam;

namespace IOGuide2.Core.Models
{
    /// <summary>
    /// [유틸리티 클래스] DisplayModeConverter(Int32)를 상속하여 Converted값을 제공하는 클래스
    /// </summary>
    public class Int32ResolutionConverter : DisplayModeConverter<int>
    {
        #region <<< Constants / Etc >>>

        /// <summary>
        /// 이름
        /// </summary>
        public const string NAME = "Int32Resolution";

        #endregion

        #region <<< Properties >>>

        /// <summary>
        /// 변환값(10진수)에 대한 표시 형식 설명을 가져옵니다.
        /// </summary>
        public override string ConvertedDescription => "";

        /// <summary>
        /// 원본값(10진수)에 대한 표시 형식 설명을 가져옵니다.
        /// </summary>
        public override string DecimalDescription => "";

        /// <summary>
        /// 원본값(16진수)에 대한 표시 형식 설명을 가져옵니다.
        /// </summary>
        public override string HexaDescription => "";

        /// <summary>
        /// 10진수 변환시 표시될 소주점 이하 자리수을 가져옵니다.
        /// </summary>
        public int DecimalPlaces { get; }

        /// <summary>
        /// 해상도를 가져옵니다.
        /// </summary>
        public float Resolution { get; }

        #endregion

        #region <<< Constructors >>>

        /// <summary>
        /// Int32ResolutionConverter 클래스의 새 인스턴스를 초기화합니다.
        /// </summary>
        /// <param name="decimalPlaces">10진수 변환시 표시될 소주점 이하 자리수</param>
        /// <param name="resolution">해상도</param>
        public Int32ResolutionConverter(int decimalPlaces, float resolution)
        {
            DecimalPlaces = decimalPlaces;
            Resolution = resolution;
        }

        #endregion

        #region <<< DecimalValue Convert >>>

        /// <summary>
        /// 16진수 변환
        /// </summary>
        /// <param name="param">파라메터 정보</param>
        /// <param name="value">원본</param>
        /// <returns>16진수</returns>
        public override string HexConvert(IParam param, int value) => string.Format("{0}{1:X8}", "0x", value);

        /// <summary>
        /// 16진수 역변환
        /// </summary>
        /// <param name="param">파라메터 정보</param>
        /// <param name="value">16진수</param>
        /// <returns>원본</returns>
        public override int HexConvertBack(IParam param, string value)
        {
            if (value.ToLower().StartsWith("0x"))
            {
                value = value.Substring(2, value.Length - 2);
            }

            return int.Parse(value, System.Globalization.NumberStyles.HexNumber);
        }

        #endregion

        #region <<< Original Value >>>

        /// <summary>
        /// 10진수 변환
        /// </summary>
        /// <param name="param">파라메터 정보</param>
        /// <param name="value">원본</param>
        /// <returns>10진수</returns>
        public override string DecConvert(IParam param, int value) => value.ToString();

        /// <summary>
        /// 10진수 역변환
        /// </summary>
        /// <param name="param">파라메터 정보</param>
        /// <param name="value">10진수</param>
        /// <returns>원본</returns>
        public override int DecConvertBack(IParam param, string value) => int.Parse(value);

        #endregion

        #region <<< Converted Value >>>

        /// <summary>
        /// 변환값(10진수)변환
        /// </summary>
        /// <param name="param">파라메터 정보</param>
        /// <param name="value">원본</param>
        /// <returns>변환값(10진수)</returns>
        public override string ConvertedConvert(IParam param, int value) => (value * Resolution).ToString(string.Format("F{0}", DecimalPlaces));

        /// <summary>
        /// 변환값(10진수) 역변환
        /// </summary>
        /// <param name="param">파라메터 정보</param>
        /// <param name="value">변환값(10진수)</param>
        /// <returns>원본</returns>
        public override int ConvertedConvertBack(IParam param, string value) => (int)Math.Round(float.Parse(value) / Resolution);

        #endregion

        #region <<< Etc >>>

        /// <summary>
        /// 문자열을 구문 분석하여 Int32ResolutionConverter 객체로 변환합니다.
        /// </summary>
        /// <param name="value">Int32ResolutionConverter 객체로 변환할 문자열</param>
        /// <returns>Int32ResolutionConverter 객체</returns>
        public static Int32ResolutionConverter Parse(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentNullException(nameof(value));
            }

            var arr = value.Trim().Split('(', ')');

            if (arr.Length == 3 && arr[0] == NAME)
            {
                string[] parameters = arr[1].Split(',');

                if (parameters.Length == 2)
                {
                    int decimalPlaces = int.Parse(parameters[0]);
                    float resolution = float.Parse(parameters[1]);

                    return new Int32ResolutionConverter(decimalPlaces, resolution);
                }
            }

            throw new FormatException($"Failed to parse '{value}' as {nameof(Int32ResolutionConverter)}");
        }

        #endregion
    }
}
