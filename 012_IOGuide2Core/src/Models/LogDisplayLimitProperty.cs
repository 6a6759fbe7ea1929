/*
 * Editable integer setting for a log display limit. It defaults to 500, its validator bounds it
 * between 10 and 10000, and its name and description are localized.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.Validators;
using IOGuide2.Core.Managers;

namespace IOGuide2.Core.Models;

internal class LogDisplayLimitProperty : IntSpecParam
{
    public LogDisplayLimitProperty() : base(SingletonBase<LanguageManager>.This.UI["Model.Settings.LogSetting.LogDisplayLimit.Name"], 500)
    {
        IsEditable = true;
        Validator = new IntRangeValidator(10, 10000, "10 ~ 10000");
        Description = SingletonBase<LanguageManager>.This.UI["Model.Settings.LogSetting.LogDisplayLimit.Description"];
    }
}
