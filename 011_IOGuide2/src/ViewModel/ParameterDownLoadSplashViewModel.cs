/*
 * Splash dialog that downloads parameters for one module through CommManager. It forwards the
 * downloadIO flag unchanged, attaches the dialog's cancellation token, and shows a downloading
 * message while the work runs.
 */
using System.Threading.Tasks;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Managers;

namespace IOGuide2.ViewModel
{
    internal class ParameterDownloadSplashViewModel : AsyncDialogViewModel<Task>
    {
        private readonly ISolmetorModule _module;
        private readonly bool _downloadIO;

        public ParameterDownloadSplashViewModel(ISolmetorModule module, bool downloadIO) : base()
        {
            _module = module;
            _downloadIO = downloadIO;
            LoadingText = LanguageManager.This.UI["Common.Text.Downloading"];
        }

        protected override Task GetWorkingTask()
        {
            return CommManager.This.ParameterDownloadAsync(_module, _downloadIO, _cts.Token);
        }
    }
}
