/*
 * Provides edit properties for variable IO data sizes. The constructors build editable byte
 * children from the size's channels, and SetValue copies the children's values back into a size
 * object.
 */
using Common.SolmetorParam;

namespace IOGuide2.Core.Models;

public class IOLinkSizeEditProperty : IODataSizeEditProperty<IOLinkSize>
{
    public ByteSpecParam InputParam { get; }
    public ByteSpecParam OutputParam { get; }
    public ByteSpecParam SizeModeParam { get; }

    public IOLinkSizeEditProperty(IOLinkSize ioLinkSize) : base(ioLinkSize)
    {
        // Each child is created by its channel from the same size object. The children are kept as
        // properties so SetValue can read their current values.
        InputParam = RawValue.InputChannel.GetEditableProperty(ioLinkSize);
        OutputParam = RawValue.OutputChannel.GetEditableProperty(ioLinkSize);
        SizeModeParam = RawValue.SizeModeChannel.GetEditableProperty(ioLinkSize);

        Children.Add(InputParam);
        Children.Add(OutputParam);
        Children.Add(SizeModeParam);
    }

    public override void SetValue(IOLinkSize ioLinkSize)
    {
        // Writes back only when at least one of the three values differs, so Update runs only on a
        // change. When it does, all three values are copied together.
        if (ioLinkSize.InputChannel.RawSize != InputParam.RawValue || ioLinkSize.OutputChannel.RawSize != OutputParam.RawValue ||
            ioLinkSize.SizeModeChannel.RawSize != SizeModeParam.RawValue)
        {
            ioLinkSize.InputChannel.RawSize = InputParam.RawValue;
            ioLinkSize.OutputChannel.RawSize = OutputParam.RawValue;
            ioLinkSize.SizeModeChannel.RawSize = SizeModeParam.RawValue;
            ioLinkSize.Update();
        }
    }
}

public class SerialSizeEditProperty : IODataSizeEditProperty<SerialSize>
{
    public ByteSpecParam SerialSizeParam { get; }

    public SerialSizeEditProperty(SerialSize variableSize) : base(variableSize)
    {
        SerialSizeParam = RawValue.SerialChannel.GetEditableProperty(variableSize);

        Children.Add(SerialSizeParam);
    }

    public override void SetValue(SerialSize serialSize)
    {
        // The same rule applies with one channel: RawSize and Update are touched only when the
        // value differs.
        if (serialSize.SerialChannel.RawSize != SerialSizeParam.RawValue)
        {
            serialSize.SerialChannel.RawSize = SerialSizeParam.RawValue;
            serialSize.Update();
        }
    }
}
