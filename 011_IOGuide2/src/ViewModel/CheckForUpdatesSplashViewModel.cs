/*
 * Splash dialog that retrieves the version manifest and, only when the update service reports that
 * this manifest offers an update, also retrieves the release notes. Both results stay readable
 * after the task completes.
 */
using System.Threading.Tasks;
using IOGuide2.AutoUpdater.Common.Model;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Services;

namespace IOGuide2.ViewModel
{
    internal class CheckForUpdatesSplashViewModel : AsyncDialogViewModel<Task>
    {
        private readonly IAutoUpdateService _autoUpdateService;

        public VersionManifest VersionManifest { get; private set; }

        /// <summary>
        /// Stays null when no update is available, because the release notes are fetched only in
        /// that case.
        /// </summary>
        public ReleaseNoteManifest ReleaseNoteManifest { get; private set; }

        public CheckForUpdatesSplashViewModel(IAutoUpdateService autoUpdateService) : base(null)
        {
            _autoUpdateService = autoUpdateService;

            LoadingText = Core.Models.SingletonBase<LanguageManager>.This.UI["View.SplashScreen.Message.AutoUpdateService"];
        }

        protected override async Task GetWorkingTask()
        {
            VersionManifest = await _autoUpdateService.RetrieveVersionAsync();

            // The second download depends on the first one's result, so the two calls run one
            // after the other.
            if (_autoUpdateService.IsUpdateAvailable(VersionManifest))
            {
                ReleaseNoteManifest = await _autoUpdateService.RetrieveReleaseNoteManifestAsync();
            }
        }
    }
}
