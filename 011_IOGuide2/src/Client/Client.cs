/*
 * Base for device clients: Start runs the subclass's RunAsync loop on the thread pool with a new
 * cancellation source, and StopAsync cancels and awaits that loop, after which Start can run a
 * fresh one. _lockObject guards the source, the task, the connected flag and the OnConnected
 * subscriptions. ConnectCheckAsync lets a caller wait for the next OnConnected callback.
 * WaitNextConnectionCheckAsync gives RunAsync a pause between checks, and SkipConnectionCheckWait
 * can cut that pause short.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Common.SolmetorParam.Clients;
using IOGuide2.Core.Configs;

namespace IOGuide2.Models;

/// <summary>
/// <see cref="Common.SolmetorParam.Clients.IClient"/> シリアライズして扱えるような実装を提供する。
/// </summary>
public abstract class Client : IClient
{
    protected readonly object _lockObject = new();
    /// <summary>
    /// Starts at 0 with a maximum of 1, so several skip requests made before one wait wake it only
    /// once.
    /// </summary>
    private readonly SemaphoreSlim _skipConnCheckWaitSignal = new(0, 1);

    /// <inheritdoc />
    public SemaphoreSlim Semaphore { get; } = new(1, 1);
    /// <inheritdoc />
    public int CommTimeout { get; set; } = NetworkConfig.COMM_TIMEOUT;
    /// <inheritdoc />
    public int ConnectTimeout { get; set; } = NetworkConfig.CLIENT_CONNECT_TIMEOUT;
    /// <inheritdoc />
    public int ConnectCheckInterval { get; set; } = NetworkConfig.CONN_CHECK_INTERVAL;

    /// <summary>
    /// 再接続の遅延。
    /// </summary>
    private const int ReconnectDelay = 300;
    private volatile bool _isConnected;
    protected Task? _task;
    protected CancellationTokenSource? _cts;

    /// <inheritdoc />
    Task<bool> IClient.ConnectCheckAsync(CancellationToken cancellationToken) => ConnectCheckAsync(cancellationToken);
    /// <inheritdoc />
    public ConnectedCallBack? OnConnected { get; set; }
    /// <inheritdoc />
    public ConnectedCallBack? OnDisconnected { get; set; }
    /// <inheritdoc />
    public ConnectFailedCallBack? OnConnectFailed { get; set; }

    /// <inheritdoc />
    public bool IsConnected
    {
        get
        {
            // Monitor locks are reentrant, so ConnectCheckAsync can read this while it already
            // holds _lockObject.
            lock (_lockObject)
            {
                return _isConnected;
            }
        }
        protected set
        {
            lock (_lockObject)
            {
                _isConnected = value;
            }
        }
    }

    /// <summary>
    /// 機器との通信を開始する。<br/>
    /// 既に開始している場合は何もしない。
    /// </summary>
    public virtual void Start()
    {
        // Checking and creating under one lock means concurrent Start calls create at most one
        // loop.
        lock (_lockObject)
        {
            if (_cts is null)
            {
                _cts = new CancellationTokenSource();
                _task = Task.Run(() => RunAsync(_cts.Token));
            }
        }
    }

    /// <summary>
    /// 通信を終了する。
    /// </summary>
    public virtual async Task StopAsync()
    {
        Task? task = null;
        CancellationTokenSource? ctsToCancel = null;
        // The fields are taken and cleared under the lock, so only one of several concurrent
        // StopAsync calls cancels and awaits the loop; the others return at once.
        lock (_lockObject)
        {
            if (_cts is not null)
            {
                ctsToCancel = _cts;
                task = _task;
                _cts = null;
                _task = null;
            }
        }
        if (task is not null && ctsToCancel is not null)
        {
            // Cancel and await run outside the lock so RunAsync can still take it while ending;
            // the source is disposed only after the loop has finished.
            ctsToCancel.Cancel();
            await task;
            ctsToCancel.Dispose();
        }
    }

    /// <summary>
    /// 接続が確立されているかどうかを取得する。
    /// </summary>
    public virtual async Task<bool> ConnectCheckAsync(CancellationToken cancellationToken)
    {
        // A token that is cancelled before the call throws here; cancellation during the wait
        // returns false instead.
        cancellationToken.ThrowIfCancellationRequested();

        ConnectedCallBack? handler = null;
        try
        {
            var tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The IsConnected setter takes this same lock, so the flag cannot change between the
            // check and the subscription.
            lock (_lockObject)
            {
                // 接続が開始されている場合は呼び出しを無視する。
                if (IsConnected)
                {
                    return true;
                }
                handler = _ => tcs.TrySetResult(true);
                OnConnected += handler;
            }
            // Whichever comes first, connection or cancellation, sets the result; the later
            // TrySetResult has no effect.
            using var registration = cancellationToken.Register(() => tcs.TrySetResult(false));
            return await tcs.Task;
        }
        finally
        {
            if (handler is not null)
            {
                lock (_lockObject)
                {
                    OnConnected -= handler;
                }
            }
        }
    }

    protected abstract Task RunAsync(CancellationToken cancellationToken);
    protected abstract void Close();

    /// <inheritdoc />
    public abstract Task<int> RecvAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken);
    /// <inheritdoc />
    public abstract Task<int> SendAsync(byte[] data, CancellationToken cancellationToken);

    /// <summary>
    /// The caller owns and must dispose the returned source. It cancels CommTimeout milliseconds
    /// after creation, or earlier when the caller's token is cancelled.
    /// </summary>
    protected CancellationTokenSource GetTimeoutTokenSource(CancellationToken cancellationToken)
    {
        var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        cts.CancelAfter(CommTimeout);
        return cts;
    }

    /// <summary>
    /// Returns after ConnectCheckInterval ms if no signal arrives, or ReconnectDelay (300 ms) after
    /// a signal; cancellation throws from either wait.
    /// </summary>
    protected async Task WaitNextConnectionCheckAsync(CancellationToken cancellationToken)
    {
        if (await _skipConnCheckWaitSignal.WaitAsync(ConnectCheckInterval, cancellationToken))
        {
            await Task.Delay(ReconnectDelay, cancellationToken);
        }
    }

    protected void SkipConnectionCheckWait()
    {
        // Releasing only at count 0 keeps the semaphore within its maximum of 1; a Release beyond
        // that would throw SemaphoreFullException.
        if (_skipConnCheckWaitSignal.CurrentCount == 0)
        {
            _skipConnCheckWaitSignal.Release();
        }
    }
}
