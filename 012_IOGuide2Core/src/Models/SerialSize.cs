/*
 * Models a serial IO where one channel sets the same current length for input and output, bounded
 * by Min and Max, with images sized to Max. With more than one channel, the total is split evenly.
 * SetByteOffset then moves each image parameter from its place at max size to the current
 * per-channel stride. Init binds the channel before the base refresh, and the raw size is saved
 * under "SerialSize".
 */
using Common.SolmetorParam;
using IOGuide2.Core.Extensions;
using IOGuide2.Core.Managers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IOGuide2.Core.Models
{
    public class SerialSize : VariableSizeBase
    {
        public override string Description => $"{SerialChannel.CurrentSize} {LanguageManager.This?.UI?["Common.Text.Bytes"]}";

        public override byte InputVariableSize => SerialChannel.CurrentSize;
        public override byte OutputVariableSize => SerialChannel.CurrentSize;
        public override byte InputLength => SerialChannel.CurrentSize;
        public override byte OutputLength => SerialChannel.CurrentSize;
        public override byte InputMaxSize => Max;
        public override byte OutputMaxSize => Max;

        public byte Min { get; }
        public byte Max { get; }
        public byte Channels { get; }
        public int SizeParamIndex { get; }
        [JsonIgnore]
        public Channel SerialChannel { get; }
        [JsonIgnore]
        public byte ChannelSize => Channels > 1 ? (byte)(SerialChannel.CurrentSize /Channels): SerialChannel.CurrentSize;
        [JsonIgnore]
        public byte MaxChannelSize => Channels > 1 ? (byte)(Max / Channels): Max;

        public SerialSize(byte min, byte max, byte channels, int sizeParamIndex)
        {
            Min = min;
            Max = max;
            Channels = channels;
            SizeParamIndex = sizeParamIndex;
            SerialChannel = new Channel(Min, Max, SizeParamIndex);
        }

        public override void Init()
        {
            SerialChannel.Init(this);
            base.Init();
        }

        public override void Read(JObject jObject, JsonReader reader)
        {
            SerialChannel.RawSize = jObject["SerialSize"].Value<byte>();
        }

        public override void Write(JsonWriter writer)
        {
            writer.WritePropertyName("SerialSize");
            writer.WriteValue(SerialChannel.RawSize);
        }

        public override IIODataSizeEditProperty GetEditProperty()
        {
            return new SerialSizeEditProperty(this);
        }

        protected override void SetByteOffset(IParam param)
        {
            if (Channels > 1 && param.StructEntryInfo != null)
            {
                // Splits the offset into a channel index and a position within that channel, then
                // places it at the current per-channel stride. Example: Max 64 over 4 channels
                // gives a stride of 16, and a current size of 32 gives 8. An entry at 35 is
                // channel 2, position 3, and moves to 2*8+3 = 19.
                var entryOffset = param.GetByteOffset() / MaxChannelSize;
                var newByteOffset = entryOffset * ChannelSize + param.GetByteOffset() % MaxChannelSize;
                // A new StructEntryInfo is built rather than changing the offset in place, keeping
                // the original length and bit mask.
                param.StructEntryInfo = new Common.SolmetorParam.StructEntryInfos.StructEntryInfo(newByteOffset, param.StructEntryInfo.ByteLength, param.StructEntryInfo.BitMask);
            }
        }

        public override string ToString()
        {
            return $"{Min} ~ {Max} {LanguageManager.This?.UI["Common.Text.Bytes"]}";
        }
    }
}
