/*
 * Backs the main window by exposing tool lists and the settings service from injected services,
 * and by mapping window size onto persisted application settings. It also gates window closing on
 * the solution and communication managers. Closing runs a fixed sequence of checks, and Cleanup
 * later saves settings and disposes the process service.
 */
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using IOGuide2.Managers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IOGuide2.ViewModel.WindowViewModels
{
    public class MainViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        private readonly IToolService _toolService;
        private readonly IDialogService _dialogService;
        private readonly ISettingsService _settingsService;
        private readonly IProcessService _processService;

        public ISettingsService SettingsService { get { return _settingsService; } }

        public IEnumerable<ToolItem> BaseTools { get { return _toolService.BaseTools; } }
        public IEnumerable<ToolItem> ExternalTools { get { return _toolService.ExternalTools; } }

        public string Title { get; }
        public string Vendor { get; }
        public string WaterMark { get; }

        public double Width
        {
            get { return Properties.Settings.Default.WindowWidth; }
            set { Properties.Settings.Default.WindowWidth = value; }
        }

        public double Height
        {
            get { return Properties.Settings.Default.WindowHeight; }
            set { Properties.Settings.Default.WindowHeight = value; }
        }

        public MainViewModel(IToolService toolService, IDialogService dialogService,
            ISettingsService settingsService, IProcessService processService)
        {
            _toolService = toolService;
            _dialogService = dialogService;
            _processService = processService;
            _settingsService = settingsService;

            Title = "IOGuide2";
            Vendor = "Evnedor";
            List<string> waterMark = new List<string>();

            if (waterMark.Any())
            {
                WaterMark = string.Join(", ", waterMark);
                Title += $" [{WaterMark}]";
            }
        }
        /// <summary>
        /// Each refusal sets e.Cancel before the first await. Because the handler is async void,
        /// the window reads the flag as soon as the handler yields, so a cancel set after the await
        /// would come too late.
        /// </summary>
        public async void OnWindowClosing(object sender, CancelEventArgs e)
        {
            // 통신 중 인 프로젝트 통신 중단 확인
            if (SolutionManager.This.IsAnyProjectCommunicating())
            {
                // Closing is refused outright while any project communicates, without offering the
                // terminate confirmation.
                AppManager.This.ShowStopCommunicateToTerminateMessageBox();
                e.Cancel = true;
                return;
            }

            // 종료 확인
            if (!AppManager.This.ConfirmTerminateApp())
            {
                e.Cancel = true;
                return;
            }

            // 솔루션 모든 프로젝트 닫힘 확인
            if (!SolutionManager.This.CloseProjects())
            {
                // This is reached only after the user confirmed; if any project fails to close,
                // the window stays open.
                e.Cancel = true;
                return;
            }

            // 솔루션 모든 통신 종료
            await CommManager.This.StopAllCommunicateAsync();
        }

        /// <summary>
        /// The settings service and the window size settings are saved here, so sizes set through
        /// Width and Height persist only if Cleanup runs.
        /// </summary>
        public override void Cleanup()
        {
            _dialogService.Clear();
            _settingsService.Save();
            _processService.Dispose();
            Properties.Settings.Default.Save();
            base.Cleanup();
        }
    }
}
