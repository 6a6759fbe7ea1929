/*
 * Shows a byte value as hex after swapping its words. For input, it parses hex, sizes the bytes to
 * the parameter length and swaps them again.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.Converters;
using Common.SolmetorParam.Utilities;

namespace IOGuide2.Core.Models
{
    /// <summary>
    /// [재사용 클래스] Word Swap을 수행하는 컨버터
    /// </summary>
    public class WordSwapConverter : Converter<byte[], string>
    {
        #region <<< Constants / Etc >>>

        /// <summary>
        /// 이름
        /// </summary>
        public const string NAME = "WordSwap";

        #endregion

        /// <inheritdoc />
        public override string Convert(IParam param, byte[] value)
        {
            value = ParamUtility.WordSwap(value);
            return ParamUtility.ByteArrayToHexString(value);
        }

        /// <inheritdoc />
        public override byte[] ConvertBack(IParam param, string value)
        {
            // The order is parse, resize to param.Length, then swap, which is the reverse of
            // Convert's swap-then-format.
            return ParamUtility.WordSwap(
                ParamUtility.Resize(
                    ParamUtility.HexStringToByteArray(value),
                    param.Length)
                );
        }
    }
}
