/*
 * Splash view model that shows a localized synchronizing text while a parameter sync-reset runs
 * against the given target.
 */
using System.Threading.Tasks;

using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Managers;

namespace IOGuide2.ViewModel
{
    internal class SyncResetSplashViewModel : AsyncDialogViewModel<Task>
    {
        private readonly object _target;

        public SyncResetSplashViewModel(object target)
            : base(null)
        {
            _target = target;

            LoadingText = LanguageManager.This.UI["Common.Text.Synchronizing"];
        }

        protected override Task GetWorkingTask()
        {
            // The token comes from the inherited _cancelTokenSource, so cancelling that source
            // reaches the sync-reset call.
            return CommManager.This.ParameterSyncResetAsync(_target, _cancelTokenSource.Token);
        }
    }
}
