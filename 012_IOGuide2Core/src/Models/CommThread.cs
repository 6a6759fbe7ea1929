/*
 * Runs a background polling loop for one network adapter module. Each cycle checks the link by
 * echoing a diagnostic value through the port, updates the connected state and logs changes, then
 * uploads the process image while monitoring and runs a parameter sync when one is requested. The
 * loop waits on the base stop event and its own auto-reset event, so Stop or SyncModeInitialize
 * wakes it before the interval ends. Stop the loop before calling Join, which then frees the event
 * and the port.
 */
using Common.SolmetorParam.Clients;
using IOGuide2.Core.Services;
using System;
using System.Threading;

namespace IOGuide2.Core.Models
{
    /// <summary>
    /// ISolmetorModule(solmetorNA)의 통신 스레드. Base 스레드 클래스(ThreadBase)를 확장 구현한 클래스
    /// </summary>
    public class CommThread : ThreadBase
    {
        #region <<< Services >>>

        private readonly ILogService _logService;
        private readonly ICommService _commService;

        #endregion

        #region <<< Fields >>>

        /// <summary>
        /// Set by SyncModeInitialize and by every disconnected cycle, and cleared when a sync
        /// attempt starts; volatile because the caller's thread writes it and the loop reads it.
        /// </summary>
        private volatile bool _synchronizeInit;
        private readonly WaitHandle[] _waitHandles;
        private readonly AutoResetEvent _commIntervalInitEvent;

        #endregion

        #region <<< Properties >>>

        /// <summary>
        /// CVB 통신 포트
        /// </summary>
        public Common.SolmetorParam.Ports.ICommPort CommPort { get; }

        /// <summary>
        /// CVB(ISolmetorModule)
        /// </summary>
        public SolmetorNA NA { get; }

        /// <summary>
        /// CVB(ISolmetorModule)가 속한 프로젝트
        /// </summary>
        public Project Project { get; }

        /// <summary>
        /// 현재 CVB(ISolmetorModule)가 사용 중인 통신 간격 시간
        /// </summary>
        public int CommInterval { get; }

        #endregion

        #region <<< Constructors >>>

        /// <summary>
        /// CommThread 클래스의 새 인스턴스를 호출합니다.
        /// </summary>
        /// <param name="logService">로그 서비스</param>
        /// <param name="commService">통신 서비스</param>
        /// <param name="project">통신할 CVB(ISolmetorModule) 프로젝트 객체</param>
        /// <param name="na">통신할 CVB(ISolmetorModule) 객체</param>
        public CommThread(ILogService logService, ICommService commService, Project project, SolmetorNA na)
        {
            _logService = logService ?? throw new ArgumentNullException(nameof(logService));
            _commService = commService ?? throw new ArgumentNullException(nameof(commService));

            _commIntervalInitEvent = new AutoResetEvent(false);

            // Index 0 is the stop event and index 1 the sync wake-up; WaitAny returns on either
            // one or after CommInterval milliseconds.
            _waitHandles = new WaitHandle[] {
                _stopEvent,
                _commIntervalInitEvent
            };

            NA = na ?? throw new ArgumentNullException(nameof(na));
            CommPort = na.CommPort ?? throw new NullReferenceException(nameof(CommPort));
            this.Project = project ?? throw new ArgumentNullException(nameof(project));
            // Copied once, so a later change to the project's interval does not reach a running
            // loop.
            CommInterval = project.CommInterval;
        }

        #endregion

        #region <<< Methods >>>

        /// <summary>
        /// 통신 스레드가 완전히 종료될 때까지 대기하고 CommPort 해제
        /// </summary>
        public void Join()
        {
            if (_thread != null)
            {
                // Blocks until ThreadRun returns, so the loop must be ended first; the event and
                // the port are released only after that.
                _thread.Join();
                _commIntervalInitEvent.Dispose();
                _commService.ReleaseCommPort(NA.CommBus);
                NA.SetCommPort(null);
            }
        }

        /// <summary>
        /// 통신 스레드의 다음 루프에서 초기화 수행할 수 있도록 준비
        /// </summary>
        public void SyncModeInitialize()
        {
            _synchronizeInit = true;
            // Wakes the loop at once instead of letting it wait out the interval, so the sync runs
            // on the next cycle if the project is in sync mode.
            _commIntervalInitEvent.Set();
        }

        #endregion

        #region <<< ThreadBase Overrides >>>

