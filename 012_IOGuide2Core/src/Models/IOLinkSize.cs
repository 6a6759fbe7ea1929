/*
 * Models a variable-size IO made of a fixed communication-format header plus a payload whose sizes
 * come from three channels bound to parameters by index. A nonzero size-mode value sets both
 * payload sizes. Otherwise the separate input and output channels apply, and when both are zero
 * the configured defaults are used. Max sizes are the header plus the larger of IOLinkMax and
 * MaxVariableSize. Init binds the channels before the base refresh, and Read and Write keep the
 * raw values in an "IOLinkSize" JSON object.
 */
using Common.SolmetorParam;
using IOGuide2.Core.Extensions;
using IOGuide2.Core.Managers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace IOGuide2.Core.Models
{
    public class IOLinkSize : VariableSizeBase
    {
        public override string Description => $"{@"IN"}:{InputLength}/{@"OUT"}:{OutputLength}";
        public override byte InputVariableSize => IOLinkInputSize;
        public override byte OutputVariableSize => IOLinkOutputSize;
        /// <summary>
        /// The sum is cast back to byte, so totals over 255 wrap. For example, header 2 with
        /// payload 32 gives 34.
        /// </summary>
        public override byte InputLength => (byte)(CommFormatSize + IOLinkInputSize);
        public override byte OutputLength => (byte)(CommFormatSize + IOLinkOutputSize);
        public override byte InputMaxSize => (byte)(CommFormatSize + GetMaxSize());
        public override byte OutputMaxSize => (byte)(CommFormatSize + GetMaxSize());

        public byte IOLinkMin { get; }
        public byte IOLinkMax { get; }

        public byte CommFormatSize { get; }
        public byte MaxVariableSize { get; }
        public byte DefaultInputSize { get; }
        public byte DefaultOutputSize { get; }
        public int SizeModeParamIndex { get; }
        public int InputSizeParamIndex { get; }
        public int OutputSizeParamIndex { get; }


        [JsonIgnore]
        public byte InputSize => InputChannel.CurrentSize;
        [JsonIgnore]
        public byte OutputSize => OutputChannel.CurrentSize;
        [JsonIgnore]
        public byte SizeMode => SizeModeChannel.CurrentSize;
        [JsonIgnore]
        public byte IOLinkInputSize
        {
            get
            {
                // With mode 0, input 0 and output 0, this falls back to DefaultInputSize. Mode 0
                // with input 8 gives 8. Mode 16 gives 16 regardless of the other two channels.
                if (SizeMode != 0)
                {
                    return SizeMode;
                }
                else if (InputSize == 0 && OutputSize == 0)
                {
                    return DefaultInputSize;
                }
                else return InputSize;
            }
        }
        [JsonIgnore]
        public byte IOLinkOutputSize
        {
            get
            {
                if (SizeMode != 0)
                {
                    return SizeMode;
                }
                else if (InputSize == 0 && OutputSize == 0)
                {
                    return DefaultOutputSize;
                }
                else return OutputSize;
            }
        }
        [JsonIgnore]
        public Channel InputChannel { get; }
        [JsonIgnore]
        public Channel OutputChannel { get; }
        [JsonIgnore]
        public Channel SizeModeChannel { get; }

        public IOLinkSize(byte commFormatSize, byte maxVariableSize, byte ioLinkMin, byte ioLinkMax, byte defaultInputSize, byte defaultOutputSize, int sizeModeParamIndex, int inputSizeParamIndex, int outputSizeParamIndex)
        {
            CommFormatSize = commFormatSize;
            MaxVariableSize = maxVariableSize;
            IOLinkMin = ioLinkMin;
            IOLinkMax = ioLinkMax;
            DefaultInputSize = defaultInputSize;
            DefaultOutputSize = defaultOutputSize;
            SizeModeParamIndex = sizeModeParamIndex;
            InputSizeParamIndex = inputSizeParamIndex;
            OutputSizeParamIndex = outputSizeParamIndex;
            InputChannel = new Channel(IOLinkMin, IOLinkMax, InputSizeParamIndex);
            OutputChannel = new Channel(IOLinkMin, IOLinkMax, OutputSizeParamIndex);
            // Min 0 and Max 255 span every byte value, so the bounds place no limit on the mode
            // value.
            SizeModeChannel = new Channel(0, 255, SizeModeParamIndex);
        }

        /// <summary>
        /// Input and output share this max, so both images are sized alike. For example, IOLinkMax
        /// 32 and MaxVariableSize 24 give 32.
        /// </summary>
        private byte GetMaxSize() => Math.Max(IOLinkMax, MaxVariableSize);

        public override void Init()
        {
            InputChannel.Init(this);
            OutputChannel.Init(this);
            SizeModeChannel.Init(this);
            // The channels are initialised first because base Init calls Update, which reads the
            // sizes through these channels.
            base.Init();
        }

        public override void Read(JObject jObject, JsonReader reader)
        {
            var jIOLinkSize = jObject["IOLinkSize"];
            // A missing "IOLinkSize" object or property makes this fail. Only raw values are set
            // here, and no Update follows.
            InputChannel.RawSize = jIOLinkSize["InputSize"].Value<byte>();
            OutputChannel.RawSize = jIOLinkSize["OutputSize"].Value<byte>();
            SizeModeChannel.RawSize = jIOLinkSize["SizeMode"].Value<byte>();
        }

        public override void Write(JsonWriter writer)
        {
            // These property names must match the ones Read looks up.
            writer.WritePropertyName("IOLinkSize");
            writer.WriteStartObject();
            writer.WritePropertyName("InputSize");
            writer.WriteValue(InputChannel.RawSize);
            writer.WritePropertyName("OutputSize");
            writer.WriteValue(OutputChannel.RawSize);
            writer.WritePropertyName("SizeMode");
            writer.WriteValue(SizeModeChannel.RawSize);
            writer.WriteEndObject();
        }

        public override IIODataSizeEditProperty GetEditProperty()
        {
            return new IOLinkSizeEditProperty(this);
        }

        public override string ToString()
        {
            // Formats the static configuration values, not the current sizes.
            var stringFormat = LanguageManager.This.UI?.Format("Model.IODataSize.IOLinkSize.StringFormat", CommFormatSize, IOLinkMin, IOLinkMax, MaxVariableSize);
            return $"{stringFormat} {LanguageManager.This?.UI["Common.Text.Bytes"]}";
        }
    }
}
