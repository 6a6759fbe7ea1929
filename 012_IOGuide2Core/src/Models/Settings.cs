/*
 * Application settings grouped into category parameters that a settings editor can walk through
 * Properties. Most public values delegate to the RawValue of a parameter object created in the
 * constructor, so the editor and serialized form share one source. The constructor fills the
 * categories, applies defaults and finally takes the language from the installer's registry entry.
 * Clone produces an independent copy through JsonUtility.DeepCopy.
 */
using System;
using System.Collections.Generic;
using Common.SolmetorParam;
using IOGuide2.Core.Extensions;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Utilities;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace IOGuide2.Core.Models
{
  [JsonObject(IsReference = false)]
  public class Settings
  {
    /// <summary>
    /// Kept outside the parameter tree, so it never appears in Properties.
    /// </summary>
    private int _serialLatency = 0;

    public const int MinSerialLatency = 0;

    public const int MaxSerialLatency = 100;

    public const int DefaultSerialLatency = 0;

    public int SerialLatency
    {
      get => _serialLatency;
      // Every assignment, including deserialized ones, is passed through Clamp with the 0 and 100
      // bounds before it is stored.
      set => _serialLatency = value.Clamp(MinSerialLatency, MaxSerialLatency);
    }

    public string UpdateServerURL { get; set; }

    /// <summary>
    /// Project tab information
    /// </summary>
    private RecentFileCollection _recentFiles;
    public RecentFileCollection RecentFiles
    {
      // Created on first read, so callers never get null, even when a loaded settings file had no
      // such entry.
      get => _recentFiles ??= new RecentFileCollection();
      internal set => _recentFiles = value;
    }

    /// <summary>
    /// Temp Controller tab information
    /// </summary>
    private RecentFileCollection _recentTempControllerFiles;
    public RecentFileCollection RecentTempControllerFiles
    {
      // Kept separately from RecentFiles so the two tabs keep independent lists.
      get => _recentTempControllerFiles ??= new RecentFileCollection();
      internal set => _recentTempControllerFiles = value;
    }

    #region Parameters

    /// <summary>
    /// Top-level categories only; ignored by JSON because the wrapped values are serialized through
    /// the properties below.
    /// </summary>
    [JsonIgnore]
    public IEnumerable<IParam> Properties { get; }

    #region AppSetting

    private readonly CategoryParam _appSettings;

    private readonly LanguageProperty _languageProperty;
    public string Language
    {
      // Reads and writes go straight to the parameter, so editor changes are visible here without
      // copying.
      get => _languageProperty.RawValue;
      set => _languageProperty.RawValue = value;
    }

    private readonly CheckForUpdatesProperty _checkForUpdateProperty;
    public bool CheckForUpdates
    {
      get => _checkForUpdateProperty.RawValue;
      set => _checkForUpdateProperty.RawValue = value;
    }

    private readonly DefaultProjectFolderProperty _defaultProjectFolderProperty;
    public string DefaultProjectFolder
    {
      get => _defaultProjectFolderProperty.RawValue;
      set => _defaultProjectFolderProperty.RawValue = value;
    }

    #endregion

    #region ImageSetting

    private readonly CategoryParam _imageSettings;

    private readonly ShowCautionProperty _showCautionProperty;
    public bool ShowCaution
    {
      get => _showCautionProperty.RawValue;
      set => _showCautionProperty.RawValue = value;
    }

    private readonly CategoryParam _processImageSettings;

    private readonly DisplayModeProperty _displayModeProperty;
    public DisplayMode DisplayMode
    {
      get => _displayModeProperty.RawValue;
      set => _displayModeProperty.RawValue = value;
    }

    #endregion

    #region HomepageSetting

    private readonly CategoryParam _homepageSettings;

    private readonly HomepageURLProperty _homepageURLProperty;
    public string HomepageURL
    {
      get => _homepageURLProperty.RawValue;
      set => _homepageURLProperty.RawValue = value;
    }

    #endregion

    #region LogSetting

    private readonly CategoryParam _logSettings;

    private readonly LogDisplayLimitProperty _logDisplayLimitProperty;
    public int LogDisplayLimit
    {
      get => _logDisplayLimitProperty.RawValue;
      set => _logDisplayLimitProperty.RawValue = value;
    }

    private readonly LogFileRetentionDaysProperty _logFileRetentionDaysProperty;
    public int LogFileRetentionDays
    {
      get => _logFileRetentionDaysProperty.RawValue;
      set => _logFileRetentionDaysProperty.RawValue = value;
    }

    private readonly CategoryParam _logLevelSettings;

    private readonly EnableInfoLogProperty _enableInfoLogProperty;
    public bool EnableInfoLog
    {
      get => _enableInfoLogProperty.RawValue;
      set => _enableInfoLogProperty.RawValue = value;
    }

    private readonly EnableWarnLogProperty _enableWarnLogProperty;
    public bool EnableWarnLog
    {
      get => _enableWarnLogProperty.RawValue;
      set => _enableWarnLogProperty.RawValue = value;
    }

    private readonly EnableErrorLogProperty _enableErrorLogProperty;
    public bool EnableErrorLog
    {
      get => _enableErrorLogProperty.RawValue;
      set => _enableErrorLogProperty.RawValue = value;
    }

    #endregion

    #region Documenation

    private readonly DocumentationCategory _documentation;

    private readonly FontFamilyProperty _fontFamilyProperty;
    public string FontFamily
    {
      get => _fontFamilyProperty.RawValue;
      set => _fontFamilyProperty.RawValue = value;
    }

    #endregion

    #endregion

    /// <summary>
    /// Construct with default values
    /// </summary>
    public Settings()
    {
      // Create parameters
      _appSettings = new CategoryParam(SingletonBase<LanguageManager>.This.UI["Model.Settings.AppSetting.Name"])
      {
        Children =
        {
          (_languageProperty = new LanguageProperty()),
          (_checkForUpdateProperty = new CheckForUpdatesProperty()),
          (_defaultProjectFolderProperty = new DefaultProjectFolderProperty())
        }
      };

      _imageSettings = new CategoryParam(SingletonBase<LanguageManager>.This.UI["Model.Settings.ImageSettings.Name"])
      {
        Children =
        {
          (_showCautionProperty = new ShowCautionProperty())
        }
      };

      _processImageSettings = new CategoryParam(SingletonBase<LanguageManager>.This.UI["Model.Settings.ProcessImageSetting.Name"])
      {
        Children =
        {
          (_displayModeProperty = new DisplayModeProperty())
        }
      };

      _homepageSettings = new CategoryParam(SingletonBase<LanguageManager>.This.UI["Model.Settings.HomepageSetting.Name"])
      {
        Children =
        {
          (_homepageURLProperty = new HomepageURLProperty())
        }
      };

      // Built before the log category because it is nested inside it as a child rather than listed
      // at top level.
      _logLevelSettings = new CategoryParam(SingletonBase<LanguageManager>.This.UI["Model.Settings.LogSetting.LogLevelSettings.Name"])
      {
        Children =
        {
          (_enableInfoLogProperty = new EnableInfoLogProperty()),
          (_enableWarnLogProperty = new EnableWarnLogProperty()),
          (_enableErrorLogProperty = new EnableErrorLogProperty())
        }
      };

      _logSettings = new CategoryParam(SingletonBase<LanguageManager>.This.UI["Model.Settings.LogSetting.Name"])
      {
        Children =
        {
          (_logDisplayLimitProperty = new LogDisplayLimitProperty()),
          (_logFileRetentionDaysProperty = new LogFileRetentionDaysProperty()),
          _logLevelSettings
        }
      };

      _documentation = new DocumentationCategory
      {
        Children =
        {
          (_fontFamilyProperty = new FontFamilyProperty())
        }
      };

      // Six categories; the log-level group is reached only through the log category.
      this.Properties = new IParam[]
      {
        _appSettings,
        _imageSettings,
        _processImageSettings,
        _homepageSettings,
        _logSettings,
        _documentation
      };

      // Update Default Values
      this.SerialLatency = DefaultSerialLatency;

      this.CheckForUpdates = true;

      // Load language setting from registry (Installer Language)
      LoadLanguageFromRegistry();
    }

    /// <summary>
    /// Only members JSON serializes are copied; JsonIgnore'd Properties are left out of the JSON
    /// form.
    /// </summary>
    public Settings Clone() => JsonUtility.DeepCopy(this);

    private void LoadLanguageFromRegistry()
    {
      try
      {
        // Reads from the current user's hive; a missing key leaves the language unchanged.
        using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Evnedor\IOGuide2"))
        {
          if (key != null)
          {
            var languageCodeValue = key.GetValue("Installer Language");
            // A missing or non-numeric value is skipped, keeping the existing language.
            if (languageCodeValue != null && int.TryParse(languageCodeValue.ToString(), out var languageCode))
            {
              // Convert language code (decimal) to culture name
              // Example: 1042 (Korean) -> "ko-KR", 1033 (English) -> "en-US"
              this.Language = new System.Globalization.CultureInfo(languageCode).Name;
            }
          }
        }
      }
      catch
      {
        // If registry read fails, use default language
      }
    }
  }
}
