/*
 * Splash dialog that copies online parameter values for one module through CommManager. The flag
 * tells it whether IO values are downloaded as well.
 */
using System.Threading.Tasks;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Managers;

namespace IOGuide2.ViewModel
{
    internal class ParameterCopyOnlineValueSplashViewModel : AsyncDialogViewModel<Task>
    {
        private readonly ISolmetorModule _module;
        private readonly bool _downloadIO;

        public ParameterCopyOnlineValueSplashViewModel(ISolmetorModule module, bool downloadIO) : base(null)
        {
            _module = module;
            _downloadIO = downloadIO;

            LoadingText = SingletonBase<LanguageManager>.This.UI["Common.Text.Copying"];
        }

        protected override Task GetWorkingTask()
        {
            // The task is returned without being awaited, so its exceptions and cancellation
            // surface on the task this method returns.
            return SingletonBase<CommManager>.This.ParameterCopyOnlineValueAsync(_module, _downloadIO, _cts.Token);
        }
    }
}
