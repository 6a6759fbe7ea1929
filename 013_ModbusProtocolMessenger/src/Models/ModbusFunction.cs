/*
 * Defines one class per supported Modbus function. Each knows its code, its labels, whether it
 * sends data and whether the quantity can be edited. Send takes the bytes parsed from hex input,
 * sizes them with Padding, converts them to registers or coils and calls the NModbus master. It
 * sets message to a readable summary and returns reply bytes for reads or null for writes. No
 * exception is caught here, so device and argument errors reach the caller.
 */
using System.Linq;
using ModbusProtocolMessenger.Utilities;
using NModbus;
using NModbus.Data;
using NModbus.Message;

namespace ModbusProtocolMessenger.Models
{
    public abstract class ModbusFunction
    {
        /// <summary>
        /// Function 3 shows "03, Read Holding Registers (output word)"; an empty Description drops
        /// the parentheses.
        /// </summary>
        public string DisplayName => $"{FunctionCode:D2}, {Name}" + (string.IsNullOrEmpty(Description) ? null : $" ({Description})");

        public abstract string Name { get; }
        public abstract string Description { get; }
        public abstract byte FunctionCode { get; }
        public abstract string Unit { get; }
        public abstract bool IsWritable { get; }
        public abstract bool IsQuantityEditable { get; }

        /// <summary>
        /// numberOfPoints counts words or bits as Unit says, and diagnostics reads startAddress as
        /// its sub-function code.
        /// </summary>
        public abstract byte[] Send(IModbusMaster modbusMaster, byte slaveAddress, ushort startAddress, ushort numberOfPoints, byte[] sendData, out string message);
    }

    internal class DiagnosticsFunction : ModbusFunction
    {
        public override string Name => "Diagnostics";
        public override string Description => string.Empty;
        public override byte FunctionCode => 8;
        public override string Unit => string.Empty;
        public override bool IsWritable => true;
        public override bool IsQuantityEditable => true;

        public override byte[] Send(IModbusMaster modbusMaster, byte slaveAddress, ushort startAddress, ushort numberOfPoints, byte[] sendData, out string message)
        {
            // Two bytes per data word: 2 points cut or pad the input to 4 bytes, which become 2
            // words with the first byte high.
            int unit = numberOfPoints * 2;
            sendData = sendData.Padding(unit).ToArray();
            var registers = ByteArrayUtility.ToUShortArray(sendData);
            message = $"{Name} with sub-function 0x{startAddress:X4} and data 0x{ByteArrayUtility.ToHexString(registers)}.";
            var buffer = modbusMaster.Diagnostics(slaveAddress, startAddress, registers);
            // Serial replies lose their last two bytes here, while TCP replies are returned whole.
            if (modbusMaster.Transport is IModbusSerialTransport)
            {
                buffer = buffer.Take(buffer.Length - 2).ToArray(); // CRC
            }
            return buffer;
        }
    }

    internal class WriteMultipleRegistersFunction : ModbusFunction
    {
        public override string Name => "Write Multiple Registers";
        public override string Description => "output words";
        public override byte FunctionCode => 16;
        public override string Unit => "Word";
        public override bool IsWritable => true;
        public override bool IsQuantityEditable => true;

        public override byte[] Send(IModbusMaster modbusMaster, byte slaveAddress, ushort startAddress, ushort numberOfPoints, byte[] sendData, out string message)
        {
            // Three registers take 6 bytes; extra input is cut, and missing input becomes zero
            // words.
            int unit = numberOfPoints * 2;
            sendData = sendData.Padding(unit).ToArray();
            var registers = ByteArrayUtility.ToUShortArray(sendData);
            message = $"Write 0x{ByteArrayUtility.ToHexString(registers)} to {numberOfPoints} registers starting at address 0x{startAddress:X4}.";
            modbusMaster.WriteMultipleRegisters(slaveAddress, startAddress, registers);
            return null;
        }
    }

