/*
 * Declares a parameter category titled with a localized name, passing a null string as the base's
 * second argument.
 */
using Common.SolmetorParam;
using IOGuide2.Core.Managers;

namespace IOGuide2.Core.Models;

public class DocumentationCategory : CategoryParam
{
    public DocumentationCategory() : base(SingletonBase<LanguageManager>.This.UI["Model.Settings.DocumentationSetting.Name"], default(string))
    {
    }
}
