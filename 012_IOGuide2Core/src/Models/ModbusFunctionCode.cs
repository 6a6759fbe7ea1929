namespace IOGuide2.Core.Models
{
    public enum ModbusFunctionCode : byte
    {
        /// <summary>
        /// (Read) Holding Registers.
        /// R0xxxx : 1xxxx // 10xxx
        /// </summary>
        ReadHoldingRegisters = 0x03, //03 (↔)

        /// <summary>
        /// Diagnostics.
        /// </summary>
        Diagnostics = 0x08, //08 (↔)

        /// <summary>
        /// Write Holding Registers.
        /// RW0xxxx : 4xxxx // 40xxx
        /// </summary>
        WriteMultipleRegisters = 0x10, //16 (↔)
    }
}
