/*
 * Holds an ordered pair of floats and converts it to and from text in the form "min~max". JSON
 * conversion goes through FloatRangeJsonConverter.
 */
using IOGuide2.AppResources;
using IOGuide2.Core.Managers;
using Newtonsoft.Json;
using System;

namespace IOGuide2.Core.Models
{
    [JsonConverter(typeof(FloatRangeJsonConverter))]
    public class FloatRange
    {
        #region â— Properties â—

        public float Min { get; }
        public float Max { get; }

        #endregion

        #region â— Constructors â—

        public FloatRange(float min, float max)
        {
            // Min equal to Max is allowed; only a reversed pair is rejected.
            if (min > max) throw new InvalidOperationException();

            this.Min = min;
            this.Max = max;
        }

        #endregion

        #region â— Methods â—

        public override string ToString() => $"{Min}~{Max}";
        /// <summary>
        /// Splits on every "~" and accepts exactly two parts. "1.5~3" gives Min 1.5 and Max 3,
        /// while "1~2~3" or "5" throws FormatException. Each part goes through float.Parse, so
        /// parsing uses the current culture, as ToString does. "3~1" parses but is then rejected by
        /// the constructor.
        /// </summary>
        public static FloatRange Parse(string value)
        {
            if (string.IsNullOrEmpty(value)) throw new ArgumentNullException(nameof(value));
            const string delimiter = "~";
            string[] texts = value.Split(new[] { delimiter }, StringSplitOptions.None);
            if (texts.Length == 2)
            {
                float min = float.Parse(texts[0]);
                float max = float.Parse(texts[1]);
                return new FloatRange(min, max);
            }
            else
            {
                throw new FormatException($"Failed to parse '{value}' as {nameof(FloatRange)}");
            }
        }
        #endregion
    }
}
