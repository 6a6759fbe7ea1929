/*
 * Input and output process-image parameters, each sized from the I/O module's data-size info. The
 * output image can reset its editable children to their defaults and announce both value sets.
 */
using System.Linq;
using Common.SolmetorParam;
using IOGuide2.Core.Extensions;
using IOGuide2.Core.Managers;

namespace IOGuide2.Core.Models
{
  public class InputImage : IOImage
  {
    public const string CHANNEL_TYPE = "IN";

    /// <summary>
    /// Falls back to 0 bytes when the module reports no data size.
    /// </summary>
    public override byte ImageLength => IO.IODataSize?.InputLength ?? 0;

    public override string DisplayName => $"{this.Name} ({IO?.IODataSize?.InputLength} {SingletonBase<LanguageManager>.This.UI?["Common.Text.Bytes"]})";

    public InputImage(byte[] defaultValue) : base(SingletonBase<LanguageManager>.This?.UI?["Model.IO.Property.InputImage.Name"], defaultValue, false, CHANNEL_TYPE) { }
  }

  public class OutputImage : IOImage
  {
    public const string CHANNEL_TYPE = "OUT";

    public override byte ImageLength => IO.IODataSize?.OutputLength ?? 0;

    public override string DisplayName => $"{this.Name} ({IO?.IODataSize?.OutputLength} {SingletonBase<LanguageManager>.This.UI?["Common.Text.Bytes"]})";

    public OutputImage(byte[] defaultValue) : base(SingletonBase<LanguageManager>.This?.UI?["Model.IO.Property.OutputImage.Name"], defaultValue, true, CHANNEL_TYPE) { }

    internal void Init()
    {
      // Defaults are written first so both change events report the reset values.
      this.SetDefaultValue();
      this.RaiseOnlineValueChanged();
      this.RaiseProjectValueChanged();
    }

    private void SetDefaultValue()
    {
      // Only editable children are reset; read-only children keep their current project values.
      foreach (var child in this.Children.Cast<ICommParam>())
      {
        if (child.IsEditable)
        {
          child.SetProjectRawValue(child.DefaultValue);
        }
      }
    }
  }
}
