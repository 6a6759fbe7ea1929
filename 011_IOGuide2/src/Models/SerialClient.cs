/*
 * Maintains one open serial port named COM plus ComPort. While the port is closed, RunAsync tries
 * to open it and waits ConnectTimeout after each failure; while it is open, RunAsync checks it
 * between waits. The port object lives in _serialPort and is swapped only under _lockObject;
 * SendAsync and RecvAsync copy it under the lock and use the copy. Each send first waits the
 * silent interval and clears both buffers, so every frame starts on a quiet line. Failed transfers
 * call Close, which raises OnDisconnected once and hands reconnection back to RunAsync.
 */
using Common.SolmetorParam.Clients;
using IOGuide2.Core.Models;
using IOGuide2.Core.Utilities;
using System;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;

namespace IOGuide2.Models
{
    /// <summary>
    /// 串口客户端
    /// </summary>
    public class SerialClient : Client, IEquatable<SerialClient>
    {
        /// <summary>
        /// 串口通讯硬件延时
        /// </summary>
        public static int SerialLatency { get; internal set; }

        /// <summary>
        /// 最小串口1帧传输时间延时，单位ms
        /// </summary>
        private const double MinSilentInterval = 1.75;

        /// <summary>
        /// modbus rtu串口指令执行时间，单位ms
        /// </summary>
        private readonly int _silentInterval;

        /// <summary>
        /// SerialPort
        /// </summary>
        private SerialPort _serialPort;

        /// <summary>
        /// The only value Equals and GetHashCode compare. Settings are ignored, so two clients on
        /// the same port with different baud rates are equal.
        /// </summary>
        public int ComPort { get; }

        public SerialSetting SerialSetting { get; }

