/*
 * Splash dialog that synchronizes one communication parameter through CommManager. It passes the
 * parameter, its previous value and the dialog's cancellation token, and shows a synchronizing
 * message.
 */
using System.Threading.Tasks;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Managers;
using Common.SolmetorParam;

namespace IOGuide2.ViewModel
{
    internal class SynchronizeSplashViewModel : AsyncDialogViewModel<Task>
    {
        private readonly ICommParam _commParam;
        private readonly object _oldValue;

        public SynchronizeSplashViewModel(ICommParam commParam, object oldValue) : base()
        {
            _commParam = commParam;
            _oldValue = oldValue;
            LoadingText = LanguageManager.This.UI["Common.Text.Synchronizing"];
        }

        protected override Task GetWorkingTask()
        {
            return CommManager.This.ParameterSynchronizeAsync(_commParam, _oldValue, _cts.Token);
        }
    }
}
