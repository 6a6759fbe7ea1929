/*
 * Editable integer setting for log file retention in days. It defaults to 7, its validator bounds
 * it between 1 and 100, and it also implements IPendingProperty.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.Validators;
using IOGuide2.Core.Managers;

namespace IOGuide2.Core.Models;

internal class LogFileRetentionDaysProperty : IntSpecParam, IPendingProperty
{
    public LogFileRetentionDaysProperty() : base(SingletonBase<LanguageManager>.This.UI["Model.Settings.LogSetting.LogFileRetentionDays.Name"], 7)
    {
        IsEditable = true;
        Validator = new IntRangeValidator(1, 100, "1 ~ 100");
        Description = SingletonBase<LanguageManager>.This.UI["Model.Settings.LogSetting.LogFileRetentionDays.Description"];
    }
}
