/*
 * Splash dialog that runs CommManager's process image download for one network adapter with the
 * dialog's cancellation token, showing a downloading message.
 */
using System.Threading.Tasks;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Managers;

namespace IOGuide2.ViewModel
{
    internal class ProcessImageDownloadSplashViewModel : AsyncDialogViewModel<Task>
    {
        private readonly SolmetorNA _na;

        public ProcessImageDownloadSplashViewModel(SolmetorNA na) : base()
        {
            _na = na;
            LoadingText = LanguageManager.This.UI["Common.Text.Downloading"];
        }

        protected override Task GetWorkingTask()
        {
            return CommManager.This.ProcessImageDownloadAsync(_na, _cts.Token);
        }
    }
}
