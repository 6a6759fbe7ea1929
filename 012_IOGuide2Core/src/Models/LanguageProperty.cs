/*
 * Combo-box setting for the application language, defaulting to "en-US". Its choices are the
 * languages LanguageManager lists as available, each labelled with the culture's display and
 * native names.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.Enumerations;
using Common.SolmetorParam.EnumEntries;
using IOGuide2.Core.Managers;

namespace IOGuide2.Core.Models
{
    public class LanguageProperty : StringSpecParam, IPendingProperty
    {
        /// <summary>
        /// A static initializer runs once per app domain, so the choices are fixed at first use and
        /// LanguageManager.This must already hold its languages by then.
        /// </summary>
        private static readonly EnumSet<string> s_avaliableLanguageEnumSet = GetAvaliableLanguageEnumSet();

        public LanguageProperty() : base(
            LanguageManager.This.UI[nameof(UIMessageCode.Model) + "." + nameof(UIMessageCode.Settings) + "." +
                                    nameof(AppSetting) + "." + nameof(AppSetting.Language) + "." +
                                    nameof(UIMessageCode.Name)], "en-US")
        {
            IsEditable = true;
            EnumSet = s_avaliableLanguageEnumSet;
            Representation = Representation.ComboBox;
            Description = LanguageManager.This.UI[
                nameof(UIMessageCode.Model) + "." + nameof(UIMessageCode.Settings) + "." + nameof(AppSetting) + "." +
                nameof(AppSetting.Language) + "." + nameof(UIMessageCode.Description)];
        }


        private static EnumSet<string> GetAvaliableLanguageEnumSet()
        {
            EnumSet<string> enumSet = new EnumSet<string>();

            foreach (var item in LanguageManager.This.AvaliableLanguages)
            {
                // The key is the language key; the label joins both culture names, for example
                // "German (Germany) - Deutsch (Deutschland)" for de-DE when the display language
                // is English.
                enumSet.Add(item.Key, item.Value.CultureInfo.DisplayName + " - " + item.Value.CultureInfo.NativeName);
            }

            return enumSet;
        }
    }
}
