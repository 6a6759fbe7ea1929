/*
 * Splash dialog that initializes a component and then opens that component's dialog, all inside
 * CommManager's configuration-checked async runner with this dialog's cancellation token. An
 * initialization failure is captured in InitializeException rather than thrown. Cleanup and
 * setting the component dialog's result run afterwards whether or not initialization succeeded.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Threading;
using IOGuide2.Core.Models;
using IOGuide2.Core.Utilities;
using IOGuide2.Managers;
using IOGuide2.ViewModel.Components;

namespace IOGuide2.ViewModel
{
    internal class OpenComponentSplashViewModel : AsyncDialogViewModel<Task>
    {
        private readonly SolmetorNA _na;
        private readonly IComponentViewModel _componentViewModel;

        /// <summary>
        /// Holds the wrapped failure from InitializeAsync or from showing the dialog; it is null
        /// when both succeeded.
        /// </summary>
        public Exception InitializeException { get; private set; }

        public OpenComponentSplashViewModel(IComponentViewModel componentViewModel, SolmetorNA na) : base(null)
        {
            _na = na;
            _componentViewModel = componentViewModel;

            LoadingText = Core.Models.SingletonBase<Core.Managers.LanguageManager>.This.UI["Common.Text.InitializingComponent"];
        }

        protected override Task GetWorkingTask()
        {
            return SingletonBase<CommManager>.This.RunAsyncWithCheckConfiguration(_na, false, _cts.Token, async () =>
            {
                try
                {
                    try
                    {
                        // Initialize component
                        await _componentViewModel.InitializeAsync();

                        // The loading text changes only after initialization completes, so the
                        // splash shows which phase is running.
                        LoadingText = Core.Models.SingletonBase<Core.Managers.LanguageManager>.This.UI["Common.Text.ExecutingComponent"];

                        // The dialog is opened through the dispatcher at Send, its highest
                        // priority, because the work runs asynchronously.
                        DispatcherUtility.Invoke(() => _dialogService.ShowDialog<IComponentViewModel>(_componentViewModel), DispatcherPriority.Send);
                    }
                    catch (Exception ex)
                    {
                        // The wrap adds the InitializeFailed code and the component's title; this
                        // catch covers errors from showing the dialog too.
                        InitializeException = new SolmetorException(ex, ComponentCode.InitializeFailed, _componentViewModel.Title);
                    }
                }
                finally
                {
                    // CleanUp component
                    await _componentViewModel.CleanUpAsync();

                    // Sets the component dialog's result to false after cleanup, on every path.
                    DispatcherUtility.Invoke(() => _dialogService.SetDialogResult<IComponentViewModel>(_componentViewModel, false), DispatcherPriority.Send);
                }
            });
        }
    }
}
