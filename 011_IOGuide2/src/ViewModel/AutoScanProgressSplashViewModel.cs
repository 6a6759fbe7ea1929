/*
 * Progress splash for an automatic scan. It runs CommManager's auto-scan with the given options
 * and the dialog's token, and feeds progress reports into the inherited Progress property. The
 * ScanResult is available from WorkTask after the dialog closes.
 */
using System.Threading.Tasks;
using IOGuide2.Core.Managers;
using IOGuide2.Managers;
using IOGuide2.Models;

namespace IOGuide2.ViewModel
{
    internal class AutoScanProgressSplashViewModel : ProgressSplashDialogViewModel<Task<ScanResult>>
    {
        private readonly ScanOptions _scanOptions;
        public AutoScanProgressSplashViewModel(ScanOptions scanOptions) : base("AutoScanIcon")
        {
            _scanOptions = scanOptions;
            LoadingText = LanguageManager.This.UI["Common.Text.Scanning"];
        }

        protected override Task<ScanResult> GetWorkingTask()
        {
            return CommManager.This.AutoScanAsync(_scanOptions, _cts.Token, OnProgress);
        }
    }
}
