/*
 * Looks up the updater's texts by key in the Strings resources, in the language IOGuide2 passed
 * with --CultureName; a text missing in that language falls back to English.
 */
using System.Globalization;
using System.Resources;

namespace AutoUpdater.Client.Managers
{
    public class LocalizationManager
    {
        private readonly ResourceManager _resourceManager = new ResourceManager("AutoUpdater.Client.Resources.Strings", typeof(LocalizationManager).Assembly);

        public static LocalizationManager This { get; } = new LocalizationManager();

        public CultureInfo Culture { get; set; }

        public string this[string key] => _resourceManager.GetString(key, this.Culture);
    }
}
