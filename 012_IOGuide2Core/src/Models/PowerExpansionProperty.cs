/*
 * Integer parameter for power expansion shown as "mA @5Vdc", labelled from a literal key; it is
 * hidden when the value is zero or negative.
 */
using IOGuide2.Core.Managers;
using IOGuide2.Core.Converters;
using Common.SolmetorParam.Converters;

namespace IOGuide2.Core.Models
{
    public class PowerExpansionProperty : Common.SolmetorParam.IntSpecParam
    {
        public PowerExpansionProperty(int value) : base(LanguageManager.This.UI["Model.IO.Property.PowerExpansion.Name"], value)
        {
            Converter = new ValueToUnitStringConverter("mA @5Vdc", false);
            IsVisible = value > 0;
        }
    }
}
