/*
 * Variable data size made of several channels; the current size reported by ChannelTable serves as
 * both the input and the output length, and Max is the cap on both. It decides which child
 * parameters are visible and shifts their byte offsets so that channels pack together when earlier
 * ones are shorter than their maximum. It saves each channel's RawSize as a JSON array.
 */
using Common.SolmetorParam;
using IOGuide2.Core.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace IOGuide2.Core.Models
{
  public class MultiChannelSize : VariableSizeBase, IVariableDataSize
  {
    public override string Description => ChannelTable.Description;
    public override byte InputVariableSize => ChannelTable.CurrentSize;
    public override byte OutputVariableSize => ChannelTable.CurrentSize;
    public override byte InputLength => ChannelTable.CurrentSize;
    public override byte OutputLength => ChannelTable.CurrentSize;
    public override byte InputMaxSize => Max;
    public override byte OutputMaxSize => Max;
    public byte Max { get; }
    public ChannelTable ChannelTable { get; }

    public MultiChannelSize(byte max, ChannelTable channelTable)
    {
      Max = max;
      ChannelTable = channelTable ?? throw new ArgumentNullException(nameof(channelTable));
    }

    public override void Init()
    {
      // The channel table is bound to this instance before the base initialization runs.
      ChannelTable.Init(this);
      base.Init();
    }

    protected override bool IsVisibleChildren(Common.SolmetorParam.IParam param, int size)
    {
      // A parameter with a VariableSize is shown only while its size fits its channel's current
      // size: size 4 shows at current 4 and hides at 2. An unknown channel index hides it, and a
      // parameter without a VariableSize always shows.
      if (param.GetVariableSize() is VariableSize vs)
      {
        var channel = ChannelTable.ElementAtOrDefault(vs.Channel);
        if (channel != null)
        {
          return vs.Size <= channel.CurrentSize;
        }
        else
        {
          return false;
        }
      }
      return true;
    }

    protected override void SetByteOffset(Common.SolmetorParam.IParam param)
    {
      if (param.GetVariableSize() is VariableSize vs)
      {
        var channel = ChannelTable.ElementAtOrDefault(vs.Channel);
        if (channel != null)
        {
          // Parameters in the first channel keep their offsets; later channels shift down by the
          // space the earlier channels leave unused.
          if (ChannelTable.IndexOf(channel) > 0)
          {
            int offset = param.GetByteOffset();
            int totalChannelMaxSize = ChannelTable.GetPrevChannelTotalMaxSize(channel);
            int totalChannelCurrentSize = ChannelTable.GetPrevChannelTotalCurrentSize(channel);
            // Example: earlier channels with maximum 8 each and current sizes 4 and 8 give 16 - 12
            // = 4, so offset 20 becomes 16.
            int newOffset = offset - (totalChannelMaxSize - totalChannelCurrentSize);
            // A negative result leaves the stored offset unchanged.
            if (newOffset >= 0)
            {
              param.StructEntryInfo = new Common.SolmetorParam.StructEntryInfos.StructEntryInfo(
                newOffset, param.StructEntryInfo.ByteLength, param.StructEntryInfo.BitMask);
            }
          }
        }
      }
    }

    public override IIODataSizeEditProperty GetEditProperty()
    {
      return new MultiChannelSizeEditProperty(this);
    }

    public override void Read(JObject jObject, JsonReader reader)
    {
      int index = 0;
      // Channels are filled by array position, so the array must follow the table order that Write
      // uses.
      var array = (JArray)jObject["MultiChannelSize"];
      foreach (var item in array)
      {
        ChannelTable[index++].RawSize = (byte)item;
      }
    }

    public override void Write(JsonWriter writer)
    {
      writer.WritePropertyName("MultiChannelSize");
      writer.WriteStartArray();
      foreach (Channel channel in ChannelTable)
      {
        writer.WriteValue(channel.RawSize);
      }
      writer.WriteEndArray();
    }

    public override string ToString()
    {
      return ChannelTable.ToString();
    }
  }
}
