/*
 * Holds application settings as a tree of editable parameter objects, grouped into five top-level
 * categories for a settings view. Typed properties read and write those same objects through
 * RawValue, so an edit in either place shows in the other. The constructor builds the tree with
 * localized category names, turns update checking off, and then takes the language from the
 * installer's registry entry when one is present. Properties is excluded from JSON, so
 * serialization and Clone work through the typed values and the recent-file list.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.Enumerations;
using Common.SolmetorParam.OptionCollections;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Properties;
using IOGuide2.Core.Utilities;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

namespace IOGuide2.Core.Models
{
    /// <summary>
    /// IOGuide2 설정 Entity
    /// </summary>
    [JsonObject(IsReference = false)]
    public class Config
    {
        #region <<< Fields >>>

        /// <summary>
        /// Not readonly; the RecentFiles getter creates it on demand, so a null set through the
        /// internal setter becomes an empty collection on the next read.
        /// </summary>
        private RecentFileCollection _recentFiles;
        private readonly CategoryParam _appSettings;
        private readonly LanguageProperty _languageProperty;
        private readonly CheckForUpdatesProperty _checkForUpdateProperty;
        private readonly DefaultProjectFolderProperty _defaultProjectFolderProperty;

        private readonly CategoryParam _processImageSettings;
        private readonly DisplayModeProperty _displayModeProperty;

        private readonly CategoryParam _homepageSettings;
        private readonly HomepageURLProperty _homepageURLProperty;

        private readonly CategoryParam _logSettings;
        private readonly LogDisplayLimitProperty _logDisplayLimitProperty;
        private readonly LogFileRetentionDaysProperty _logFileRetentionDaysProperty;

        /// <summary>
        /// Added as a child of _logSettings instead of being listed at the top level.
        /// </summary>
        private readonly CategoryParam _logLevelSettings;
        private readonly EnableInfoLogProperty _enableInfoLogProperty;
        private readonly EnableWarnLogProperty _enableWarnLogProperty;
        private readonly EnableErrorLogProperty _enableErrorLogProperty;

        private readonly DocumentationCategory _documentation;
        private readonly FontFamilyProperty _fontFamilyProperty;

        #endregion

        #region <<< Properties >>>

        /// <summary>
        /// 언어
        /// </summary>
        public string Language
        {
            // Each typed property below stores nothing itself and forwards to the RawValue of its
            // parameter object, the same object that appears in Properties.
            get => _languageProperty.RawValue;
            set => _languageProperty.RawValue = value;
        }

        /// <summary>
        /// 전체적으로 표시시키는 형태
        /// </summary>
        public DisplayMode DisplayMode
        {
            get => _displayModeProperty.RawValue;
            set => _displayModeProperty.RawValue = value;
        }

        /// <summary>
        /// 홈 페이지의 주소
        /// </summary>
        public string HomepageURL
        {
            get => _homepageURLProperty.RawValue;
            set => _homepageURLProperty.RawValue = value;
        }

        /// <summary>
        /// 업데이트 체크 사용 여부
        /// </summary>
        public bool CheckForUpdates
        {
            get => _checkForUpdateProperty.RawValue;
            set => _checkForUpdateProperty.RawValue = value;
        }

        /// <summary>
        /// 프로젝트 기본 폴더
        /// </summary>
        public string DefaultProjectFolder
        {
            get => _defaultProjectFolderProperty.RawValue;
            set => _defaultProjectFolderProperty.RawValue = value;
        }

        /// <summary>
        /// 로그 표시 개수 제한
        /// </summary>
        public int LogDisplayLimit
        {
            get => _logDisplayLimitProperty.RawValue;
            set => _logDisplayLimitProperty.RawValue = value;
        }

        /// <summary>
        /// 로그 파일 유지 기간
        /// </summary>
        public int LogFileRetentionDays
        {
            get => _logFileRetentionDaysProperty.RawValue;
            set => _logFileRetentionDaysProperty.RawValue = value;
        }

        /// <summary>
        /// 정보 로그 표시 여부
        /// </summary>
        public bool EnableInfoLog
        {
            get => _enableInfoLogProperty.RawValue;
            set => _enableInfoLogProperty.RawValue = value;
        }

        /// <summary>
        /// 경고 로그 표시 여부
        /// </summary>
        public bool EnableWarnLog
        {
            get => _enableWarnLogProperty.RawValue;
            set => _enableWarnLogProperty.RawValue = value;
        }

        /// <summary>
        /// 오류 로그 표시 여부
        /// </summary>
        public bool EnableErrorLog
        {
            get => _enableErrorLogProperty.RawValue;
            set => _enableErrorLogProperty.RawValue = value;
        }

        /// <summary>
        /// 문서 폰트 Family 이름
        /// </summary>
        public string FontFamily
        {
            get => _fontFamilyProperty.RawValue;
            set => _fontFamilyProperty.RawValue = value;
        }

        /// <summary>
        /// 최근 열기 파일 목록
        /// </summary>
        public RecentFileCollection RecentFiles
        {
            // Creates the collection on the first read, so callers never receive null.
            get => _recentFiles ?? (_recentFiles = new RecentFileCollection());
            internal set => _recentFiles = value;
        }

        /// <summary>
        /// 파라메터 정보 리스트
        /// </summary>
        [JsonIgnore]
        public IEnumerable<IParam> Properties { get; }

        #endregion

        #region <<< Constructors >>>

        /// <summary>
        /// Config 클래스의 인스턴스를 호출합니다.
        /// </summary>
        public Config()
        {
            // Category names come from the language manager singleton, so it must be ready before
            // any Config is constructed; each name is fixed in the language that is current at
            // that moment.
            _appSettings = new CategoryParam(SingletonBase<LanguageManager>.This.UI["Model.Config.AppSetting.Name"]);
            _appSettings.Children.Add(_languageProperty = new LanguageProperty());
            _appSettings.Children.Add(_checkForUpdateProperty = new CheckForUpdatesProperty());
            _appSettings.Children.Add(_defaultProjectFolderProperty = new DefaultProjectFolderProperty());

            _processImageSettings = new CategoryParam(SingletonBase<LanguageManager>.This.UI["Model.Config.ProcessImageSetting.Name"]);
            _processImageSettings.Children.Add(_displayModeProperty = new DisplayModeProperty());

            _homepageSettings = new CategoryParam(SingletonBase<LanguageManager>.This.UI["Model.Config.HomepageSetting.Name"]);
            _homepageSettings.Children.Add(_homepageURLProperty = new HomepageURLProperty());

            // Built before _logSettings because it is added below as that category's last child.
            _logLevelSettings = new CategoryParam(SingletonBase<LanguageManager>.This.UI["Model.Config.LogSetting.LogLevelSettings.Name"]);
            _logLevelSettings.Children.Add(_enableInfoLogProperty = new EnableInfoLogProperty());
            _logLevelSettings.Children.Add(_enableWarnLogProperty = new EnableWarnLogProperty());
            _logLevelSettings.Children.Add(_enableErrorLogProperty = new EnableErrorLogProperty());

            _logSettings = new CategoryParam(SingletonBase<LanguageManager>.This.UI["Model.Config.LogSetting.Name"]);
            _logSettings.Children.Add(_logDisplayLimitProperty = new LogDisplayLimitProperty());
            _logSettings.Children.Add(_logFileRetentionDaysProperty = new LogFileRetentionDaysProperty());
            _logSettings.Children.Add(_logLevelSettings);

            _documentation = new DocumentationCategory();
            _documentation.Children.Add(_fontFamilyProperty = new FontFamilyProperty());

            // The five top-level nodes in display order; the log-level category can be reached
            // only through the log category.
            Properties = new IParam[]
            {
                _appSettings,
                _processImageSettings,
                _homepageSettings,
                _logSettings,
                _documentation
            };

            // Set after the parameters exist, so it overrides whatever default
            // CheckForUpdatesProperty starts with.
            CheckForUpdates = false;
            // Runs last so that a language chosen in the installer overrides the LanguageProperty
            // default; if no usable value is found, the default stays.
            LoadLanguageFromRegistry();
        }

        #endregion

        #region <<< Methods >>>

        /// <summary>
        /// Config를 깊은 복사하여 반환
        /// </summary>
        /// <returns>현재 인스턴스를 복시한 새개체</returns>
        public Config Clone()
        {
            // Deep copy through JsonUtility; only JSON-visible members take part, because
            // Properties is marked JsonIgnore and the parameter objects are reached only through
            // the typed properties.
            return JsonUtility.DeepCopy<Config>(this);
        }

        private void LoadLanguageFromRegistry()
        {
            try
            {
                // Reads from the current user's hive; a missing key leaves the language unchanged.
                using (var subKey = Registry.CurrentUser.OpenSubKey(@"Software\Evnedor\IOGuide2"))
                {
                    if (subKey != null)
                    {
                        object value = subKey.GetValue("Installer Language");

                        // The value is read as a numeric culture identifier, for example 1033
                        // becomes "en-US"; values that are not numbers are ignored.
                        if (value != null && int.TryParse(value.ToString(), out int language))
                        {
                            // An identifier with no matching culture throws, and the empty catch
                            // absorbs the exception, which keeps the default language.
                            Language = new CultureInfo(language).Name;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        #endregion
    }
}
