/*
 * Discovers devices reachable from one local IPv4 address by broadcasting a UDP get request and
 * starting a TCP scan for every reply until ScanTimeout runs out. ScanAsync links the caller's
 * token with a timeout. Cancelling that linked source closes the UDP socket, which ends the
 * receive loop, and also stops the time-based progress ticker. TCP scans get only the caller's
 * token and are awaited before ScanAsync returns.
 */
using Common.SolmetorParam.Ports;
using IOGuide2.Core.Extensions;
using IOGuide2.Core.Models;
using IOGuide2.Managers;
using IOGuide2.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace IOGuide2.Models
{
    public class NetworkScanner : Scanner<TCPCommBus>
    {
        public const int BUFFER_SIZE = 4096;
        public IPEndPoint LocalEP { get; }
        public IPEndPoint RemoteEP { get; }
        public IPAddress SubnetMask { get; }
        /// <summary>
        /// Milliseconds, used both as the discovery window and as the span over which progress
        /// climbs to 100%.
        /// </summary>
        public int ScanTimeout { get; }


        public NetworkScanner(string name, IPEndPoint localEP, IPAddress subnetMask
            , int remotePort, int scanTimeout) : base(name)
        {
            LocalEP = localEP;
            RemoteEP = new IPEndPoint(IPAddress.Broadcast, remotePort);
            SubnetMask = subnetMask;
            ScanTimeout = scanTimeout;
        }
        public override async Task ScanAsync(ScanInterfaceProgress progress, CancellationToken cancelToken)
        {
            try
            {
                using (CancellationTokenSource timeoutCts = new CancellationTokenSource(ScanTimeout))
                using (CancellationTokenSource linkedCts = CancellationTokenSource.CreateLinkedTokenSource(cancelToken, timeoutCts.Token))
                {
                    Task progressTask = UpdateProgressAsync(progress, ScanTimeout, linkedCts.Token);
                    try
                    {
                        await DiscoverNetworkAdapterAsync(linkedCts, cancelToken);
                    }
                    finally
                    {
                        // Cancels the linked source even when discovery ended early, so the
                        // progress ticker stops and its cancellation is swallowed.
                        linkedCts.Cancel();
                        try { await progressTask; }
                        catch (OperationCanceledException) { }
                    }
                }
            }
            catch (OperationCanceledException) { return; }
            catch (Exception e)
            {
                LogService.This.AddLogWithException(AutoScanCode.ScanFailed, e, Name);
            }
            finally { if (!cancelToken.IsCancellationRequested) progress.Report(this, 1.0f); }
        }

        private async Task DiscoverNetworkAdapterAsync(CancellationTokenSource linkedCts, CancellationToken cancelToken)
        {
            List<Task> tcpScanTasks = new List<Task>();
            try
            {
                using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                {
                    socket.ReceiveBufferSize = BUFFER_SIZE;
                    socket.EnableBroadcast = true;
                    socket.Bind(LocalEP);

                    // Closing the socket interrupts the pending receive once the window ends or
                    // the caller cancels.
                    linkedCts.Token.Register(() =>
                    {
                        socket?.Close();
                    });


                    SolmetorUdpGetRequest packet = new SolmetorUdpGetRequest((ushort)DeviceType.IO, (ushort)DeviceID.None);

                    await socket.SendToAsync(new ArraySegment<byte>(packet.ToArray()), SocketFlags.None, RemoteEP);
                    while (!linkedCts.IsCancellationRequested)
                    {
                        var receiveBuffer = new ArraySegment<byte>(new byte[BUFFER_SIZE]);
                        // Each reply gets a new buffer because the TCP scan task keeps the array
                        // while the loop receives the next one.
                        var result = await socket.ReceiveFromAsync(receiveBuffer, SocketFlags.None, new IPEndPoint(IPAddress.Any, 0));
                        if (result.ReceivedBytes <= 0) continue;
                        // Scans are started without awaiting so replies keep being read. They get
                        // the caller's token, not the linked one, so the timeout does not abort a
                        // scan already started.
                        tcpScanTasks.Add(TcpScanAsync(receiveBuffer.Array, cancelToken));
                    }
                }
            }
            catch (ObjectDisposedException) 
            {
                // socket이 dispose된 경우 강제 종료됨 (cancellation)
            }
            catch(SocketException se)
            {
                // AddressNotAvailable is treated as nothing to scan on this address. Other socket
                // errors propagate to ScanAsync and are logged there.
                if(se.SocketErrorCode != SocketError.AddressNotAvailable)
                    throw;
            }
            catch { throw; }
            finally
            {
                // Runs on every exit path, so discovery does not finish before all started TCP
                // scans have.
                await Task.WhenAll(tcpScanTasks);
            }
        }

        private async Task UpdateProgressAsync(ScanInterfaceProgress progress, int timeout, CancellationToken cancelToken)
        {
            // Splits the window into 100 steps; e.g. 3000 ms gives 30 ms per 1% step, and integer
            // division truncates.
            int delay = timeout / 100;
            for(int i = 1; i <= 100; i++)
            {
                progress.Report(this, i * 0.01f);
                await Task.Delay(delay, cancelToken);
            }
        }

        private async Task TcpScanAsync(byte[] data, CancellationToken cancelToken)
        {
            TCPCommBus tcpCommBus = null;
            try
            {
                var packet = new SolmetorUdpDeviceResponse(new SolmetorUdpGetResponse(data).Data);
                // Replies from devices outside this adapter's subnet are ignored, so only devices
                // on the same subnet are scanned here.
                if ( LocalEP.Address.IsInSubnet(packet.IPAddress, SubnetMask))
                {
                    tcpCommBus = new TCPCommBus(packet.IPAddress);
                    if (CommManager.This.AllocateCommPort(tcpCommBus) is ICommPort commPort)
                    {
                        var naScanItem = await CommManager.This.ScanAsync(commPort, tcpCommBus, cancelToken);
                        if(naScanItem != null)
                            lock (ScannedNAList) ScannedNAList.Add(naScanItem);
                    }
                }
            }
            catch (OperationCanceledException) { }
            catch (Exception e)
            {
                LogService.This.AddLogWithException(AutoScanCode.ScanFailed, e, Name);
            }
            finally
            {
                if (tcpCommBus != null) await CommManager.This.ReleaseCommPortAsync(tcpCommBus);
            }
        }
    }
}
