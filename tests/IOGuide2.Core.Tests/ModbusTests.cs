/*
 * Checks Modbus request framing and reply parsing for TCP and RTU against literal byte frames. The
 * protocol singletons build each request, which is compared byte for byte. Each reply is parsed
 * against the request that produced it: an incomplete frame or a bad CRC gives null, a mismatched
 * reply or an exception reply throws, and anything else gives a typed response. The frames show
 * that register data goes onto and comes off the wire high byte first, while the message data
 * holds each register's bytes low byte first.
 */
using IOGuide2.Core.Models;
using System.Linq;
using Xunit;

namespace IOGuide2.Core.Tests
{
    public class ModbusTests
    {
        /// <summary>
        /// Turns space-separated hex pairs into bytes, so "01 0A" becomes 0x01, 0x0A.
        /// </summary>
        static byte[] Hex(string text) => text.Split(' ').Select(x => System.Convert.ToByte(x, 16)).ToArray();

        [Fact]
        public void ReadHoldingRegistersOverTcp()
        {
            var request = new ModbusTcpPacket(0, 0, ModbusTcpProtocol.This.GetRequestMessage(1, ModbusFunctionCode.ReadHoldingRegisters, new ModbusCommInfo(0x2011, 8)));
            // The MBAP header holds transaction 0, protocol 0 and length 6, then come unit 1,
            // function 3, start 0x2011 and a quantity of 4 registers, because the size 8 given to
            // ModbusCommInfo counts bytes.
            Assert.Equal(Hex("00 00 00 00 00 06 01 03 20 11 00 04"), request.ToArray());

            var reply = ModbusTcpProtocol.This.GetResponseMessage(request, Hex("00 00 00 00 00 0B 01 03 08 11 22 33 44 55 66 77 88"));
            // In the data, each register's two bytes are reversed, so 11 22 becomes 22 11.
            Assert.Equal(Hex("22 11 44 33 66 55 88 77"), ((IModbusMessageWithData)reply).Data.Bytes);
        }

        [Fact]
        public void TcpReplyInTwoPiecesIsWaitedFor()
        {
            var request = new ModbusTcpPacket(3, 0, ModbusTcpProtocol.This.GetRequestMessage(1, ModbusFunctionCode.ReadHoldingRegisters, new ModbusCommInfo(0x1113, 6)));
            var reply = Hex("00 03 00 00 00 09 01 03 06 0A 01 10 01 20 02");

            // The header announces 9 bytes after the length field, 15 in all, and 8 bytes stop
            // inside that PDU, so the parser returns null and the caller reads more.
            Assert.Null(ModbusTcpProtocol.This.GetResponseMessage(request, reply.Take(8).ToArray()));
            var data = ((IModbusMessageWithData)ModbusTcpProtocol.This.GetResponseMessage(request, reply)).Data;
            // ToArray gives the register values as they came high byte first on the wire, so 0A 01
            // becomes 0x0A01.
            Assert.Equal(new ushort[] { 0x0A01, 0x1001, 0x2002 }, data.ToArray());
        }

        [Fact]
        public void WriteMultipleRegistersOverTcp()
        {
            var request = new ModbusTcpPacket(0x0D, 0, ModbusTcpProtocol.This.GetRequestMessage(1, ModbusFunctionCode.WriteMultipleRegisters, new ModbusCommInfo(0x0800, 4), Hex("11 22 33 44")));
            // Length 11 covers unit 1, function 0x10, start 0x0800, quantity 2, byte count 4 and
            // the four data bytes, with each register's pair swapped.
            Assert.Equal(Hex("00 0D 00 00 00 0B 01 10 08 00 00 02 04 22 11 44 33"), request.ToArray());

            Assert.IsType<WriteMultipleRegistersResponse>(ModbusTcpProtocol.This.GetResponseMessage(request, Hex("00 0D 00 00 00 06 01 10 08 00 00 02")));
            // The echoed quantity of 1 does not match the 2 registers written, so the reply is
            // refused with an exception.
            Assert.Throws<System.Exception>(() => ModbusTcpProtocol.This.GetResponseMessage(request, Hex("00 0D 00 00 00 06 01 10 08 00 00 01")));
        }

        [Fact]
        public void ExceptionReplyThrowsModbusException()
        {
            var request = new ModbusTcpPacket(0x12, 0, ModbusTcpProtocol.This.GetRequestMessage(1, ModbusFunctionCode.ReadHoldingRegisters, new ModbusCommInfo(0xFF00, 2)));
            var ex = Assert.Throws<ModbusException>(() => ModbusTcpProtocol.This.GetResponseMessage(request, Hex("00 12 00 00 00 03 01 83 02")));
            // Function 0x83 is function 3 with the high bit set, the standard exception reply, and
            // code 02 is the standard Illegal Data Address.
            Assert.Contains("Illegal Data Address", ex.Message);
        }

        [Fact]
        public void DiagnosticsOverRtuAndCrcCheck()
        {
            var request = ModbusRtuProtocol.This.GetRequestPacket(1, ModbusFunctionCode.Diagnostics, new ModbusDiagCommInfo(0, 2), Hex("CD AB"));
            // The frame holds unit 1, function 8, subfunction 0, the data AB CD swapped from the
            // given CD AB, and then the two CRC bytes.
            Assert.Equal(Hex("01 08 00 00 AB CD 5E AE"), request.ToArray());

            var echo = (DiagnosticsResponse)ModbusRtuProtocol.This.GetResponseMessage(request, Hex("01 08 00 00 AB CD 5E AE"));
            Assert.Equal(0xABCD, echo.Data[0]);
            // Changing one CRC byte makes the check fail, and a frame cut off before its CRC also
            // returns null instead of throwing.
            Assert.Null(ModbusRtuProtocol.This.GetResponseMessage(request, Hex("01 08 00 00 AB CD 5E AF")));
            Assert.Null(ModbusRtuProtocol.This.GetResponseMessage(request, Hex("01 08 00 00 AB")));
        }
    }
}
