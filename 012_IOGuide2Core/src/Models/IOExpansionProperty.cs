/*
 * Two integer parameters for a network adapter, the expansion maximum and the current for I/O.
 * Each takes its label from a Model.NA.Property key and shows its number with a unit through
 * ValueToUnitStringConverter.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.Converters;
using IOGuide2.Core.Converters;
using IOGuide2.Core.Managers;

namespace IOGuide2.Core.Models
{
    public class MaxExpansionProperty : IntSpecParam
    {
        public MaxExpansionProperty(int maxExpansion) : base(LanguageManager.This.UI[
                nameof(UIMessageCode.Model) + "." + nameof(NA) + "." + nameof(UIMessageCode.Property) + "." +
                nameof(NA.MaxExpansion) + "." + nameof(UIMessageCode.Name)],
            maxExpansion)
        {
            // The unit text is the localized "Common.Text.Slot" entry.
            Converter = new ValueToUnitStringConverter(LanguageManager.This.UI["Common.Text.Slot"], true);
        }
    }

    public class CurrentForIOProperty : IntSpecParam
    {
        public CurrentForIOProperty(int currentForIO) : base(LanguageManager.This.UI[
                nameof(UIMessageCode.Model) + "." + nameof(NA) + "." + nameof(UIMessageCode.Property) + "." +
                nameof(NA.CurrentForIO) + "." + nameof(UIMessageCode.Name)],
            currentForIO)
        {
            // This unit text is a fixed literal and is not localized.
            Converter = new ValueToUnitStringConverter("mA @5Vdc", false);
        }
    }
}
