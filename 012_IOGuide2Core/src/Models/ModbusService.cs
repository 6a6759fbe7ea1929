namespace IOGuide2.Core.Models
{
    public static class ModbusService
    {
        /// <summary>
        /// CRC-16/Modbus, low byte first.
        /// </summary>
        public static byte[] CalculateCrc(byte[] data)
        {
            ushort crc = 0xFFFF;

            foreach (byte value in data)
            {
                crc ^= value;
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 0x0001) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }

            return new[] { (byte)(crc & 0xFF), (byte)(crc >> 8) };
        }

        /// <summary>
        /// Little-endian byte pairs to registers; an odd last byte is the low byte of the last register.
        /// </summary>
        public static ushort[] BytesToHostUInt16(byte[] bytes)
        {
            var registers = new ushort[(bytes.Length + 1) / 2];

            for (int i = 0; i < bytes.Length; i++)
                registers[i / 2] |= (ushort)(bytes[i] << (i % 2 == 0 ? 0 : 8));

            return registers;
        }

        /// <summary>
        /// Big-endian byte pairs (network order) to registers.
        /// </summary>
        public static ushort[] NetworkBytesToHostUInt16(byte[] networkBytes)
        {
            var registers = new ushort[(networkBytes.Length + 1) / 2];

            for (int i = 0; i < networkBytes.Length; i++)
                registers[i / 2] |= (ushort)(networkBytes[i] << (i % 2 == 0 ? 8 : 0));

            return registers;
        }
    }
}
