/*
 * Splash dialog that uploads parameters for one module through CommManager. It forwards the
 * uploadIO flag unchanged, attaches the dialog's cancellation token, and shows an uploading
 * message while the work runs.
 */
using System.Threading.Tasks;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Managers;

namespace IOGuide2.ViewModel
{
    internal class ParameterUploadSplashViewModel : AsyncDialogViewModel<Task>
    {
        private readonly ISolmetorModule _module;
        private readonly bool _uploadIO;

        public ParameterUploadSplashViewModel(ISolmetorModule module, bool uploadIO) : base()
        {
            _module = module;
            _uploadIO = uploadIO;
            LoadingText = LanguageManager.This.UI["Common.Text.Uploading"];
        }

        protected override Task GetWorkingTask()
        {
            return CommManager.This.ParameterUploadAsync(_module, _uploadIO, _cts.Token);
        }
    }
}
