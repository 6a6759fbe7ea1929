/*
 * Base class for modal splash dialogs that run one background operation and close themselves when
 * it ends. A subclass supplies the operation through GetWorkingTask. The view calls
 * OnWindowLoaded, which starts WorkAsync; WorkAsync runs that task on the thread pool, logs any
 * exception, then clears IsAsyncWorking and sets the dialog result to true. Subclasses pass the
 * shared CancellationTokenSource into their operations, and CancelCommand cancels it while
 * IsCancellable is true. While IsAsyncWorking is set, the window refuses to close.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using IOGuide2.Core.Commands;
using IOGuide2.Core.Models;
using IOGuide2.Services;
using ICommand = System.Windows.Input.ICommand;

namespace IOGuide2.ViewModel
{
    public abstract class AsyncDialogViewModel<T> : DialogViewModel where T : Task
    {
        /// <summary>
        /// Created once per dialog and shared with GetWorkingTask overrides. Cancelling it is the
        /// only way CancelCommand reaches the running operation.
        /// </summary>
        internal readonly CancellationTokenSource _cts;

        public T WorkTask { get; protected set; }
        public override double Width { get; set; } = 200;
        public override double Height { get; set; } = 200;
        /// <summary>
        /// A faulted task wraps its failure in an AggregateException, so the first inner exception
        /// is returned. A successful task, a cancelled task, or a task that was never assigned
        /// gives null.
        /// </summary>
        public Exception Exception => (WorkTask as Task)?.Exception?.InnerException;

        private string _loadingText;
        public string LoadingText
        {
            get => _loadingText;
            protected set => Set(ref _loadingText, value);
        }

        private bool _isCancellable = true;
        public bool IsCancellable
        {
            get => _isCancellable;
            protected set => Set(ref _isCancellable, value);
        }

        public bool IsAsyncWorking { get; protected set; }

        public ICommand CancelCommand { get; }

        public AsyncDialogViewModel(string iconName = null)
            : base(iconName)
        {
            // Set here already, so closing is blocked from construction until WorkAsync finishes.
            IsAsyncWorking = true;
            _cts = new CancellationTokenSource();
            CancelCommand = new RelayCommand(OnCancelExecuted, CanExecuteCancel);
        }

        protected abstract T GetWorkingTask();

        protected virtual async void WorkAsync()
        {
            IsAsyncWorking = true;

            // GetWorkingTask runs inside Task.Run, so overrides execute on a thread-pool thread
            // and must marshal any UI work themselves.
            await Task.Run(async () =>
            {
                try
                {
                    WorkTask = GetWorkingTask();
                    await WorkTask;
                }
                catch (Exception ex)
                {
                    // Failures and cancellation are only logged, and the dialog still closes with
                    // result true. Callers read Exception to tell the outcomes apart.
                    LogService.This.AddLog(ex);
                }
            });

            IsAsyncWorking = false;
            SetDialogResult(true);
        }

        public void OnWindowLoaded()
        {
            WorkAsync();
        }

        private void OnCancelExecuted(object obj)
        {
            // Checked again because the command can be executed without its CanExecute being
            // consulted.
            if (CanExecuteCancel())
            {
                _cts.Cancel();
            }
        }

        private bool CanExecuteCancel()
        {
            return IsCancellable;
        }

        public override void OnWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Replaces the base check entirely, so CanClose is not consulted for these dialogs.
            if (IsAsyncWorking)
            {
                e.Cancel = true;
            }
        }
    }
}
