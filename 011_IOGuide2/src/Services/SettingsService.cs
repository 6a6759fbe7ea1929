/*
 * Holds the application settings, reads and writes them as a JSON file, and sends a
 * SettingsUpdateMessage through the default messenger whenever the Settings property changes. The
 * service subscribes to that message itself, so each change made through Load or Update also
 * pushes the display mode to DisplayModeManager. Settings stays null until Load runs.
 */
namespace IOGuide2.Services;

using IOGuide2.Core.Models;
using IOGuide2.AutoUpdater.Common.Utilities;
using Core.Utilities;
using Core.Services;
using Messages;
using Models;
using Core.Managers;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

public class SettingsService : ObservableObject, ISettingsService, ILoadableService
{
  private Settings _settings;

  public Settings Settings
  {
    get => _settings;
    private set
    {
      // Set returns false when the new value equals the current one, so assigning the same
      // instance sends no message.
      if (Set(ref _settings, value))
        Messenger.Default.Send(new SettingsUpdateMessage(Settings));
    }
  }

  public SettingsService()
  {
    // With keepTargetAlive false, the messenger does not keep this service alive through the
    // registration.
    Messenger.Default.Register<SettingsUpdateMessage>(this, OnSettingsUpdateReceived, keepTargetAlive: false);
  }

  public void Load()
  {
    try
    {
      if (File.Exists(PathUtility.SettingsFilePath))
      {
        var json = File.ReadAllText(PathUtility.SettingsFilePath);
        Settings = JsonUtility.DeserializeObject<Settings>(json);
      }
    }
    catch (Exception e)
    {
      LogService.This.AddLogWithException(AppCode.SettingsLoadFailed, e);
    }

    // A missing or unreadable file, or JSON that deserializes to null, leaves the defaults in
    // place, so Settings is non-null after Load.
    if (Settings == null)
      Settings = new();

    // The serial latency is copied into the static SerialClient only here; Update does not change
    // it.
    SerialClient.SerialLatency = this.Settings.SerialLatency;
  }

  public void Save()
  {
    try
    {
      var json = JsonUtility.SerializeObject(Settings, Newtonsoft.Json.Formatting.Indented);
      // Creates the settings folder when it is missing, so the first save does not fail.
      DirectoryUtility.EnsureFileDirectoryExists(PathUtility.SettingsFilePath, false);
      File.WriteAllText(PathUtility.SettingsFilePath, json);
    }
    catch (Exception e)
    {
      LogService.This.AddLogWithException(AppCode.SettingsSaveFailed, e);
    }
  }

  public void Update(Settings settings)
  {
    // A null argument is ignored and the current settings are kept.
    if (settings != null)
      Settings = settings;
  }

  private void OnSettingsUpdateReceived(SettingsUpdateMessage message)
  {
    DisplayModeManager.This.DisplayMode = message.Settings.DisplayMode;
  }
}
