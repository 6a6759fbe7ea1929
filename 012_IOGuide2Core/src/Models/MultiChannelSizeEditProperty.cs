/*
 * Edit property for a MultiChannelSize that exposes one byte parameter per channel as its
 * children.
 */
using Common.SolmetorParam;

namespace IOGuide2.Core.Models
{
  public class MultiChannelSizeEditProperty : IODataSizeEditProperty<MultiChannelSize>
  {
    public ByteSpecParam[] ChannelSizeParams { get; }

    public MultiChannelSizeEditProperty(MultiChannelSize multiChannelSize) : base(multiChannelSize)
    {
      ChannelSizeParams = RawValue.ChannelTable.GetChannelEditableProperties(multiChannelSize);
      foreach (ByteSpecParam channelSize in ChannelSizeParams)
      {
        Children.Add(channelSize);
      }
    }

    public override void SetValue(MultiChannelSize multiChannelSize)
    {
      bool isChanged = false;
      ChannelTable channelTable = multiChannelSize.ChannelTable;
      // Copies edited values back by index into the given object's channels, which pair with the
      // parameters built from the table in the same order.
      for (int i = 0; i < ChannelSizeParams.Length; i++)
      {
        if (channelTable[i].RawSize != ChannelSizeParams[i].RawValue)
        {
          channelTable[i].RawSize = ChannelSizeParams[i].RawValue;
          isChanged = true;
        }
      }

      // Update runs once, and only when at least one channel actually changed.
      if (isChanged)
      {
        multiChannelSize.Update();
      }
    }
  }
}