    internal class WriteMultipleCoilsFunction : ModbusFunction
    {
        public override string Name => "Write Multiple Coils";
        public override string Description => "output bits";
        public override byte FunctionCode => 15;
        public override string Unit => "Bit";
        public override bool IsWritable => true;
        public override bool IsQuantityEditable => true;

        public override byte[] Send(IModbusMaster modbusMaster, byte slaveAddress, ushort startAddress, ushort numberOfPoints, byte[] sendData, out string message)
        {
            // Rounds up to whole bytes, so 10 coils need 2.
            int unit = ByteArrayUtility.GetByteLength(numberOfPoints);
            sendData = sendData.Padding(unit).ToArray();
            // The result has one bool per bit of the padded bytes, so 10 points give 16 bools, and
            // numberOfPoints is passed separately to say how many count.
            var coils = ApplyMask(sendData, numberOfPoints);
            message = $"Write 0x{ByteArrayUtility.ToHexString(coils)} to {numberOfPoints} coils starting at address 0x{startAddress:X4}.";
            // The request is built by hand and sent through the custom-message path, and the reply
            // is parsed as a WriteMultipleCoilsResponse.
            var req = new WriteMultipleCoilsMessage(slaveAddress, startAddress, numberOfPoints, coils);
            modbusMaster.ExecuteCustomMessage<WriteMultipleCoilsResponse>(req);
            return null;
        }

        /// <summary>
        /// Edits the passed array in place, so Send gives it the padded copy. For 10 bits, index is
        /// 1 and the mask is 2^2-1 = 3, which keeps only bits 8 and 9. When bitLength is a multiple
        /// of 8, index equals the padded length and nothing is masked.
        /// </summary>
        private bool[] ApplyMask(byte[] bytes, int bitLength)
        {
            int index = bitLength / 8;
            if (index < bytes.Length)
            {
                byte mask = (byte)(System.Math.Pow(2, bitLength % 8) - 1); // 0b00000111(3 bits) etc..
                bytes[index] &= mask;
            }

            var bitArray = new System.Collections.BitArray(bytes);
            var coils = new bool[bitArray.Length];
            bitArray.CopyTo(coils, 0);
            return coils;
        }
    }

    internal class WriteSingleRegisterFunction : ModbusFunction
    {
        public override string Name => "Write Single Register";
        public override string Description => "1 word output";
        public override byte FunctionCode => 6;
        public override string Unit => string.Empty;
        public override bool IsWritable => true;
        public override bool IsQuantityEditable => false;

        public override byte[] Send(IModbusMaster modbusMaster, byte slaveAddress, ushort startAddress, ushort numberOfPoints, byte[] sendData, out string message)
        {
            // Exactly two bytes with the first one high: input "12" pads to 12 00 and is sent as
            // 0x1200.
            sendData = sendData.Padding(2).ToArray();
            var registers = ByteArrayUtility.ToUShortArray(sendData);
            message = $"Write 0x{ByteArrayUtility.ToHexString(registers)} to a single register at address 0x{startAddress:X4}.";
            // The two-byte input always gives one word, so FirstOrDefault never falls back to 0.
            modbusMaster.WriteSingleRegister(slaveAddress, startAddress, registers.FirstOrDefault());
            return null;
        }
    }

    internal class WriteSingleCoilFunction : ModbusFunction
    {
        /// <summary>
        /// These are the only accepted byte patterns for coil on and off.
        /// </summary>
        public static readonly byte[] TrueValue = [0xFF, 0x00];
        public static readonly byte[] FalseValue = [0x00, 0x00];

        public override string Name => "Write Single Coil";
        public override string Description => "1 bit output";
        public override byte FunctionCode => 5;
        public override string Unit => string.Empty;
        public override bool IsWritable => true;
        public override bool IsQuantityEditable => false;

