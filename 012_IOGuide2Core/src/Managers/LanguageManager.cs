/*
 * Manages UI and message translations. The constructor installs an en-US default from embedded
 * JSON resources, LoadAvaliableLanguages adds languages from localization subfolders, and Load
 * picks the language named in the settings and applies its culture to threads and WPF. The current
 * language's UI and Message converters then serve text lookups, including localized enum names,
 * validation flags sorted by level, and manual hyperlink attributes matched to the language name.
 * LoadAvaliableLanguages must run before Load; otherwise only the default exists, and a saved
 * non-default language is replaced by en-US.
 */
using CommonServiceLocator;
using CommunityToolkit.Mvvm.ComponentModel;
using IOGuide2.AppResources;
using IOGuide2.Core.Attributes;
using IOGuide2.Core.Extensions;
using IOGuide2.Core.Localizes;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using IOGuide2.Core.Utilities;

namespace IOGuide2.Core.Managers
{
    public class LanguageManager : SingletonBase<LanguageManager>, ILoadableManager
    {
        /// <summary>
        /// Keyed by culture name, such as en-US; the constructor adds the default language first.
        /// </summary>
        public Dictionary<string, Language> AvaliableLanguages { get; } = new Dictionary<string, Language>();

        public LocalizeConverter UI => CurrentLanguage?.UI;

        public LocalizeConverter Message => CurrentLanguage?.Message;

        public string LanguageName => CurrentLanguage?.CultureInfo.Name;

        public string LanguageCode => CurrentLanguage?.CultureInfo.TwoLetterISOLanguageName;

        public Language DefaultLanguage { get; }

        public Language CurrentLanguage { get; private set; }

        private LanguageManager() 
        {
            try
            {
                var uiJObject = JObject.Parse(GetResources("IOGuide2.Core.Resources.UI.json"));
                var msgJObject = JObject.Parse(GetResources("IOGuide2.Core.Resources.Message.json"));
                DefaultLanguage = new Language(new CultureInfo("en-US"), uiJObject, msgJObject);
                AvaliableLanguages.Add(DefaultLanguage.CultureInfo.Name, DefaultLanguage);
                CurrentLanguage = DefaultLanguage;
            }
            catch (Exception ex)
            {
                // On failure, DefaultLanguage and CurrentLanguage stay null, so UI and Message
                // return null.
                AppResource.CriticalError("Failed to load default language.", ex);
            }
        }

