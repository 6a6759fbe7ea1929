/*
 * Sends one request off the UI thread: checks the setting, opens a master with a bounded read and write time, runs
 * the function and closes the connection again. Success and failure both go to the log; a device exception reply is
 * shown by its text. Nothing is thrown to the caller, whose splash window waits for the result.
 */
using System;
using System.Threading.Tasks;
using ModbusProtocolMessenger.Models;
using ModbusProtocolMessenger.Utilities;
using NModbus;

namespace ModbusProtocolMessenger.Services
{
    internal class CommService : ICommService
    {
        public const int Timeout = 1000;

        private readonly ILogService _logService;

        public CommService(ILogService logService)
        {
            _logService = logService;
        }

        public async Task<CommResult> CommunicateAsync(ICommSetting commSetting, ModbusFunction modbusFunction, byte slaveAddress, ushort startAddress, ushort numberOfPoints, byte[] sendData)
        {
            try
            {
                string message = null;
                var responseData = await Task.Run(() =>
                {
                    commSetting.Validate();
                    using (var modbusMaster = commSetting.OpenModbusMaster())
                    {
                        modbusMaster.Transport.ReadTimeout = Timeout;
                        modbusMaster.Transport.WriteTimeout = Timeout;
                        return modbusFunction.Send(modbusMaster, slaveAddress, startAddress, numberOfPoints, sendData, out message);
                    }
                });
                _logService.Info("Success", message);
                return new CommResult(responseData);
            }
            catch (Exception ex)
            {
                string error = ex is SlaveException slaveException && ModbusExtendUtility.ExceptionMessages.TryGetValue(slaveException.SlaveExceptionCode, out var text)
                    ? text
                    : ex.Message;
                _logService.Error("Failed", error);
                return new CommResult(null);
            }
        }
    }
}
