/*
 * Splash dialog that runs CommManager's parameter synchronize-reset for the given target with the
 * dialog's cancellation token, showing a synchronizing message.
 */
using System.Threading.Tasks;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Managers;

namespace IOGuide2.ViewModel
{
    internal class SynchronizeResetSplashViewModel : AsyncDialogViewModel<Task>
    {
        private readonly object _target;

        public SynchronizeResetSplashViewModel(object target) : base()
        {
            _target = target;
            LoadingText = LanguageManager.This.UI["Common.Text.Synchronizing"];
        }

        protected override Task GetWorkingTask()
        {
            return CommManager.This.ParameterSynchronizeResetAsync(_target, _cts.Token);
        }
    }
}
