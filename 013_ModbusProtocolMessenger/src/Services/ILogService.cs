namespace ModbusProtocolMessenger.Services
{
    public interface ILogService
    {
        void Info(string header, string message);
        void Error(string header, string message);
    }
}
