/*
 * Scans the local network through every Ethernet and Wi-Fi adapter. Each IPv4 unicast address
 * becomes a NetworkScanner bound to that address and the local port, and all scanners run in
 * parallel with their progress combined into this interface's report. Errors are logged, and full
 * progress is reported at the end unless the scan was cancelled.
 */
using IOGuide2.Core.Configs;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Services;
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace IOGuide2.Models
{
    public class TcpScanInterface : ScanInterface
    {
        /// <summary>
        /// Discovery window in milliseconds, handed to each NetworkScanner.
        /// </summary>
        public int ScanTime { get; }
        public int LocalPort { get; }
        public int RemotePort { get; }
        

        public TcpScanInterface(int scanTime = NetworkConfig.TCP_SCAN_TIME, int localPort = NetworkConfig.SOLMETOR_UDP_LOCAL_PORT, int remotePort = NetworkConfig.SOLMETOR_UDP_REMOTE_PORT) : base(LanguageManager.This.UI["Model.ScanOptions.TCP"])
        {
            ScanTime = scanTime;
            LocalPort = localPort;
            RemotePort = remotePort;
        }
 
        public override async Task ScanAsync(ScanProgress progress, CancellationToken cancelToken)
        {
            try
            {
                foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces())
                {
                    // Other adapter types, such as loopback or tunnels, are skipped.
                    if (networkInterface.NetworkInterfaceType != NetworkInterfaceType.Wireless80211 &&
                        networkInterface.NetworkInterfaceType != NetworkInterfaceType.Ethernet)
                        continue;
                    foreach (var address in networkInterface.GetIPProperties().UnicastAddresses)
                    {
                        // Only IPv4 addresses are used, since discovery relies on IPv4 broadcast
                        // and subnet masks.
                        if (address.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            var localEP = new IPEndPoint(address.Address, LocalPort);
                            // The name shows the adapter and the address; e.g. an adapter with two
                            // IPv4 addresses gives two scanners.
                            var scanner = new NetworkScanner($"{networkInterface.Name} ({address.Address})", localEP, address.IPv4Mask, RemotePort, ScanTime);
                            Scanners.Add(scanner);
                        }
                    }
                }

                var scannerProgress = new ScanInterfaceProgress(Scanners, x => progress.Report(this, x));
                await Task.WhenAll(Scanners.Select(x => x.ScanAsync(scannerProgress, cancelToken)));
            }
            catch (Exception e)
            {
                LogService.This.AddLog(e, false);
            }
            finally
            {
                if (!cancelToken.IsCancellationRequested) progress.Report(this, 1.0f);
            }
        }
    }
}
