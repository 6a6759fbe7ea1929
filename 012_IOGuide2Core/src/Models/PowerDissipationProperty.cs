/*
 * Integer property for power dissipation, displayed through one shared string converter. The name
 * is null when the language manager or its UI table is missing.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.Converters;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Converters;

namespace IOGuide2.Core.Models;

public class PowerDissipationProperty : IntSpecParam
{
    public PowerDissipationProperty(int value) : base(SingletonBase<LanguageManager>.This?.UI?["Model.NA.Property.PowerDissipation.Name"], value)
    {
        Converter = SingletonConverter<PowerDissipationStringConverter, int, string>.This;
    }
}
