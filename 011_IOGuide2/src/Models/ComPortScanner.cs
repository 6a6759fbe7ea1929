/*
 * Scans one serial port by polling each node address in the configured range over a Modbus serial
 * port borrowed from CommManager. Every NA item found is added to ScannedNAList, and progress
 * reports the share of addresses done. Release of the port is requested in finally on every path.
 * Cancellation ends the scan quietly, and other failures are logged.
 */
using IOGuide2.Core.Models;
using IOGuide2.Managers;
using IOGuide2.Services;
using IOGuide2.ViewModel;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace IOGuide2.Models
{
    public class ComPortScanner : Scanner<RTUCommBus>
    {
        private readonly int _comPort;
        private readonly SerialScanSettingViewModel _scanSetting;

        public ComPortScanner(int comPort, SerialScanSettingViewModel scanSetting, string portName) : base(portName)
        {
            _comPort = comPort;
            _scanSetting = scanSetting ?? throw new ArgumentNullException(nameof(scanSetting));
        }

        public override async Task ScanAsync(ScanInterfaceProgress progress, CancellationToken cancelToken)
        {
            RTUCommBus serialCommBus = null;
            try
            {
                byte minNode = _scanSetting.MinNodeAddress;
                byte maxNode = _scanSetting.MaxNodeAddress;
                // Inclusive count of addresses; e.g. min 1 and max 10 give 10, so after node 5
                // progress is 5/10 = 0.5.
                int nodeRange = (maxNode - minNode + 1);

                serialCommBus = _scanSetting.CreateSerialCommBus(_comPort, minNode);
                if (CommManager.This.AllocateCommPort(serialCommBus) is ModbusSerialCommPort commPort)
                {
                    for (int nodeAddress = minNode; nodeAddress <= maxNode; nodeAddress++)
                    {
                        // Both the port and the bus carry the address, so each is set before every
                        // ScanAsync call.
                        commPort.SlaveAddress = (byte)nodeAddress;
                        serialCommBus.NodeAddress = (byte)nodeAddress;

                        var naScanItem = await CommManager.This.ScanAsync(commPort, serialCommBus, cancelToken);
                        if(naScanItem != null)
                            ScannedNAList.Add(naScanItem);
                        cancelToken.ThrowIfCancellationRequested();

                        progress.Report(this, (float)(nodeAddress - minNode + 1) / nodeRange);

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
                // Full progress is still reported after a logged failure or when no Modbus serial
                // port was allocated, but not on cancel.
                if (!cancelToken.IsCancellationRequested) progress.Report(this, 1.0f);
                await CommManager.This.ReleaseCommPortAsync(serialCommBus);
            }
        }
    }
}
