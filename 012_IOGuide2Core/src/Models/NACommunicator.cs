/*
 * Runs the background communication for one network adapter (NA) over its comm port. Start
 * launches CommunicateAsync, which runs three loops at the same time. One probes the connection,
 * one uploads the process image for monitoring, and one writes parameters for synchronization. The
 * connection loop flips NA.IsConnected, and on every change it cancels the monitoring and
 * synchronization cycle tokens, so those loops start a fresh cycle that sees the new state.
 * StopAsync cancels the run and waits for it; cleanup then releases the comm port. A single lock
 * guards the run fields, the cycle token sources and connection-state transitions.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.Ports;
using GalaSoft.MvvmLight;
using IOGuide2.Core.Configs;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Services;
using IOGuide2.Core.Utilities;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace IOGuide2.Core.Models
{
    public class NACommunicator : ObservableObject
    {
        #region â— Properties â—

        private readonly ILogService _logService;
        private readonly ICommService _commService;

        /// <summary>
        /// A non-null _cts means a run is active. _task is the run started alongside it, and both
        /// are swapped under _lockObject.
        /// </summary>
        private Task _task;
        private CancellationTokenSource _cts;

        /// <summary>
        /// Each token source lives for one monitoring or synchronization cycle. It is created at
        /// the start of the cycle and disposed and nulled in the cycle's finally block, always
        /// under the lock.
        /// </summary>
        private CancellationTokenSource _monitoringCycleCts;
        private CancellationTokenSource _synchronizationCycleCts;

        public SolmetorNA NA { get; }
        public Project Project { get; }
        public ICommPort CommPort { get; }

        public int MonitoringInterval { get; }
        public int ConnCheckInterval { get; }

        private readonly object _lockObject = new object();
        #endregion

        #region â— Constructors â—

        public NACommunicator(ILogService logService, ICommService commService, SolmetorNA na, int connCheckInterval = NetworkConfig.CONN_CHECK_INTERVAL)
        {
            _logService = logService ?? throw new ArgumentNullException(nameof(logService));
            _commService = commService ?? throw new ArgumentNullException(nameof(commService));

            this.NA = na ?? throw new ArgumentNullException(nameof(na));
            this.Project = na.Project ?? throw new ArgumentNullException(nameof(Project));
            this.CommPort = na.CommPort ?? throw new NullReferenceException(nameof(CommPort));

            // Copied once here, so a later change to Project.MonitoringInterval takes effect only
            // in a new NACommunicator.
            this.MonitoringInterval = this.Project.MonitoringInterval;
            this.ConnCheckInterval = connCheckInterval;
        }
        #endregion

        #region â— Methods â—

        /// <summary>
        /// Calling Start again while a run is active does nothing. After StopAsync has cleared
        /// _cts, a new call starts a fresh run.
        /// </summary>
        public void Start()
        {
            lock (_lockObject)
            {
                if (_cts == null)
                {
                    _cts = new CancellationTokenSource();
                    CancellationToken token = _cts.Token;
                    // Runs on the thread pool so the caller is not blocked by the first
                    // synchronous part of CommunicateAsync.
                    _task = Task.Run(() => CommunicateAsync(token));
                }
            }
        }

        // https://stackoverflow.com/questions/14455293/how-and-when-to-use-async-and-await
        public async Task StopAsync()
        {
            // Clears the fields under the lock so a new Start can proceed at once. The cancel and
            // wait happen outside the lock, because C# does not allow await inside a lock block.
            // The token source is disposed only after the task has finished, so no loop is still
            // using its token.
            Task taskToAwait = null;
            CancellationTokenSource ctsToCancel = null;

            lock (_lockObject)
            {
                if (_cts != null)
                {
                    ctsToCancel = _cts;
                    taskToAwait = _task;
                    _cts = null;
                    _task = null;
                }
            }

            if (taskToAwait != null && ctsToCancel != null)
            {
                ctsToCancel.Cancel();
                await taskToAwait;
                ctsToCancel.Dispose();
            }
        }

        public async Task CommunicateAsync(CancellationToken cancelToken)
        {
            try
            {
                // Acts only if NA is still marked connected, for example from an earlier run. It
                // resets the status without the Disconnected flag or log entry.
                SetDisconnected(false);
                var communicationTasks = new[]
                {
                    ConnectionCheckAsync(cancelToken),
                    MonitoringAsync(cancelToken),
                    SynchronizationAsync(cancelToken),
                };

                // Finishes only when all three loops have exited, normally after cancellation.
                await Task.WhenAll(communicationTasks);
            }
            catch (OperationCanceledException) { /* ignore */ }
            catch (Exception ex)
            {
                _logService.AddLogWithException(CommManagerCode.CommunicationAborted, ex, this.NA.DisplayName);
            }
            finally
            {
                // Cleanup runs whether the run was cancelled or failed. It silently drops the
                // connected state, hands the bus back to the comm service, and then clears the
                // NA's port.
                SetDisconnected(false);

                await _commService.ReleaseCommPortAsync(this.NA.CommBus);
                this.NA.SetCommPort(null);
            }
        }

        // https://stackoverflow.com/questions/39432917/is-task-delay-a-high-accuracy-task
        public async Task ConnectionCheckAsync(CancellationToken cancelToken)
        {
            // Each pass probes once, updates the connected state, then waits ConnCheckInterval
            // milliseconds. SetConnected and SetDisconnected only act on a change, so repeated
            // results of the same kind do nothing. The loop ends when the delay or the probe
            // throws on cancellation.
            try
            {
                while (!cancelToken.IsCancellationRequested)
                {
                    if (await CheckConnectionAsync(cancelToken))
                    {
                        SetConnected();
                    }
                    else
                    {
                        SetDisconnected();
                    }

                    await Task.Delay(this.ConnCheckInterval, cancelToken);
                }
            }
            catch (OperationCanceledException) { /* ignore */ }
        }
        private async Task MonitoringAsync(CancellationToken cancelToken)
        {
            // Each pass of the outer loop is one monitoring cycle, ended by a stop or by
            // ResetMonitoringCycle.
            while (!cancelToken.IsCancellationRequested)
            {
                // RemoteIO parameters are uploaded once per monitoring cycle, so again after a reconnection.
                bool parameterUploadPending = true;
                try
                {
                    lock (this._lockObject)
                    {
                        this._monitoringCycleCts = new CancellationTokenSource();
                    }
                    Stopwatch stopwatch = Stopwatch.StartNew();
                    // The linked token fires on either a full stop or a cycle reset, and every
                    // upload and delay in the cycle listens to it.
                    using (CancellationTokenSource linkedCts =
                        CancellationTokenSource.CreateLinkedTokenSource(cancelToken, this._monitoringCycleCts.Token))
                    {
                        var nextMonitoringTime = stopwatch.ElapsedMilliseconds;
                        // Checked only between uploads. Once this loop exits, the cycle waits
                        // until its token is cancelled, so a later change of IsMonitoring is
                        // noticed only after the cycle is reset.
                        while (this.NA.IsConnected && this.Project.IsMonitoring)
                        {
                            if (parameterUploadPending)
                            {
                                await IOParameterUploadAsync(linkedCts.Token);
                                parameterUploadPending = false;
                            }

                            // Deadlines build up from the stopwatch start instead of from each
                            // finish time, so slow passes are caught up. Example: with an interval
                            // of 100 and an upload that takes 130 ms, the delay is -30 and there
                            // is no wait. If the next upload takes 30 ms, it ends at 160 against a
                            // target of 200, so the wait is 40 ms.
                            nextMonitoringTime += this.MonitoringInterval;

                            await ProcessImageUploadAsync(linkedCts.Token);
                            this.NA.UpdateLastMonitoringUpdate(DateTime.Now);

                            // Calculate delay to avoid drift
                            var delay = nextMonitoringTime - stopwatch.ElapsedMilliseconds;
                            if (delay > 0)
                            {
                                // High-precision delay
                                await TaskUtility.PreciseDelay((int)delay, linkedCts.Token);
                            }
                        }

                        // Wait for the token cancellation
                        await Task.Delay(-1, linkedCts.Token);
                    }
                }
                catch (OperationCanceledException)
                {
                    // Ignore
                }
                finally
                {
                    lock (this._lockObject)
                    {
                        this._monitoringCycleCts?.Dispose();
                        this._monitoringCycleCts = null;
                    }

                    // Runs at the end of every cycle, so the process image is marked offline
                    // whenever monitoring stops, resets or is cancelled.
                    this.NA.SetProcessImageOffline();
                }
            }
        }

        // https://stackoverflow.com/questions/23586832/adding-multiple-task-to-when-all-with-different-return-types
        private async Task SynchronizationAsync(CancellationToken cancelToken)
        {
            // Writes parameters once per cycle, and only when connected and synchronizing. It then
            // waits until the cycle is reset or stopped. A failed write sets ParameterSyncError.
            // The finally block clears that flag and marks the parameters offline, so the flag
            // lasts only until the next reset.
            while (!cancelToken.IsCancellationRequested)
            {
                try
                {
                    lock (this._lockObject)
                    {
                        this._synchronizationCycleCts = new CancellationTokenSource();
                    }
                    using (CancellationTokenSource linkedCts =
                        CancellationTokenSource.CreateLinkedTokenSource(cancelToken, _synchronizationCycleCts.Token))
                    {
                        if (this.NA.IsConnected && this.Project.IsSynchronizing)
                        {
                            if (!await SynchronizationInitAsync(linkedCts.Token))
                            {
                                this.NA.CommStatus.SetFlag(CommStatusValue.ParameterSyncError);
                            }
                        }

                        // Wait for the token cancellation
                        await Task.Delay(-1, linkedCts.Token);
                    }
                }
                catch (OperationCanceledException)
                {
                    // Ignore
                }
                finally
                {
                    lock (this._lockObject)
                    {
                        this._synchronizationCycleCts?.Dispose();
                        this._synchronizationCycleCts = null;
                    }

                    this.NA.SetParameterOffline();
                    this.NA.CommStatus.ResetFlag(CommStatusValue.ParameterSyncError);
                }
            }

        }

        /// <summary>
        /// The null check covers the gap between cycles, when the token source has been disposed
        /// and nulled. Holding the lock prevents cancelling a token source that is being disposed.
        /// </summary>
        internal void ResetMonitoringCycle()
        {
            lock (this._lockObject)
            {
                this._monitoringCycleCts?.Cancel();
            }
        }

        internal void ResetSynchronizationCycle()
        {
            lock (this._lockObject)
            {
                this._synchronizationCycleCts?.Cancel();
            }
        }

        /// <summary>
        /// Sends the comm service's diagnostic request and succeeds only if the first two bytes of
        /// the reply, read as UInt16 in machine byte order, equal DiagValue. Any exception, such as
        /// a timeout or a reply shorter than two bytes, counts as not connected. The finally block
        /// turns a pending cancellation into OperationCanceledException whatever the result, which
        /// ends the connection loop.
        /// </summary>
        private async Task<bool> CheckConnectionAsync(CancellationToken cancelToken)
        {
            try
            {
                // Even if the PING succeeds, the socket communication can still fail. For instance, if network 
                // security settings are enabled, ICMP packets are allowed, but UDP packets might be blocked.

                byte[] recvBuff = await this.CommPort.WriteAsync(this._commService.DiagCommInfo, this._commService.DiagValue, cancelToken);
                ushort recvValue = BitConverter.ToUInt16(recvBuff, 0);
                if (this._commService.DiagValue == recvValue)
                {
                    // Connection is successful.
                    return true;
                }
            }
            catch
            {
            }
            finally
            {
                cancelToken.ThrowIfCancellationRequested();
            }

            return false;
        }

        // Attempts to upload RemoteIO's parameters.
        private async Task IOParameterUploadAsync(CancellationToken cancelToken)
        {
            // Reads parameters from each expansion slot in turn. A failing slot is logged and the
            // rest still run, unless cancellation was requested, in which case the cancellation is
            // thrown.
            foreach (var io in this.NA.IOExpansionSlot)
            {
                try
                {
                    await io.ParameterReadAsync(cancelToken);
                }
                catch (Exception ex)
                {
                    cancelToken.ThrowIfCancellationRequested();
                    _logService.AddLog(ex, false);
                }
            }
        }

        private async Task ProcessImageUploadAsync(CancellationToken cancelToken)
        {
            try
            {
                // Only after the read finishes is one timestamp taken and given to every slot's
                // logger, so all module logs for this pass carry the same time.
                await this.NA.ProcessImageReadAsync(cancelToken, true);

                var timestamp = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}";
                foreach (var io in this.NA.IOExpansionSlot)
                {
                    io?.ProcessImageLogger?.Log(timestamp);
                }
            }
            catch (Exception ex)
            {
                // On failure the image is marked offline. Cancellation is rethrown to end the
                // cycle; any other error is logged and monitoring carries on at the next interval.
                this.NA.SetProcessImageOffline();
                cancelToken.ThrowIfCancellationRequested();
                _logService.AddLogWithException(CommManagerCode.ProcessImageUploadFailed, ex, this.NA.DisplayName);
            }
        }

        // Action Method: Setting Parameters (parental configuration information) into the remote RIOs- data actuating the NA device.
        // Returning <true>- when all parameter transfer operations are successful, otherwise <false>.
        private async Task<bool> SynchronizationInitAsync(CancellationToken cancelToken)
        {
            // Writes the NA's parameters first and then each slot's in order. The first failure
            // skips all remaining writes, marks the parameters offline and returns false.
            // Cancellation is thrown rather than reported as a failure.
            try
            {
                await this.NA.ParameterWriteAsync(cancelToken);
                foreach (var io in this.NA.IOExpansionSlot)
                {
                    await io.ParameterWriteAsync(cancelToken);
                }

                return true;
            }
            catch (Exception ex)
            {
                this.NA.SetParameterOffline();
                cancelToken.ThrowIfCancellationRequested();
                _logService.AddLogWithException(CommManagerCode.ParameterSynchronizeFailed, ex, this.NA.DisplayName);
            }
            return false;
        }

        private void ResetNetworkAdapterStatus()
        {
            this.NA.CommStatus.Reset();
            this.NA.SetOffline();
        }
        /// <summary>
        /// Acts only on a change from disconnected to connected. It resets the status, logs, marks
        /// the NA connected and restarts both cycles, so monitoring re-uploads IO parameters and
        /// synchronization writes again. The reset calls take _lockObject again, which works
        /// because Monitor locks can be re-entered by the same thread.
        /// </summary>
        private void SetConnected()
        {
            lock (this._lockObject)
            {
                if (!this.NA.IsConnected)
                {
                    ResetNetworkAdapterStatus();
                    _logService.AddLog(CommManagerCode.Connected, this.NA.DisplayName);
                    this.NA.IsConnected = true;
                    ResetMonitoringCycle();
                    ResetSynchronizationCycle();
                }
            }
        }
        /// <summary>
        /// Acts only on a change from connected to disconnected. With displayLog false, as
        /// CommunicateAsync uses at start and end, the status is reset without setting the
        /// Disconnected flag or logging.
        /// </summary>
        private void SetDisconnected(bool displayLog = true)
        {
            lock (this._lockObject)
            {
                if (this.NA.IsConnected)
                {
                    ResetNetworkAdapterStatus();
                    if (displayLog)
                    {
                        this.NA.CommStatus.SetFlag(CommStatusValue.Disconnected);
                        _logService.AddLog(CommManagerCode.Disconnected, this.NA.DisplayName);
                    }
                    this.NA.IsConnected = false;
                    ResetMonitoringCycle();
                    ResetSynchronizationCycle();
                }
            }
        }
        #endregion
    }
}
