/*
 * Edit wrapper for a MultiModeSize that exposes the mode channel's editable parameter as a child.
 * SetValue copies a changed raw value back to the channel and refreshes.
 */
using Common.SolmetorParam;

namespace IOGuide2.Core.Models
{
    public class MultiModeSizeEditProperty : IODataSizeEditProperty<MultiModeSize>
    {
        public ByteSpecParam ModeParam { get; }

        public MultiModeSizeEditProperty(MultiModeSize multiModeSize) : base(multiModeSize)
        {
            ModeParam = RawValue.ModeChannel.GetEditableProperty(multiModeSize);
            Children.Add(ModeParam);
        }

        public override void SetValue(MultiModeSize multiModeSize)
        {
            // Update runs only when the value differs, so an unchanged mode does not rebuild the
            // image children.
            if (multiModeSize.ModeChannel.RawSize != ModeParam.RawValue)
            {
                multiModeSize.ModeChannel.RawSize = ModeParam.RawValue;
                multiModeSize.Update();
            }
        }
    }
}
