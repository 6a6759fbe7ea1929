/*
 * Start of the I/O device stand-in (not the vendor's device): IODeviceStandIn.exe [address] [port] [modules],
 * default 127.0.0.1 502 DI,DO,TC; UDP discovery on port 8000. Runs until stopped (Ctrl+C).
 */
using System;
using System.Net;
using System.Threading;

namespace IODeviceStandIn
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var address = IPAddress.Parse(args.Length > 0 ? args[0] : "127.0.0.1");
            var modules = args.Length > 2 ? args[2] : "DI,DO,TC";
            var device = new IODevice(address, args.Length > 1 ? int.Parse(args[1]) : 502, 8000, modules);
            device.Start();
            Console.WriteLine($"I/O device stand-in on {address}:{device.Port}, UDP discovery on port {device.DiscoveryPort}, modules {modules}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
