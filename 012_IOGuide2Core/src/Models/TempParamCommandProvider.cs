/*
 * Wraps one parameter in async read and write commands that reach the device through
 * TempControllerComponent, and lets only one transfer run at a time. ReadAsync and WriteAsync
 * check CanRead or CanWrite and set IsCommunicating under the same lock, so two callers cannot
 * both start. The flag is cleared in finally only by the call that set it. Flag changes are posted
 * to the dispatcher, which refreshes the property and both commands' CanExecute. The commands call
 * the same methods with throwException false, so failures go to ExceptionHandler when one is set,
 * and failures after cancellation are dropped.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Common.SolmetorParam;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using IOGuide2.Core.Extensions;
using IOGuide2.Core.Utilities;

namespace IOGuide2.Core.Models
{
    /// <summary>
    /// 臨時のパラメータ通信コマンドプロバイダです。
    /// </summary>
    public class TempParamCommandProvider : ObservableObject, ICommCommandProvider
    {
        /// <summary>
        /// このコマンドプロバイダのロックオブジェクトを取得します。
        /// </summary>
        private readonly object _lockObject = new object();
        /// <summary>
        /// このコマンドプロバイダの通信フラグを取得または設定します。
        /// </summary>
        private bool _isCommunicating;

        /// <summary>
        /// このコマンドプロバイダのパラメータ通信情報を取得します。
        /// </summary>
        public ICommParam CommParam { get; }


        /// <summary>
        /// このコマンドプロバイダの書き込み処理完了後に読み込み処理が実行されるかを示す値を取得します。
        /// </summary>
        public bool ReadAfterWrite { get; }

        /// <summary>
        /// このコマンドプロバイダの例外処理ハンドラーを取得または設定します。
        /// </summary>
        public Action<Exception> ExceptionHandler { get; set; }

        /// <summary>
        /// このコマンドプロバイダの非同期の読み込みコマンドを取得します。
        /// </summary>
        public IAsyncRelayCommand<CancellationToken> ReadCommand { get; }

        /// <summary>
        /// このコマンドプロバイダの非同期の書き込みコマンドを取得します。
        /// </summary>
        public IAsyncRelayCommand<CancellationToken> WriteCommand { get; }


        /// <summary>
        /// このコマンドプロバイダの通信フラグを取得または設定します。
        /// </summary>
        public bool IsCommunicating
        {
            // Monitor locks are reentrant, so CanRead and CanWrite can read this property while
            // they already hold _lockObject.
            get { lock (_lockObject) return _isCommunicating; }
            set
            {
                // changed is captured under the lock, but the notification is posted after the
                // lock is released, so no UI work runs while the lock is held.
                var changed = false;
                lock (_lockObject)
                {
                    if (_isCommunicating != value)
                    {
                        _isCommunicating = value;
                        changed = true;
                    }
                }
                if (changed)
                {
                    // メインスレッドで実行
                    DispatcherUtility.BeginInvoke(new Action(() =>
                    {
                        // Posted rather than run inline because the setter runs on whatever thread
                        // the async transfer uses. Re-querying both commands disables them while a
                        // transfer is running and enables them again afterwards.
                        OnPropertyChanged(nameof(IsCommunicating));
                        ReadCommand.NotifyCanExecuteChanged();
                        WriteCommand.NotifyCanExecuteChanged();
                    }), DispatcherPriority.Normal);
                }
            }
        }

        public TempParamCommandProvider(ICommParam commParam, bool readAfterWrite = true)
        {
            ReadAfterWrite = readAfterWrite;

            // A null parameter fails here at construction, not at the first read or write.
            CommParam = (commParam ?? throw new ArgumentNullException(nameof(commParam)));

            // Each command passes its CancellationToken parameter to both the execute and the
            // can-execute delegate, so a cancelled token also disables the command.
            ReadCommand = new AsyncRelayCommand<CancellationToken>(OnReadExecutedAsync, CanRead);
            WriteCommand = new AsyncRelayCommand<CancellationToken>(OnWriteExecutedAsync, CanWrite);
        }

        private bool CanRead(CancellationToken cancellationToken)
        {
            lock (_lockObject) return !cancellationToken.IsCancellationRequested && !IsCommunicating;
        }

        private bool CanWrite(CancellationToken cancellationToken)
        {
            // Writing also needs CommParam.IsEditable; reading does not.
            lock (_lockObject) return !cancellationToken.IsCancellationRequested && CommParam.IsEditable && !IsCommunicating;
        }

        private void InvokeExceptionHandler(Exception ex, bool throwException)
        {
            // When throwException is true, or no handler is set, the exception propagates to the
            // caller of ReadAsync or WriteAsync. Otherwise the handler consumes it and the call
            // completes normally.
            if (throwException || ExceptionHandler == null)
            {
                throw ex;
            }
            ExceptionHandler.Invoke(ex);
        }

        /// <summary>
        /// パラメータ通信情報の値を非同期で読み込みます。
        /// </summary>
        /// <param name="commParam"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public virtual async Task InternalReadAsync(ICommParam commParam, CancellationToken cancellationToken)
        {
            await TempControllerComponent.ReadParameterAsync(commParam, cancellationToken);
        }

        /// <summary>
        /// パラメータ通信情報の値を非同期で書き込みます。
        /// </summary>
        /// <param name="commParam"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public virtual async Task InternalWriteAsync(ICommParam commParam, CancellationToken cancellationToken)
        {
            // ReadAfterWrite is fixed at construction, defaults to true, and is passed through to
            // decide whether the device is read back after the write.
            await TempControllerComponent.WriteParameterAsync(commParam, cancellationToken, ReadAfterWrite);
        }

        /// <summary>
        /// パラメータ通信情報の値を非同期で読み込みます。
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <param name="throwException"></param>
        /// <returns></returns>
        public async Task ReadAsync(CancellationToken cancellationToken, bool throwException)
        {
            // started records whether this call took the flag. An early return when CanRead fails
            // leaves it false, so finally does not clear a flag that belongs to another transfer
            // still running.
            var started = false;
            try
            {
                lock (_lockObject)
                {
                    // Checking and setting happen inside one lock, so two concurrent calls cannot
                    // both see IsCommunicating as false.
                    if (!CanRead(cancellationToken))
                        return;
                    IsCommunicating = true;
                    started = true;
                }

                // 編集されたデータではなく、最後にDLしたデータを表示
                CommParam.IsOnline = false;

                await InternalReadAsync(CommParam, cancellationToken);
            }
            catch (Exception ex)
            {
                // When cancellation has been requested, any exception is swallowed whatever
                // throwException says, so a cancelled read completes without an error.
                if (cancellationToken.IsCancellationRequested)
                {
                    // キャンセル時
                }
                else
                {
                    InvokeExceptionHandler(ex, throwException);
                }
            }
            finally
            {
                if (started)
                {
                    lock (_lockObject)
                    {
                        IsCommunicating = false;
                    }
                }
            }
        }

        /// <summary>
        /// パラメータ通信情報の値を非同期で書き込みます。
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <param name="throwException"></param>
        /// <returns></returns>
        public async Task WriteAsync(CancellationToken cancellationToken, bool throwException)
        {
            var started = false;
            try
            {
                lock (_lockObject)
                {
                    // Same guard as ReadAsync, plus the editability check in CanWrite; a
                    // non-editable parameter returns without touching the device.
                    if (!CanWrite(cancellationToken))
                        return;
                    IsCommunicating = true;
                    started = true;
                }

                // 編集されたデータではなく、最後にDLしたデータを表示
                CommParam.IsOnline = false;

                await InternalWriteAsync(CommParam, cancellationToken);
            }
            catch (Exception ex)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    // キャンセル時
                }
                else
                {
                    InvokeExceptionHandler(ex, throwException);
                }
            }
            finally
            {
                if (started)
                {
                    lock (_lockObject)
                    {
                        IsCommunicating = false;
                    }
                }
            }
        }

        /// <summary>
        /// Command entry point; passing false routes errors to ExceptionHandler when one is set
        /// instead of faulting the command's task.
        /// </summary>
        private async Task OnReadExecutedAsync(CancellationToken cancellationToken)
        {
            await ReadAsync(cancellationToken, false);
        }

        private async Task OnWriteExecutedAsync(CancellationToken cancellationToken)
        {
            await WriteAsync(cancellationToken, false);
        }
    }
}