        /// <inheritdoc />
        protected override void ThreadRun()
        {
            try
            {
                _synchronizeInit = false;
                NA.IsConnected = false;
                IClient client = CommPort.Client;
                // Adds the retry handler for the length of this run; the finally block removes the
                // same handler, so repeated Start calls do not stack handlers.
                client.OnConnectFailed = (ConnectFailedCallBack)Delegate.Combine(client.OnConnectFailed, new ConnectFailedCallBack(OnConnectFailed));

                ResetNetworkAdapterStatus();

                while (IsThreadAlive)
                {
                    if (ConnectionCheck())
                    {
                        SetConnected();
                        Communicate();
                    }
                    else
                    {
                        SetDisconnected();
                    }

                    // Between cycles this returns early on a stop or a sync request, otherwise
                    // after CommInterval; IsThreadAlive is checked again at the top of the loop.
                    WaitHandle.WaitAny(_waitHandles, CommInterval);
                }
            }
            catch (Exception ex)
            {
                // Any exception that escapes a cycle ends the loop; it is logged as a
                // communication abort, and finally marks the thread as not alive so a later Start
                // can create a new thread.
                var e = new SolmetorException(ex, CommManagerCode.CommunicationAborted, NA.DisplayName);

                _logService.AddLog(e);
            }
            finally
            {
                IClient client = CommPort.Client;
                client.OnConnectFailed = (ConnectFailedCallBack)Delegate.Remove(client.OnConnectFailed, new ConnectFailedCallBack(OnConnectFailed));
                ResetNetworkAdapterStatus();
                NA.IsConnected = false;
                IsThreadAlive = false;
            }
        }

        #endregion

        #region <<< Private Methods >>>

        private void Communicate()
        {
            // Monitoring 상태에서는 Image 수집 수행
            if (Project.IsMonitoring)
            {
                ProcessImageUpload();
            }

            // SynchronizeInit 상태에서는 Sync 수행
            if (Project.IsSyncMode && _synchronizeInit)
            {
                // Cleared before the attempt, so a failed sync is not retried every cycle; it runs
                // again only after another SyncModeInitialize or a disconnect.
                _synchronizeInit = false;

                if (!SyncInitialize())
                {
                    NA.CommStatus.SetFlag(CommStatusValue.ParameterSyncError);
                }
            }
        }

        private bool ConnectionCheck()
        {
            try
            {
                if (CommPort.Client.IsConnected)
                {
                    // Writes the diagnostic value and reads the first two bytes of the reply as a
                    // UInt16; the link counts as up only when the reply echoes the value.
                    ushort value = BitConverter.ToUInt16(CommPort.Write(_commService.DiagCommInfo, _commService.DiagValue), 0);

                    if (_commService.DiagValue == value)
                    {
                        return true;
                    }
                }
            }
            catch
            {
            }

            // A closed client, a mismatched echo and any exception during the write all count as
            // disconnected.
            return false;
        }

        private void ProcessImageUpload()
        {
            try
            {
                NA.ProcessImageReadAsync(CancellationToken.None).Wait();
            }
            catch (Exception ex)
            {
                _logService.AddLogWithException(CommManagerCode.ProcessImageUploadFailed, ex, NA.DisplayName);
            }
        }

        private bool SyncInitialize()
        {
            try
            {
                CancellationToken cancellationToken = CancellationToken.None;

                // The module's parameters are written and then read back, then each expansion slot
                // in turn; every wait is synchronous, so the first failure skips the rest and the
                // method returns false.
                NA.ParameterWriteAsync(cancellationToken).Wait();
                NA.ParameterReadAsync(cancellationToken).Wait();

                foreach (SolmetorIO io in NA.IOExpansionSlot)
                {
                    io.ParameterWriteAsync(cancellationToken).Wait();
                    io.ParameterReadAsync(cancellationToken).Wait();
                }

                return true;
            }
            catch (Exception ex)
            {
                _logService.AddLogWithException(CommManagerCode.ParameterSynchronizeFailed, ex, NA.DisplayName);
            }

            return false;
        }

        private void ResetNetworkAdapterStatus()
        {
            NA.CommStatus.Reset();
            NA.SetOffline();
        }

        private void SetConnected()
        {
            if (!NA.IsConnected)
            {
                NA.IsConnected = true;
                // Clears status from the offline period only when the state changes from
                // disconnected to connected, so flags set later while connected are kept.
                ResetNetworkAdapterStatus();
                _logService.AddLog(CommManagerCode.Connected, NA.DisplayName);
            }
        }

        private void SetDisconnected()
        {
            if (NA.IsConnected)
            {
                NA.IsConnected = false;
                _logService.AddLog(CommManagerCode.Disconnected, NA.DisplayName);
            }

            // Arms a sync so that, once the link is back and the project is in sync mode,
            // parameters are pushed again on the first connected cycle.
            _synchronizeInit = true;
            // Runs on every disconnected cycle, so status stays cleared and the module stays
            // offline until the echo check passes.
            ResetNetworkAdapterStatus();
        }

        private void OnConnectFailed(IClient client)
        {
            _logService.AddLog(CommManagerCode.ConnectRetry, NA.DisplayName, NA.CommBus.Description);
        }

        #endregion
    }
}
