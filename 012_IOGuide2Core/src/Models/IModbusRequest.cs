namespace IOGuide2.Core.Models
{
    /// <summary>
    /// Modbus Request Message Interface 정의
    /// </summary>
    public interface IModbusRequest : IModbusMessage
    {
        bool ValidateResponse(IModbusMessage response);
    }
}
