/*
 * Defines an editable string setting with a fixed default web address, taking its name and
 * description from the UI table.
 */
using Common.SolmetorParam;
using IOGuide2.Core.Managers;

namespace IOGuide2.Core.Models;

internal class HomepageURLProperty : StringSpecParam
{
    public HomepageURLProperty() : base(SingletonBase<LanguageManager>.This.UI["Model.Settings.HomepageSetting.HomepageURL.Name"], "https://www.vendor.example/")
    {
        IsEditable = true;
        Description = SingletonBase<LanguageManager>.This.UI["Model.Settings.HomepageSetting.HomepageURL.Description"];
    }
}
