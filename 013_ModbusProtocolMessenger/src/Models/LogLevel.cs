namespace ModbusProtocolMessenger.Models
{
    public enum LogLevel
    {
        Info,
        Error,
    }
}
