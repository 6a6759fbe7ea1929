/*
 * One-way converter that appends a unit to a value's text, with or without a separating space.
 */
using Common.SolmetorParam.Converters;
using System;

namespace IOGuide2.Core.Models
{
  public class ValueToUnitStringConverter : Common.SolmetorParam.Converters.Converter<object, string>
  {
    public bool Space { get; }
    public string Unit { get; }

    public ValueToUnitStringConverter(string unit, bool space = true)
    {
      Unit = unit;
      Space = space;
    }

    public override string Convert(Common.SolmetorParam.IParam param, object value, object rawValue)
    {
      // Example: value 5 with unit "mA" gives "5 mA", or "5mA" when Space is false.
      if (Space)
        return $"{value} {Unit}";
      else
        return $"{value}{Unit}";
    }

    /// <summary>
    /// The output is for display only; converting back always throws.
    /// </summary>
    public override object ConvertBack(Common.SolmetorParam.IParam param, string value, object rawValue) => throw new InvalidOperationException();
  }
}
