/*
 * Holds a module's width, height and length, and converts them to and from the "W x H x L" text
 * that DimensionJsonConverter stores.
 */
using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using System;

namespace IOGuide2.Core.Models
{
    /// <summary>
    /// モジュール外形寸法を格納するクラスです
    /// </summary>
    [JsonConverter(typeof(DimensionJsonConverter))]
    public class Dimension : ObservableObject
    {
        /// <summary>
        /// 文字列表記します
        /// </summary>
        public const string STRING_FORMAT = "{0} x {1} x {2}";

        /// <summary>
        /// 変換フォーマット文字列です
        /// </summary>
        public const string DESCRIPTION_FORMAT = "{0}(W) x {1}(H) x {2}(L) (mm)";

        /// <summary>
        /// モジュール幅を取得します
        /// </summary>
        public float Width { get; }

        /// <summary>
        /// モジュール高さを取得します
        /// </summary>
        public float Height { get; }

        /// <summary>
        /// モジュール奥行きを取得します
        /// </summary>
        public float Length { get; }

        /// <summary>
        /// 寸法情報の説明文を取得します
        /// </summary>
        public string Description => string.Format(DESCRIPTION_FORMAT, Width, Height, Length);

        /// <summary>
        /// Dimensionオブジェクトの新しいインスタンスを初期化します
        /// </summary>
        /// <param name="width">モジュール幅</param>
        /// <param name="height">モジュール高さ</param>
        /// <param name="length">モジュール奥行き</param>
        public Dimension(float width, float height, float length)
        {
            Width = width;
            Height = height;
            Length = length;
        }

        /// <summary>
        /// <see cref="Dimension"/>の文字列表現を返します
        /// </summary>
        public override string ToString()
        {
            // Formats the numbers with the current culture, as Parse reads them, so text
            // round-trips only under the same culture. Description adds units and is not accepted
            // by Parse.
            return string.Format(STRING_FORMAT, Width, Height, Length);
        }

        /// <summary>
        /// 指定した文字列を<see cref="Dimension"/>インスタンスに変換します
        /// </summary>
        /// <param name="value">変換対象文字列</param>
        /// <returns>Dimensionオブジェクト</returns>
        public static Dimension Parse(string value)
        {
            // Empty text also throws ArgumentNullException, not FormatException.
            if (string.IsNullOrEmpty(value)) throw new ArgumentNullException(nameof(value));

            // ToUpper lets a lowercase x act as the separator. For "10 x 20.5 x 30" the parts are
            // "10 ", " 20.5 " and " 30", and float.Parse accepts the surrounding spaces, giving
            // 10, 20.5 and 30.
            var values = value.ToUpper().Trim().Split('X');
            if (values.Length == 3)
            {
                var width = float.Parse(values[0]);
                var height = float.Parse(values[1]);
                var length = float.Parse(values[2]);
                return new Dimension(width, height, length);
            }

            // Two or four parts end here; a non-numeric part throws earlier from float.Parse.
            throw new FormatException($"Failed to parse '{value}' as {nameof(Dimension)}");
        }              
    }
}
