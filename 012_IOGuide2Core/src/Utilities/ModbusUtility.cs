/*
 * Provides fixed Modbus register descriptors (address and length) for device identity and I/O
 * image sizes, plus a per-slot I/O descriptor. An extension reads the CRC stored at the end of a
 * message frame.
 */
using System;

using IOGuide2.Core.Models;

namespace IOGuide2.Core.Utilities;

public static class MODBUSCommInfo
{
    public static ModbusCommInfo GetIOCommInfo(int index, ushort address, ushort size)
    {
        // Each slot index is offset by 32 addresses; e.g. index 2 with address 0x10 gives 0x10 +
        // 64 = 0x50, and the ushort cast wraps any overflow.
        return new(address: (ushort)(address + 32 * index), length: size);
    }

    public static readonly ModbusCommInfo ProductCode = new(address: 0x1002, length: sizeof(ushort));

    public static readonly ModbusCommInfo Revision = new(address: 0x1003, length: sizeof(ushort));

    public static readonly ModbusCommInfo InputImageBitSize = new(address: 0x1108, length: sizeof(ushort));

    public static readonly ModbusCommInfo OutputImageBitSize = new(address: 0x1109, length: sizeof(ushort));

    public static readonly ModbusCommInfo ExpansionSlotNo = new(address: 0x1110, length: sizeof(ushort));
}

public static class ModbusUtility
{
    public static ushort GetCRC(this byte[] message)
    {
        if (message == null) throw new ArgumentNullException(nameof(message));
        if (message.Length < 4) throw new ArgumentException($"{nameof(message)} must be at least four bytes long");
        // Returns the CRC already stored in the last two bytes rather than computing one, in the
        // machine's byte order; e.g. a frame ending 0x34, 0x12 gives 0x1234 on little-endian
        // hardware.
        return BitConverter.ToUInt16(message, message.Length - 2);
    }
}
