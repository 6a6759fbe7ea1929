/*
 * Scans the machine's serial ports. One ComPortScanner is created per COM port name, and all of
 * them run in parallel with a shared progress object that reports back through this interface. Any
 * failure is logged instead of thrown.
 */
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Services;
using IOGuide2.ViewModel;
using System;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace IOGuide2.Models
{
    public class SerialScanInterface : ScanInterface
    {
        private readonly SerialScanSettingViewModel _scanSetting;
        public SerialScanInterface(SerialScanSettingViewModel scanSetting) : base(LanguageManager.This.UI["Model.ScanOptions.Serial"])
        {
            _scanSetting = scanSetting ?? throw new ArgumentNullException(nameof(scanSetting));
        }

        public override async Task ScanAsync(ScanProgress progress, CancellationToken cancelToken)
        {
            
            try
            {
                var portNames = SerialPort.GetPortNames().Reverse().ToArray(); // 뒤에서부터
                foreach (var portName in portNames)
                {
                    // Strips COM and parses the rest, e.g. COM12 gives 12; names that do not parse
                    // are skipped.
                    if (!int.TryParse(portName.Replace("COM", string.Empty), out int comPort)) continue;
                    Scanners.Add(new ComPortScanner(comPort, _scanSetting, portName));
                }

                var scannerProgress = new ScanInterfaceProgress(Scanners, x => progress.Report(this, x));
                // Port scanners run at the same time, and each logs its own failures, so WhenAll
                // waits for all of them.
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
