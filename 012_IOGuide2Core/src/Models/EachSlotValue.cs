using IOGuide2.Core.Managers;

namespace IOGuide2.Core.Models
{
  /// <summary>
  /// The quantity that is determined by each IO module attached.
  /// </summary>
  public class EachSlotValue : SizeValue
  {
    public const string SUFFIX = "ea";

    public override string Description => $"{Size}{SUFFIX}";

    public EachSlotValue(int size) : base(size)
    {
    }

    public override string ToString()
    {
      return LanguageManager.This.UI?
        .Format("Model.SizeValue.EachSlotValue.Description", Size);
    }
  }
}