        /// <summary>
        /// 串口客户端构造函数
        /// </summary>
        /// <param name="commBus">串口总线</param>
        public SerialClient(RTUCommBus commBus)
        {
            // The interval computed below is fixed for this client's life from BaudRate and the
            // SerialLatency current at construction, so later changes to SerialLatency affect only
            // clients created afterwards. At 9600 baud, 35.0 / 9600 * 1000 is about 3.646 ms;
            // adding 1.75 gives about 5.396, the ceiling makes 6, and with SerialLatency 0 the
            // interval is 6 ms.
            ComPort = commBus.ComPort;
            SerialSetting = commBus.SerialSetting;

            // 计算3.5T的时间长度，计算公切万别四舍五入，来回确认过如果是四舍五入会时不时报crc error
            _silentInterval = (int)Math.Ceiling(35.0 / SerialSetting.BaudRate * 1000 + MinSilentInterval) + SerialLatency;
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
                        SerialPort serialPort = null;
                        try
                        {
                            // A new SerialPort is built for each attempt, named from the number;
                            // for example, ComPort 3 opens COM3. Read and write timeouts both use
                            // CommTimeout.
                            serialPort = new(string.Format("COM{0}", ComPort))
                            {
                                ReadTimeout = CommTimeout,
                                WriteTimeout = CommTimeout,
                                Parity = SerialSetting.Parity,
                                BaudRate = SerialSetting.BaudRate,
                                DataBits = SerialSetting.DataBits,
                                StopBits = SerialSetting.StopBits
                            };

                            // Open throws if the port is missing or in use. Any exception in this
                            // block goes to the catch below and counts as a failed connect.
                            serialPort.Open();
                            ConnectedCallBack connectedCallBack=null;
                            lock (_lockObject)
                            {
                                _serialPort = serialPort;
                                connectedCallBack = OnConnected;
                                IsConnected = true;
                            }
                            connectedCallBack?.Invoke(this);
                        }
                        catch
                        {
                            // serialPort stays null if the constructor threw, and Close is tried
                            // only if the port actually opened.
                            if (serialPort != null)
                            {
                                if (serialPort.IsOpen)
                                {
                                    try { serialPort.Close(); } catch { }
                                }
                                serialPort.Dispose();
                            }

                            ConnectFailedCallBack connectFailedCallBack = null;
                            lock (_lockObject)
                            {
                                connectFailedCallBack = OnConnectFailed;
                            }
                            connectFailedCallBack?.Invoke(this);

                            // Spaces retries one ConnectTimeout apart. Cancellation here throws
                            // OperationCanceledException and ends the loop.
                            await Task.Delay(ConnectTimeout, cancellationToken);
                        }
                    }
                    else
                    {
                        CheckConnection();
                        await WaitNextConnectionCheckAsync(cancellationToken);
                    }
                }
            }
            catch (OperationCanceledException) { }
            finally
            {
                // Runs however the loop ends, so the port is always closed when RunAsync returns.
                Close();
            }
        }

        /// <summary>
        /// 检查连接
        /// </summary>
        /// <returns></returns>
        private void CheckConnection()
        {
            lock (_lockObject)
            {
                // A null port occurs only while IsConnected is false, and then Close does nothing.
                // A port whose IsOpen turned false is closed through Close, so OnDisconnected is
                // raised.
                if (_serialPort?.IsOpen != true)
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="data">要发送的数据</param>
        /// <returns>>=0：发送的数据数量，-1：发送失败</returns>
        public override async Task<int> SendAsync(byte[] data, CancellationToken cancellationToken)
        {
            using var linkedCts = GetTimeoutTokenSource(cancellationToken);
            if (await ConnectCheckAsync(linkedCts.Token))
            {
                SerialPort portToSend = null;
                lock (_lockObject)
                {
                    if (IsConnected)
                    {
                        portToSend = _serialPort;
                    }
                }
                if (portToSend != null)
                {
                    try
                    {
                        // The wait comes before clearing and writing, so at least _silentInterval
                        // of idle line separates this frame from earlier traffic. The same token
                        // can cancel both the delay and the write.
                        await TaskUtility.PreciseDelay(_silentInterval, linkedCts.Token);
                        // Clearing the input drops late or stray reply bytes, so the next
                        // RecvAsync sees only the answer to this frame.
                        DiscardBuffer(portToSend);
                        await portToSend.BaseStream.WriteAsync(data, 0, data.Length).WithCancellation(linkedCts.Token);
                        return data.Length;
                    }
                    catch (OperationCanceledException)
                    {
                        // Only the caller's cancellation propagates; any other cancellation or
                        // error closes the port and returns -1.
                        cancellationToken.ThrowIfCancellationRequested();
                    }
                    catch (Exception) { }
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
        /// <returns>>=0：接收的数量，-1：接收失败</returns>
        public override async Task<int> RecvAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            using var linkedCts = GetTimeoutTokenSource(cancellationToken);
            if (await ConnectCheckAsync(linkedCts.Token))
            {
                SerialPort portToReceive = null;
                lock (_lockObject)
                {
                    if (IsConnected)
                    {
                        portToReceive = _serialPort;
                    }
                }

                if (portToReceive != null)
                {
                    try
                    {
                        // A read of 0 bytes is returned as 0 and does not close the port.
                        return await portToReceive.BaseStream.ReadAsync(buffer, offset, count).WithCancellation(linkedCts.Token);
                    }
                    catch (OperationCanceledException)
                    {
                        // The abandoned read stays pending on the port, so the port is closed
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

        /// <summary>
        /// 清空串口缓存
        /// </summary>
        /// <param name="serialPort">串口</param>
        private void DiscardBuffer(SerialPort serialPort)
        {
            // Clears the driver's receive buffer and then its transmit buffer.
            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();
        }

        /// <summary>
        /// 关闭串口连接
        /// </summary>
        protected override void Close()
        {
            ConnectedCallBack connectedCallBack = null;
            lock (_lockObject)
            {
                // Acts only on the first Close after a successful open, so OnDisconnected is
                // raised once per connection.
                if (IsConnected)
                {
                    // Close errors are ignored because the port is disposed and dropped
                    // regardless.
                    try { _serialPort?.Close(); } catch { }
                    _serialPort?.Dispose();
                    _serialPort = null;
                    SkipConnectionCheckWait();

                    connectedCallBack = OnDisconnected;
                    IsConnected = false;
                }
            }
            // The handler was captured under the lock and runs after Close releases its own lock.
            connectedCallBack?.Invoke(this);
        }

        public override string ToString()
        {
            return $"{nameof(SerialClient)} (COM{ComPort}. {SerialSetting})";
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as SerialClient);
        }

        public bool Equals(SerialClient other)
        {
            // Matches on ComPort alone; a null or non-SerialClient argument gives false.
            return other != null &&
                   ComPort == other.ComPort;
        }

        public override int GetHashCode()
        {
            // Hashes only ComPort, matching Equals.
            return 2133653761 + ComPort.GetHashCode();
        }
    }
}
