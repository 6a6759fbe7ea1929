/*
 * Size value for a fixed total in bytes, equal to any other TotalValue with the same Size.
 */
using IOGuide2.Core.Managers;

namespace IOGuide2.Core.Models
{
  public class TotalValue : SizeValue
  {
    public override string Description => $"{Size}";

    public TotalValue(int size) : base(size)
    {
    }

    public override bool Equals(object obj)
    {
      // Instances of subclasses also compare by Size, because the check uses as rather than an
      // exact type match.
      var value = obj as TotalValue;
      return value != null &&
             Size == value.Size;
    }

    public override int GetHashCode()
    {
      return -1628373540 + Size.GetHashCode();
    }

    public override string ToString()
    {
      return $"{Size} {LanguageManager.This.UI["Common.Text.Bytes"]}";
    }
  }
}
