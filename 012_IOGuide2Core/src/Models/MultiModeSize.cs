/*
 * Models an IO with fixed input and output lengths whose contents depend on a mode read from one
 * channel. That channel's current size serves as the variable size for both directions. Image
 * children are shown only when their variable size equals the mode exactly, not when it merely
 * fits. Init binds the channel before the base refresh, and the mode's raw value is saved under
 * "MultiModeSize".
 */
using Common.SolmetorParam;
using IOGuide2.Core.Extensions;
using IOGuide2.Core.Managers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.ComponentModel;

namespace IOGuide2.Core.Models
{
    public class MultiModeSize : VariableSizeBase
    {
        /// <summary>
        /// Shows the mode parameter's enum entry text. This is null when the channel has no
        /// parameter or the parameter has no current entry.
        /// </summary>
        public override string Description => ModeChannel.SizeEnumValue;
        public override byte InputVariableSize => ModeChannel.CurrentSize;
        public override byte OutputVariableSize => ModeChannel.CurrentSize;
        public override byte InputLength => Input;
        public override byte OutputLength => Output;
        public override byte InputMaxSize => Input;
        public override byte OutputMaxSize => Output;

        public byte Input { get; }
        public byte Output { get; }
        public byte MinMode { get; }
        public byte MaxMode { get; }
        [JsonIgnore]
        public Channel ModeChannel { get; }

        public MultiModeSize(byte input, byte output, byte minMode, byte maxMode, int modeParamIndex)
        {
            Input = input;
            Output = output;
            MinMode = minMode;
            MaxMode = maxMode;
            ModeChannel = new Channel(minMode, maxMode, modeParamIndex);
        }

        public override void Init()
        {
            // This must come before base.Init, whose Update reads ModeChannel.CurrentSize.
            ModeChannel.Init(this);
            base.Init();
        }

        public override void Read(JObject jObject, JsonReader reader)
        {
            // Only the raw value is set, and no Update happens here.
            ModeChannel.RawSize = jObject["MultiModeSize"].Value<byte>();
        }

        public override void Write(JsonWriter writer)
        {
            writer.WritePropertyName("MultiModeSize");
            writer.WriteValue(ModeChannel.RawSize);
        }

        public override IIODataSizeEditProperty GetEditProperty()
        {
            return new MultiModeSizeEditProperty(this);
        }

        protected override bool IsVisibleChildren(IParam param, int size)
        {
            var variableSize = param.GetVariableSize();
            // Unlike the base rule of size at most the limit, this needs an exact match. With mode
            // 3, a child sized 3 shows, one sized 2 is hidden, and one with no variable size
            // always shows.
            return variableSize == null || variableSize.Size == ModeChannel.CurrentSize;
        }

        public override string ToString()
        {
            var bytes = LanguageManager.This?.UI?["Common.Text.Bytes"];
            return $"{LanguageManager.This?.UI?["Common.Text.Input"]} : {Input} {bytes} / {LanguageManager.This?.UI?["Common.Text.Output"]} : {Output} {bytes}";
        }
    }
}
