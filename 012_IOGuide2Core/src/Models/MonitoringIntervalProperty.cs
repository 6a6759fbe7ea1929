/*
 * Editable millisecond interval setting whose bounds, default and unit are public constants.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.Validators;
using IOGuide2.Core.Managers;

namespace IOGuide2.Core.Models;

public class MonitoringIntervalProperty : IntSpecParam
{
    public const int MinValue = 50;
    public const int MaxValue = 10000;

    public const int DefaultValue = 500;
    public const string Unit = "ms";

    /// <summary>
    /// Built once from the constants, so its description reads "50ms ~ 10000ms".
    /// </summary>
    private static readonly IntRangeValidator s_validator = new IntRangeValidator(MinValue, MaxValue, $"{MinValue}{Unit} ~ {MaxValue}{Unit}");

    /// <summary>
    /// A passed value is not checked here; it only gets the validator attached.
    /// </summary>
    public MonitoringIntervalProperty(int value = DefaultValue) : base(SingletonBase<LanguageManager>.This.UI["Model.Project.Property.MonitoringInterval.Name"], value)
    {
        ValueUnit = Unit;
        IsEditable = true;
        Description = SingletonBase<LanguageManager>.This.UI["Model.Project.Property.MonitoringInterval.Description"];
        Validator = s_validator;
    }
}
