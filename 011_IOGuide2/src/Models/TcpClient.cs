/*
 * Maintains one TCP connection to a fixed address and port, driven by RunAsync. While not
 * connected, RunAsync makes one connect attempt per ConnectTimeout period; while connected, it
 * polls the socket between waits and closes it once the peer is gone. The current socket lives in
 * _socket, and every change to it or to IsConnected happens under _lockObject. SendAsync and
 * RecvAsync copy the reference under the lock and then do their I/O outside it. Any failed or
 * zero-length transfer calls Close, which raises OnDisconnected once and leaves RunAsync to
 * reconnect on its next pass.
 */
using Common.SolmetorParam.Clients;
using IOGuide2.Core.Utilities;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace IOGuide2.Models
{
    /// <summary>
    /// TCP_IP Client
    /// </summary>
    public class TcpClient : Client, IEquatable<TcpClient>
    {
        /// <summary>
        /// Together with IPAddress, this is the only value Equals and GetHashCode compare.
        /// </summary>
        public int Port { get; }

        public IPAddress IPAddress { get; }

        /// <summary>
        /// Scratch space for DiscardBufferAsync. Its contents are never read, and stale bytes of
        /// any length are drained from it at most 1024 at a time.
        /// </summary>
        private readonly byte[] _discardBuffer = new byte[1024];

        /// <summary>
        /// Set only by RunAsync after a successful connect and nulled only by Close, both under
        /// _lockObject, so it is null whenever IsConnected is false.
        /// </summary>
        private Socket _socket;

        public TcpClient(IPAddress ipAddress, int port)
        {
            IPAddress = ipAddress ?? throw new ArgumentNullException(nameof(ipAddress));
            Port = port;
        }

        /// <summary>
        /// 线程函数
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        protected override async Task RunAsync(CancellationToken cancellationToken)
        {
            try
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    if (!IsConnected)
                    {
                        // A new socket is built for every attempt, because a socket whose connect
                        // failed or timed out is closed and disposed below. The send and receive
                        // timeouts both use CommTimeout.
                        Socket socket = new(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)
                        {
                            NoDelay = true,
                            SendTimeout = CommTimeout,
                            ReceiveTimeout = CommTimeout
                        };

                        Task connectTask = socket.ConnectAsync(IPAddress, Port);
                        // The delay shares the caller's token, so cancelling RunAsync ends the
                        // wait, and awaiting it later throws OperationCanceledException, which
                        // ends the loop.
                        Task timeoutTask = Task.Delay(ConnectTimeout, cancellationToken);

                        // The status check is needed because a refused connect also finishes
                        // before the delay. For example, with ConnectTimeout 3000, a connect
                        // refused after 10 ms wins the race but is Faulted, so it takes the
                        // failure branch.
                        if (await Task.WhenAny(new List<Task> { connectTask, timeoutTask }) == connectTask && connectTask.Status == TaskStatus.RanToCompletion)
                        {
                            ConnectedCallBack connectedCallBack;
                            lock (_lockObject)
                            {
                                _socket = socket;
                                connectedCallBack = OnConnected;
                                IsConnected = true;
                            }
                            connectedCallBack?.Invoke(this);
                        }
                        else
                        {
                            // Closing the socket also aborts a connect that is still pending when
                            // the delay won the race.
                            try { socket.Close(); } catch { }
                            socket.Dispose();

                            ConnectFailedCallBack connectFailedCallBack = null;
                            lock (_lockObject)
                            {
                                connectFailedCallBack = OnConnectFailed;
                            }
                            connectFailedCallBack?.Invoke(this);

                            // Waits out whatever is left of ConnectTimeout, so retries stay at one
                            // per period even when a connect fails at once. After a timeout this
                            // task is already complete and returns immediately.
                            await timeoutTask;
                        }
                    }
                    else
                    {
                        // May call Close, which raises OnDisconnected and lets the next pass start
                        // reconnecting.
                        CheckConnection();
                        await WaitNextConnectionCheckAsync(cancellationToken);
                    }
                }
            }
            catch (OperationCanceledException) { }
            finally
            {
                // Runs on cancellation and on any other exception, so the link is always torn down
                // when RunAsync ends.
                Close();
            }
        }

        /// <summary>
        /// Holds _lockObject across both the check and Close, so no send or receive can take the
        /// socket reference between them.
        /// </summary>
        private void CheckConnection()
        {
            lock (_lockObject)
            {
                if (!IsSocketConnected())
                {
                    Close();
                }
            }
        }


        /// <summary>
        /// 关闭到服务器的连接
        /// </summary>
        protected override void Close()
        {
            ConnectedCallBack connectedCallBack = null;
            lock (_lockObject)
            {
                // Only the first Close after a connect does anything; later calls find IsConnected
                // false and raise no second OnDisconnected.
                if (IsConnected)
                {
                    // Shutdown and Close errors are ignored because the socket is discarded either
                    // way.
                    try { _socket?.Shutdown(SocketShutdown.Both); } catch { }
                    try { _socket?.Close(); } catch { }
                    _socket?.Dispose();
                    _socket = null;
                    SkipConnectionCheckWait();

                    connectedCallBack = OnDisconnected;
                    IsConnected = false;
                }
            }
            // Runs the handler captured under the lock, after Close has released its own lock.
            connectedCallBack?.Invoke(this);
        }

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="data">要发送的数据</param>
        /// <returns>>=0：发送的数据数量，-1：发送失败</returns>
        public override async Task<int> SendAsync(byte[] data, CancellationToken cancellationToken)
        {
            // Both the connection check and the transfer are bounded by the token source from
            // GetTimeoutTokenSource, which is given the caller's token. The source is disposed
            // when the method returns.
            using var linkedCts = GetTimeoutTokenSource(cancellationToken);
            if (await ConnectCheckAsync(linkedCts.Token))
            {
                Socket socketToSend = null;
                lock (_lockObject)
                {
                    // IsConnected is read again because the link may have closed after
                    // ConnectCheckAsync returned. A null copy leads straight to -1 without
                    // touching any socket.
                    if (IsConnected)
                    {
                        socketToSend = _socket;
                    }
                }
                if (socketToSend != null)
                {
                    try
                    {
                        // Drops bytes already waiting on the socket, so the reply read after this
                        // send is not mixed with earlier unread data.
                        await DiscardBufferAsync(socketToSend, linkedCts.Token);
                        await socketToSend.SendAsync(new ArraySegment<byte>(data), SocketFlags.None).WithCancellation(linkedCts.Token);
                        return data.Length;
                    }
                    catch (OperationCanceledException)
                    {
                        // Only the caller's own cancellation is rethrown. Any other cancellation
                        // falls through, closes the link and returns -1.
                        cancellationToken.ThrowIfCancellationRequested();
                    }
                    catch (Exception) { }
                    // Reached after any failed send, so the next RunAsync pass reconnects.
                    Close();
                }
            }
            return -1;
        }

        /// <summary>
        /// 接收数据
        /// </summary>
        /// <param name="buffer">读取缓冲区</param>
        /// <param name="offset">读取偏移量</param>
        /// <param name="count">读取最大长度</param>
        /// <returns>>=0：接收的数据数量，-1：接收失败</returns>
        public override async Task<int> RecvAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            using var linkedCts = GetTimeoutTokenSource(cancellationToken);
            if (await ConnectCheckAsync(linkedCts.Token))
            {
                Socket socketToReceive = null;
                lock (_lockObject)
                {
                    if (IsConnected)
                    {
                        socketToReceive = _socket;
                    }
                }
                if (socketToReceive != null)
                {
                    try
                    {
                        int recvLength = await socketToReceive.ReceiveAsync(new ArraySegment<byte>(buffer, offset, count), SocketFlags.None).WithCancellation(linkedCts.Token);
                        // Zero bytes means the peer closed the connection. It is handled like an
                        // error: the link is closed and -1 is returned instead of 0.
                        if (recvLength != 0)
                        {
                            return recvLength;
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        // The abandoned receive stays pending on the socket, so the link is closed
                        // before the caller's cancellation is rethrown.
                        Close();
                        cancellationToken.ThrowIfCancellationRequested();
                    }
                    catch (Exception) { }
                    Close();
                }
            }
            return -1;
        }

        private bool IsSocketConnected()
        {
            // https://stackoverflow.com/questions/2661764/how-to-check-if-a-socket-is-connected-disconnected-in-c/6471675#6471675
            // https://docs.microsoft.com/zh-cn/dotnet/api/system.net.sockets.socket.poll
            // If Poll returns true and the number of bytes available to be read is zero, then the socket has been disconnected gracefully.
            try
            {
                // Connected reflects only the last I/O, so Poll with a 1 microsecond timeout is
                // used as well. Readable with Available 0 means the peer closed, and any
                // exception, such as on a disposed socket, also counts as disconnected.
                if (_socket != null && _socket.Connected)
                {
                    return !_socket.Poll(1, SelectMode.SelectRead) || _socket.Available != 0;
                }
            }
            catch { }
            return false;
        }

        private async Task DiscardBufferAsync(Socket socket, CancellationToken cancellationToken)
        {
            // A null socket skips the loop. Each pass reads at most 1024 bytes until Available
            // reaches 0.
            while (socket?.Available > 0)
            {
                if (await socket.ReceiveAsync(new ArraySegment<byte>(_discardBuffer), SocketFlags.None).WithCancellation(cancellationToken) == 0)
                {
                    // If the remote host shuts down the Socket connection with the Shutdown method,
                    // and all available data has been received, the ReceiveAsync method will complete immediately and return zero bytes.
                    break;
                }
            }
        }

        public override string ToString()
        {
            return $"{nameof(TcpClient)} ({IPAddress})";
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as TcpClient);
        }

        public bool Equals(TcpClient other)
        {
            // Two clients are equal when both address and port match; a null or non-TcpClient
            // argument gives false.
            return other != null &&
                   EqualityComparer<IPAddress>.Default.Equals(IPAddress, other.IPAddress) &&
                   Port == other.Port;
        }

        public override int GetHashCode()
        {
            // Combines the address and port hashes, so clients that are equal under Equals always
            // hash equally.
            int hashCode = 1666156946;
            hashCode = hashCode * -1521134295 + EqualityComparer<IPAddress>.Default.GetHashCode(IPAddress);
            hashCode = hashCode * -1521134295 + Port.GetHashCode();
            return hashCode;
        }
    }
}
