/*
 * Warning-level log switch: hands EnableLogProperty a localized name and description read from
 * LanguageManager's UI table.
 */
using IOGuide2.Core.Managers;

namespace IOGuide2.Core.Models
{
    public class EnableWarnLogProperty : EnableLogProperty
    {
        /// <summary>
        /// Keys are built with nameof, giving
        /// "Model.Settings.LogSetting.LogLevelSettings.Warning.Name" and the same path ending in
        /// "Description"; renaming any of those members changes the key and breaks the lookup.
        /// </summary>
        public EnableWarnLogProperty() : base(LanguageManager.This.UI[
                                                  nameof(UIMessageCode.Model) + "." +
                                                  nameof(UIMessageCode.Settings) + "." +
                                                  nameof(UIMessageCode.LogSetting) + "." +
                                                  nameof(UIMessageCode.LogLevelSettings) + "." +
                                                  nameof(LogLevel.Warning) + "." + nameof(UIMessageCode.Name)],
            LanguageManager.This.UI[
                nameof(UIMessageCode.Model) + "." + nameof(UIMessageCode.Settings) + "." +
                nameof(UIMessageCode.LogSetting) + "." + nameof(UIMessageCode.LogLevelSettings) + "." +
                nameof(LogLevel.Warning) + "." + nameof(UIMessageCode.Description)])
        {
        }
    }
}