        private string GetResources(string resourceName)
        {
            // Resource names are the namespace-qualified names of files embedded in this assembly.
            using (var resource = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            {
                using (var resourceReader = new StreamReader(resource))
                {
                    return resourceReader.ReadToEnd();
                }
            }
        }

        public void Load()
        {
            UpdateLanguage();
        }

        public void LoadAvaliableLanguages(ILogService logService)
        {
            try
            {
                var dirs = Directory.GetDirectories(PathUtility.LocalizationDirectory);
                var allCultures = CultureInfo.GetCultures(CultureTypes.AllCultures);
                foreach (var dir in dirs)
                {
                    var dirInfo = new DirectoryInfo(dir);
                    // Only folders named exactly after a known culture are loaded; other folders
                    // are ignored without logging.
                    var culture = allCultures.FirstOrDefault(x => x.Name.Equals(dirInfo.Name));
                    if (culture is not null)
                    {
                        try
                        {
                            var uiJObject = JObject.Parse(File.ReadAllText(Path.Combine(dir, "UI.json")));
                            var msgJObject = JObject.Parse(File.ReadAllText(Path.Combine(dir, "Message.json")));
                            // Dictionary.Add throws for a duplicate name, so an en-US folder
                            // clashes with the built-in default and is logged as ImportFailed,
                            // like a missing or malformed file.
                            AvaliableLanguages.Add(culture.Name, new Language(culture, uiJObject, msgJObject));
                        }
                        catch (Exception ex)
                        {
                            logService?.AddLogWithException(LanguageManagerCode.ImportFailed, ex, culture.Name, dir);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logService?.AddLogWithException(LanguageManagerCode.LoadFailed, ex);
            }
        }

        private void UpdateLanguage()
        {
            var settings = ServiceLocator.Current.GetInstance<ISettingsService>();
            try
            {
                var langName = settings.Settings.Language;
                // An unknown or null language name throws here and falls through to en-US, which
                // is also written back to the settings.
                CurrentLanguage = AvaliableLanguages[langName];
            }
            catch
            {
                settings.Settings.Language = "en-US";
                CurrentLanguage = DefaultLanguage;
            }

            CurrentLanguageUpdate();
        }

        private void CurrentLanguageUpdate()
        {
            try
            {
                EnableLogProperty.UpdateLanguage(CurrentLanguage);
                DisplayModeProperty.UpdateLanguage(CurrentLanguage);
                // Sets the culture both for the current thread and as the default for new threads,
                // so formatting on worker threads uses the same culture.
                Thread.CurrentThread.CurrentCulture = CurrentLanguage.CultureInfo;
                Thread.CurrentThread.CurrentUICulture = CurrentLanguage.CultureInfo;

                CultureInfo.DefaultThreadCurrentCulture = CurrentLanguage.CultureInfo;
                CultureInfo.DefaultThreadCurrentUICulture = CurrentLanguage.CultureInfo;

                // Changes the default Language of every FrameworkElement so WPF formats bound
                // values with this culture. Any exception in this block is swallowed, leaving the
                // steps before it applied.
                FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CurrentLanguage.CultureInfo.IetfLanguageTag)));
            }
            catch
            {
                
            }
        }

        public string GetTotalIOCurrent(ISolmetorModule module, bool displayName = false)
        {
            var maxStr = UI["Common.Text.Max"];
            // For example, dissipation 120, supply 500 and Max text "Max" give "120mA @5Vdc (Max
            // 500mA @5Vdc)".
            string result = $"{module.TotalPowerDissipation}mA @5Vdc ({maxStr} {module.TotalPowerSupply}mA @5Vdc)";
            if (displayName)
            {
                // Modules other than SolmetorIO show slot 00; slot 3 appends " [03: ModelName~]".
                var slot = (module as SolmetorIO)?.Slot ?? 0;
                result += $" [{slot:D2}: {module.ModelName}~]";
            }
            return result;
        }

        public string GetEnumMessage<T>(LocalizeConverter localizeConverter,T enumValue, string keyPath = null) where T : Enum 
        {
            // The key is TypeName.Member, prefixed by keyPath when given; for example, keyPath
            // Errors gives Errors.TypeName.Member.
            var key = $"{typeof(T).Name}.{enumValue}";
            if (!string.IsNullOrWhiteSpace(keyPath))
                key = string.Join(".", keyPath, key);
            return localizeConverter[key];
        }

        public Dictionary<Enum, string> GetValidationFlags<T>(LocalizeConverter localizeConverter, T validationCode, string keyPath = null) where T : Enum
        {
            Dictionary<Enum, string> flags = new Dictionary<Enum, string>();
            var enumType = typeof(T);
            if (Convert.ToInt32(validationCode) == 0)
            {
                // A zero code yields a single entry holding the zero member's text.
                flags.Add((T)Enum.ToObject(enumType, 0), GetEnumMessage(localizeConverter, validationCode, keyPath));
            }
            else
            {
                foreach (T flag in Enum.GetValues(enumType))
                {
                    // Each set nonzero defined member gets its own key, because ToString of a
                    // combination would contain spaces and not resolve.
                    if (Convert.ToInt32(flag) != 0 && validationCode.HasFlag(flag))
                        flags.Add(flag, GetEnumMessage(localizeConverter, flag, keyPath));
                }
            }
            return flags;
        }

        public Dictionary<Enum, string> GetModuleValidationFlags(Enum enumValue)
        {
            // Stays null for enum types other than the two handled code types, and null is then
            // returned.
            Dictionary<Enum, string> flags = null;    

            if(enumValue is NAValidationCodes naValidationCode)
            {
                flags = GetValidationFlags(Message, naValidationCode);
            }
            else if (enumValue is IOValidationCodes ioValidationCode)
            {
                flags = GetValidationFlags(Message, ioValidationCode);
            }

            // 根據Level順序重新排列
            flags = flags?
                .OrderByDescending(x => x.Key.GetValidationLevel())
                .ToDictionary(x => x.Key, x => x.Value);

            return flags;
        }

        public ManualHyperlinkAttribute GetManualHyperlink(object obj)
        {
            var attrs = obj.GetType().GetCustomAttributes<ManualHyperlinkAttribute>();
            // Picks the attribute whose Language equals the current culture name, or null when
            // none matches.
            return attrs?.FirstOrDefault(x => x.Language == LanguageName);
        }

        public ManualHyperlinkAttribute GetEnumValueManualHyperlink(Enum enumValue)
        {
            // Combined flags values or undefined numbers find no field and return null.
            var field = enumValue.GetType().GetField(enumValue.ToString());
            if (field is not null)
            {
                var attr = field.GetCustomAttributes<ManualHyperlinkAttribute>(false);
                return attr?.FirstOrDefault(x => x.Language == LanguageName);
            }
            return null;
        }
    }
}
