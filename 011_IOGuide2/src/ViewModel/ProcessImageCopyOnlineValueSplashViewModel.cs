/*
 * Splash dialog that copies online process-image values for a single NA through CommManager.
 */
using System.Threading.Tasks;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Managers;

namespace IOGuide2.ViewModel
{
    internal class ProcessImageCopyOnlineValueSplashViewModel : AsyncDialogViewModel<Task>
    {
        private readonly SolmetorNA _na;

        public ProcessImageCopyOnlineValueSplashViewModel(SolmetorNA na) : base(null)
        {
            _na = na;

            LoadingText = SingletonBase<LanguageManager>.This.UI["Common.Text.Copying"];
        }

        protected override Task GetWorkingTask()
        {
            // The token lets cancelling the splash stop the copy.
            return SingletonBase<CommManager>.This.ProcessImageCopyOnlineValueAsync(_na, _cts.Token);
        }
    }
}
