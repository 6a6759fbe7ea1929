/*
 * Checks an update server for version and release-note manifests and, when asked to update, hands
 * control to a separate updater program. Load must run first: it picks the server address from
 * settings, falling back to a built-in default, and creates the client that both retrieve methods
 * use. AutoUpdate copies the updater executable to a temp folder and starts that copy elevated.
 * Its command line carries the current and latest versions, paths, culture and this process's id.
 * The current process is then killed.
 */
using IOGuide2.AutoUpdater.Common;
using IOGuide2.AutoUpdater.Common.Model;
using IOGuide2.Core;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using IOGuide2.Core.Utilities;
using IOGuide2.Managers;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace IOGuide2.Services
{
    public class AutoUpdateService : IAutoUpdateService
    {
        public static readonly string AutoUpdaterExe = "AutoUpdater.exe";
        public static readonly string AutoUpdaterDirectory = "IOGuide2.AutoUpdater";

        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Set by Load and reused both for the client and for the updater's command line.
        /// </summary>
        private string _serverURL;

        private AutoUpdater.Common.Model.AutoUpdateClient _client;

        public AutoUpdateService(ISettingsService settingsService)
        {
            _settingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
        }

        public void Load()
        {
            // Uses OR so TLS 1.2 is added to whatever protocols are already enabled instead of
            // replacing them.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            _serverURL = _settingsService.Settings.UpdateServerURL;
            if (string.IsNullOrWhiteSpace(_serverURL))
            {
                _serverURL = "https://ioguide2-autoupdate.example/";
            }

            _client = new AutoUpdater.Common.Model.AutoUpdateClient(_serverURL);
        }

        public void AutoUpdate(VersionManifest versionManifest)
        {
            // The updater is started from a temp copy, not from the base directory that it is told
            // to update.
            var copiedPath = CopyAutoUpdaterToTemp();
            var process = GetAutoUpdaterProcess(copiedPath, versionManifest);
            process.Start();

            // Kill ends this process without normal shutdown as soon as the updater is launched;
            // the updater is given this process id through the command line.
            Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// True when either installed version is older than the manifest's, e.g. app 2.1 against
        /// manifest 2.2 with equal data versions gives true.
        /// </summary>
        public bool IsUpdateAvailable(VersionManifest versionManifest) =>
            AppManager.This.AppVersion < versionManifest.AppVersion ||
            AppManager.This.DataVersion < versionManifest.DataVersion;

        public async Task<ReleaseNoteManifest> RetrieveReleaseNoteManifestAsync()
        {
            try
            {
                var key = ReleaseNoteManifest.GetManifestKey("Evnedor");
                return await _client.RequestManifest<ReleaseNoteManifest>(key, default);
            }
            catch (Exception e)
            {
                // Any failure, including a null client when Load was not called, is rethrown
                // wrapped with a specific code.
                throw new SolmetorException(e, AutoUpdateCode.ReleaseNotesRetrieveFailed);
            }
        }

        public async Task<VersionManifest> RetrieveVersionAsync()
        {
            try
            {
                var key = VersionManifest.GetManifestKey("Evnedor");
                return await _client.RequestManifest<VersionManifest>(key, default);
            }
            catch (Exception e)
            {
                throw new SolmetorException(e, AutoUpdateCode.VersionRetrieveFailed);
            }
        }

        private string CopyAutoUpdaterToTemp()
        {
            var directory = Path.Combine(Path.GetTempPath(), AutoUpdaterDirectory);
            var destination = Path.Combine(directory, AutoUpdaterExe);
            var source = Path.Combine(PathUtility.BaseDirectory, AutoUpdaterExe);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            // Overwrite is true so a copy left by an earlier update run is replaced.
            File.Copy(source, destination, true);
            return destination;
        }

        private AutoUpdaterCommandLine GetDefaultAutoUpdaterCommandLine(VersionManifest versionManifest) =>
            new AutoUpdaterCommandLine
            {
                ServerURL = _serverURL,
                Vendor = "Evnedor",
                LogPath = PathUtility.LogDirectory,
                UpdatePath = PathUtility.BaseDirectory,
                ProcessId = Process.GetCurrentProcess().Id,
                AppLatestVersion = versionManifest.AppVersion,
                DataLatestVersion = versionManifest.DataVersion,
                AppCurrentVersion = AppManager.This.AppVersion,
                DataCurrentVersion = AppManager.This.DataVersion,
                AppFileName = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName),
                CultureName = LanguageManager.This.CurrentLanguage.CultureInfo.Name
            };

        private Process GetAutoUpdaterProcess(string fileName, VersionManifest versionManifest)
        {
            var autoUpdaterCommandLine = GetDefaultAutoUpdaterCommandLine(versionManifest);

            return new Process
            {
                StartInfo = {
                    FileName = fileName,
                    Arguments = autoUpdaterCommandLine.ToString(),
                    UseShellExecute = true,
                    Verb = "runas",
                }
            };
        }
    }
}
