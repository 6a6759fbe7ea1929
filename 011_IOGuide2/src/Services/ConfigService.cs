/*
 * Holds the application Config, loads it from and saves it to a JSON file, and broadcasts every
 * replacement through the MVVM Light messenger. The service also listens for its own broadcast and
 * applies the config's display mode to DisplayModeManager. So every assignment of Config, through
 * Load or Update, updates that mode. Load falls back to a new default Config when the file is
 * missing, fails to load or deserializes to null.
 */
using System;
using System.IO;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;

using IOGuide2.AutoUpdater.Common.Utilities;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using IOGuide2.Core.Utilities;
using IOGuide2.Messages;
using IOGuide2.Models;

namespace IOGuide2.Services
{
    public class ConfigService : ObservableObject, IConfigService, ILoadableService
    {
        #region Member Variables
        private Config _config;
        #endregion

        #region Properties
        public Config Config
        {
            get => _config;
            private set
            {
                // A message is sent only when Set reports a change, so assigning an equal value
                // sends nothing.
                if (Set(ref _config, value))
                {
                    Messenger.Default.Send(new ConfigUpdateMessage(Config));
                }
            }
        }
        #endregion

        #region Constructor
        public ConfigService()
        {
            Messenger.Default.Register<ConfigUpdateMessage>(this, OnConfigUpdateReceived);
        }
        #endregion

        #region Public Methods
        public void Load()
        {
            try
            {
                if (File.Exists(PathUtility.ConfigFilePath))
                {
                    string json = File.ReadAllText(PathUtility.ConfigFilePath);

                    Config = JsonUtility.DeserializeObject<Config>(json);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged, not thrown. Config then keeps its earlier value, or becomes
                // the default below if it was never set.
                LogService.This.AddLogWithException(AppCode.ConfigLoadFailed, ex);
            }

            if (Config == null)
            {
                Config = new Config();
            }
        }

        public void Save()
        {
            try
            {
                string json = JsonUtility.SerializeObject(Config, Formatting.Indented);

                // The target directory is ensured before writing.
                DirectoryUtility.EnsureFileDirectoryExists(PathUtility.ConfigFilePath);

                File.WriteAllText(PathUtility.ConfigFilePath, json);
            }
            catch (Exception ex)
            {
                LogService.This.AddLogWithException(AppCode.ConfigSaveFailed, ex);
            }
        }

        public void Update(Config config)
        {
            // A null argument is ignored, and the current Config is kept.
            if (config != null)
            {
                Config = config;
            }
        }
        #endregion

        #region Private Methods
        private void OnConfigUpdateReceived(ConfigUpdateMessage message)
        {
            DisplayModeManager.This.DisplayMode = message.Config.DisplayMode;
        }
        #endregion
    }
}
