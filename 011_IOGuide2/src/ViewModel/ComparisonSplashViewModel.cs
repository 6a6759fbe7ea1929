/*
 * Two splash dialogs that run an online comparison, one for a single network adapter and one for a
 * whole project. Each uses the chosen comparison options and the dialog's cancellation token. The
 * typed WorkTask lets the caller take the comparison item from the finished task after the dialog
 * closes.
 */
using System.Threading.Tasks;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Managers;
using IOGuide2.Models;

namespace IOGuide2.ViewModel
{
    public class NAComparisonSplashViewModel : AsyncDialogViewModel<Task<NAComparisonItem>>
    {
        private readonly SolmetorNA _na;
        private readonly ComparisonOptions _compareOptions;

        public NAComparisonSplashViewModel(SolmetorNA na, ComparisonOptions compareOptions)
            : base()
        {
            _na = na;
            _compareOptions = compareOptions;
            LoadingText = LanguageManager.This.UI["Common.Text.Comparing"];
        }

        protected override Task<NAComparisonItem> GetWorkingTask()
        {
            return CommManager.This.OnlineCompareAsync(_na, true, _compareOptions, _cts.Token);
        }
    }

    public class ProjectComparisonSplashViewModel : AsyncDialogViewModel<Task<ProjectComparisonItem>>
    {
        private readonly Project _project;
        private readonly ComparisonOptions _compareOptions;

        public ProjectComparisonSplashViewModel(Project project, ComparisonOptions compareOptions)
            : base()
        {
            _project = project;
            _compareOptions = compareOptions;
            LoadingText = LanguageManager.This.UI["Common.Text.Comparing"];
        }

        protected override Task<ProjectComparisonItem> GetWorkingTask()
        {
            // Same call as the adapter variant; the overload is selected by the Project argument.
            return CommManager.This.OnlineCompareAsync(_project, true, _compareOptions, _cts.Token);
        }
    }
}
