/*
 * Splash dialog that runs CommManager's process image upload for one network adapter with the
 * dialog's cancellation token, showing an uploading message.
 */
using System.Threading.Tasks;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Managers;

namespace IOGuide2.ViewModel
{
    internal class ProcessImageUploadSplashViewModel : AsyncDialogViewModel<Task>
    {
        private readonly SolmetorNA _na;
        public ProcessImageUploadSplashViewModel(SolmetorNA na) : base()
        {
            _na = na;
            LoadingText = LanguageManager.This.UI["Common.Text.Uploading"];
        }

        protected override Task GetWorkingTask()
        {
            return CommManager.This.ProcessImageUploadAsync(_na, _cts.Token);
        }
    }
}
