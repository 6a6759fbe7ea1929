/*
 * Splash dialog that applies auto-scan results for a list of network adapters. It delegates to the
 * owning AutoScanViewModel's apply method, passing that view model's copy options and the dialog's
 * cancellation token.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Managers;
using IOGuide2.ViewModel.ViewModels;

namespace IOGuide2.ViewModel
{
    internal class AutoScanApplySplashViewModel : AsyncDialogViewModel<Task>
    {
        private readonly List<SolmetorNA> _naList;
        private readonly AutoScanViewModel _autoScanViewModel;

        public AutoScanApplySplashViewModel(AutoScanViewModel autoScanViewModel, List<SolmetorNA> naList)
            : base()
        {
            _autoScanViewModel = autoScanViewModel;
            _naList = naList;
            LoadingText = LanguageManager.This.UI["Common.Text.Applying"];
        }

        protected override Task GetWorkingTask()
        {
            // CopyOptions is read when the work starts, not when the dialog is constructed.
            return _autoScanViewModel.ScanResultsApplyAsync(_naList, _autoScanViewModel.CopyOptions, _cts.Token);
        }
    }
}
