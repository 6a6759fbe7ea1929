using System;

namespace IOGuide2.Core.Models
{
    /// <summary>
    /// Communication Bus Type 정의
    /// </summary>
    [Flags]
    public enum CommBusType
    {
        None = 0x0000,
        ModbusTCP = 0x0001,
        ModbusRTU = 0x0002,
    }
}
