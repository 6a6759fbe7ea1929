/*
 * Holds an inclusive range of node addresses from 1 to 255 and converts it to and from text in the
 * form "min..max". JSON conversion goes through NodeRangeJsonConverter.
 */
using IOGuide2.Core.Managers;
using Newtonsoft.Json;
using System;

namespace IOGuide2.Core.Models
{
    [JsonConverter(typeof(NodeRangeJsonConverter))]
    public class NodeRange
    {
        #region â— Properties â—

        public const byte MIN_NODE_ADDRESS = 1;
        public const byte MAX_NODE_ADDRESS = 255;

        public byte Min { get; }
        public byte Max { get; }

        /// <summary>
        /// Counts both ends. Example: 3..7 gives 5, and the widest range, 1..255, gives 255, which
        /// still fits in a byte.
        /// </summary>
        public byte Length => (byte)(this.Max - this.Min + 1);
        #endregion

        #region â— Constructors â—

        public NodeRange(byte min, byte max)
        {
            ValidateNodeAddress(min);
            ValidateNodeAddress(max);

            if (min > max) throw new InvalidOperationException();
            this.Min = min;
            this.Max = max;
        }

        #endregion

        #region â— Methods â—

        public override string ToString() => $"{this.Min}..{this.Max}";
        /// <summary>
        /// With a byte argument, the only value this rejects is 0. It throws a plain Exception with
        /// a localized message.
        /// </summary>
        public static void ValidateNodeAddress(byte nodeAddress)
        {
            if (nodeAddress < MIN_NODE_ADDRESS || nodeAddress > MAX_NODE_ADDRESS)
            {
                throw new Exception(LanguageManager.This.UI["Model.NodeRange.Message.InvalidNodeAddress"]);
            }
        }

        /// <summary>
        /// Accepts exactly two parts split on "..". "1..10" gives 1 to 10. "0..5" fails address
        /// validation, "300..5" overflows in byte.Parse, "5..1" is rejected by the constructor, and
        /// "1..2..3" throws FormatException.
        /// </summary>
        public static NodeRange Parse(string value)
        {
            if (string.IsNullOrEmpty(value)) throw new ArgumentNullException(nameof(value));
            const string delimiter = "..";
            string[] texts = value.Split(new[] { delimiter }, StringSplitOptions.None);
            if (texts.Length == 2)
            {
                byte min = byte.Parse(texts[0]);
                byte max = byte.Parse(texts[1]);
                return new NodeRange(min, max);
            }
            else
            {
                throw new FormatException($"Failed to parse '{value}' as {nameof(NodeRange)}");
            }
        }
        #endregion
    }
}
