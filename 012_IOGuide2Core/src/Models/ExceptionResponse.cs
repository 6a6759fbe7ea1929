/*
 * Represents a Modbus exception reply parsed from a three-byte frame: address, function code and
 * exception code. ToString turns the exception code into readable text through a fixed lookup
 * table. ModbusPacket.BuildMessage creates this type when the function byte is above 0x80, and it
 * cannot be serialized.
 */
using System;
using System.Collections.Generic;

namespace IOGuide2.Core.Models
{
    public class ExceptionResponse : ModbusMessage
    {
        /// <summary>
        /// Holds the function byte as received, with its high bit still set, for example 0x83 for a
        /// failed function 0x03.
        /// </summary>
        private byte functionCode;

        private static readonly Dictionary<byte, string> s_exceptionMessages = new Dictionary<byte, string>(9)
        {
            { 0x01, "Illegal Function" },
            { 0x02, "Illegal Data Address" },
            { 0x03, "Illegal Data Value" },
            { 0x04, "Slave Device Failure" },
            { 0x05, "Acknowlege" },
            { 0x06, "Slave Device Busy" },
            { 0x08, "Memory Parity Error" },
            { 0x0A, "Gateway Path Unavailable" },
            { 0x0B, "Gateway Target Device Failed To Respond" },
        };

        public ExceptionResponse() : base(0) { }

        public override int PacketLength => MinimumFrameSize;
        public override int MinimumFrameSize => 3;
        public override byte FunctionCode => functionCode;
        public byte ExceptionCode { get; private set; }

        protected override bool Initialize(byte[] frame)
        {
            functionCode = frame[1];
            ExceptionCode = frame[2];

            return true;
        }

        public override byte[] ToArray()
        {
            throw new NotSupportedException();
        }
        public override string ToString()
        {
            // Codes outside the table, such as 0x07 or 0x09, print as Unknown. The code itself is
            // always shown as two hex digits.
            var message = s_exceptionMessages.ContainsKey(ExceptionCode) ? s_exceptionMessages[ExceptionCode] : "Unknown";

            return $"Modbus Exception Response (0x{ExceptionCode:X2}, {message})";
        }
    }
}