        public override byte[] Send(IModbusMaster modbusMaster, byte slaveAddress, ushort startAddress, ushort numberOfPoints, byte[] sendData, out string message)
        {
            // "FF" pads to FF 00 and counts as true; "01" pads to 01 00 and is rejected.
            sendData = sendData.Padding(2).ToArray();
            if (!sendData.SequenceEqual(TrueValue) && !sendData.SequenceEqual(FalseValue))
            {
                throw new System.Exception($"The send data of function {FunctionCode} must be 0xFF00(true) or 0x0000(false)");
            }

            message = $"Write 0x{ByteArrayUtility.ToHexString(sendData)} to a single coil at address 0x{startAddress:X4}.";
            bool coilValue = sendData.SequenceEqual(TrueValue);
            modbusMaster.WriteSingleCoil(slaveAddress, startAddress, coilValue);
            return null;
        }
    }

    internal class ReadInputRegistersFunction : ModbusFunction
    {
        public override string Name => "Read Input Registers";
        public override string Description => "input word";
        public override byte FunctionCode => 4;
        public override string Unit => "Word";
        public override bool IsWritable => false;
        public override bool IsQuantityEditable => true;

        public override byte[] Send(IModbusMaster modbusMaster, byte slaveAddress, ushort startAddress, ushort numberOfPoints, byte[] sendData, out string message)
        {
            message = $"Read {numberOfPoints} registers starting at address 0x{startAddress:X4}.";
            // Each returned word becomes two bytes with the high byte first, so 0x1234 gives 12
            // 34.
            return ByteArrayUtility.FromUShortArray(modbusMaster.ReadInputRegisters(slaveAddress, startAddress, numberOfPoints));
        }
    }

    internal class ReadHoldingRegistersFunction : ModbusFunction
    {
        public override string Name => "Read Holding Registers";
        public override string Description => "output word";
        public override byte FunctionCode => 3;
        public override string Unit => "Word";
        public override bool IsWritable => false;
        public override bool IsQuantityEditable => true;

        public override byte[] Send(IModbusMaster modbusMaster, byte slaveAddress, ushort startAddress, ushort numberOfPoints, byte[] sendData, out string message)
        {
            message = $"Read {numberOfPoints} registers starting at address 0x{startAddress:X4}.";
            // Uses the same word-to-byte layout as input registers.
            return ByteArrayUtility.FromUShortArray(modbusMaster.ReadHoldingRegisters(slaveAddress, startAddress, numberOfPoints));
        }
    }

    internal class ReadDiscreteInputsFunction : ModbusFunction
    {
        public override string Name => "Read Discrete Inputs";
        public override string Description => "input bits";
        public override byte FunctionCode => 2;
        public override string Unit => "Bit";
        public override bool IsWritable => false;
        public override bool IsQuantityEditable => true;

        public override byte[] Send(IModbusMaster modbusMaster, byte slaveAddress, ushort startAddress, ushort numberOfPoints, byte[] sendData, out string message)
        {
            message = $"Read {numberOfPoints} inputs starting at address 0x{startAddress:X4}.";
            // Bits are packed with the first input in bit 0 of the first byte, so first and third
            // on give 05.
            return ByteArrayUtility.FromBoolArray(modbusMaster.ReadInputs(slaveAddress, startAddress, numberOfPoints));
        }
    }

    internal class ReadCoilsFunction : ModbusFunction
    {
        public override string Name => "Read Coils";
        public override string Description => "output bits";
        public override byte FunctionCode => 1;
        public override string Unit => "Bit";
        public override bool IsWritable => false;
        public override bool IsQuantityEditable => true;

        public override byte[] Send(IModbusMaster modbusMaster, byte slaveAddress, ushort startAddress, ushort numberOfPoints, byte[] sendData, out string message)
        {
            message = $"Read {numberOfPoints} coils starting at address 0x{startAddress:X4}.";
            // Uses the same bit packing as discrete inputs.
            return ByteArrayUtility.FromBoolArray(modbusMaster.ReadCoils(slaveAddress, startAddress, numberOfPoints));
        }
    }
}
