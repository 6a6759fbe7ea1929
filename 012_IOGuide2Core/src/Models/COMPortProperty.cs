/*
 * Defines an editable integer property for a serial port number that starts at 1 and is checked by
 * one validator shared by all instances.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.Validators;
using IOGuide2.Core.Managers;

namespace IOGuide2.Core.Models;

public class COMPortProperty : IntSpecParam
{
    /// <summary>
    /// The bounds are 1 and 256. If the UI table is null, the whole description expression
    /// evaluates to null.
    /// </summary>
    public static readonly IntRangeValidator COMPortValidator = new IntRangeValidator(1, 256, SingletonBase<LanguageManager>.This.UI?["Model.CommBus.RTU.Property.ComPort.Validator.Description"]);

    public COMPortProperty() : base(SingletonBase<LanguageManager>.This.UI?["Model.CommBus.RTU.Property.ComPort.Name"], 1)
    {
        IsEditable = true;
        Validator = COMPortValidator;
    }
}
