/*
 * Wraps a Modbus message in a TCP frame: a six-byte header of transaction ID, protocol ID and
 * length, then the message bytes. Parsing reads the header and checks that the frame holds the
 * announced length. It then builds the reply from the bytes after the header. Validation checks
 * the message against the request and requires both IDs to match.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;

namespace IOGuide2.Core.Models
{
    public class ModbusTcpPacket : ModbusPacket
    {
        /// <summary>
        /// The value 6 is also the header size, used both in FromArray's length check and as
        /// ToArray's starting capacity.
        /// </summary>
        public override int MinimumFrameLength => 6;
        public override int MaximumFrameLength => 260;

        public ushort TransactionID { get; private set; }
        public ushort ProtocolID { get; private set; }
        public ushort Length { get; private set; }

        public ModbusTcpPacket() { }
        public ModbusTcpPacket(ushort transactionID, ushort protocolID, IModbusMessage message)
        {
            TransactionID = transactionID;
            ProtocolID = protocolID;
            Message = message ?? throw new ArgumentNullException(nameof(message));
            // Length is the message's PacketLength, which counts the slave address byte, for
            // example 6 for a holding register read.
            Length = (ushort)message.PacketLength;
        }

        public override bool FromArray(byte[] frame)
        {
            if (frame.Length >= MinimumFrameLength && frame.Length <= MaximumFrameLength)
            {
                try
                {
                    TransactionID = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(frame, 0));
                    ProtocolID = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(frame, 2));
                    Length = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(frame, 4));
                    // The announced length must fit after the header: Length 6 needs at least 12
                    // bytes. Any extra bytes are passed on to BuildMessage.
                    if (frame.Length < MinimumFrameLength + Length)
                        return false;
                    // Skip(6) drops the header, so the body starts at the slave address.
                    byte[] frameToParse = frame.Skip(6).ToArray();

                    Message = BuildMessage(frameToParse);
                }
                catch
                {
                    // Any exception while reading the header or building the message ends here.
                    // Message is cleared rather than left partly set.
                    Message = null;
                    return false;
                }
                return true;
            }
            return false;
        }
        public override byte[] ToArray()
        {
            if (Message == null)
                throw new NullReferenceException(nameof(Message));

            byte[] frameBytes = Message.ToArray();

            using (MemoryStream frame = new MemoryStream(MinimumFrameLength + Message.PacketLength))
            {
                // Each header field is written high byte first, so transaction ID 0x1234 gives
                // 0x12 and then 0x34.
                frame.WriteByte((byte)((TransactionID >> 8) & 0xFF));
                frame.WriteByte((byte)((TransactionID >> 0) & 0xFF));
                frame.WriteByte((byte)((ProtocolID >> 8) & 0xFF));
                frame.WriteByte((byte)((ProtocolID >> 0) & 0xFF));
                frame.WriteByte((byte)((Length >> 8) & 0xFF));
                frame.WriteByte((byte)((Length >> 0) & 0xFF));
                frame.Write(frameBytes, 0, frameBytes.Length);

                return frame.ToArray();
            }
        }
        public override bool ValidateResponse(IModbusPacket response)
        {
            if (response is ModbusTcpPacket tcpResponse)
            {
                // The message check runs first. Then the transaction and protocol IDs must both
                // match, so a reply carrying a different transaction ID is rejected.
                if ((Message is IModbusRequest request) && (!request.ValidateResponse(response.Message)))
                    return false;
                else if (TransactionID != tcpResponse.TransactionID || ProtocolID != tcpResponse.ProtocolID)
                    return false;
                else
                    return true;
            }
            return false;
        }
    }
}
