/*
 * Describes an IO whose input and output sizes are fixed, reporting the same value as both current
 * length and max size. It relies on FixedSizeBase for empty init and serialization and a null edit
 * property.
 */
using IOGuide2.Core.Managers;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace IOGuide2.Core.Models
{
    public class FixedSize : FixedSizeBase
    {
        public byte Input { get; }
        public byte Output { get; }
        public override byte InputLength => Input;
        public override byte OutputLength => Output;
        public override byte InputMaxSize => Input;
        public override byte OutputMaxSize => Output;

        public FixedSize(byte input, byte output)
        {
            Input = input;
            Output = output;
        }

        public override string ToString()
        {
            var bytes = LanguageManager.This?.UI?["Common.Text.Bytes"];
            // Text is localized through LanguageManager. When it or its UI is null, the labels and
            // unit are empty but the numbers still print.
            return $"{LanguageManager.This?.UI?["Common.Text.Input"]} : {Input} {bytes} / {LanguageManager.This?.UI?["Common.Text.Output"]} : {Output} {bytes}";
        }
    }
}
