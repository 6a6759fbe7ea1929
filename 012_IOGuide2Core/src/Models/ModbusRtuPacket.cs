/*
 * Wraps a Modbus message in an RTU frame: the message bytes followed by a two-byte CRC. Parsing
 * strips the last two bytes and builds the reply from the rest. It then compares the CRC taken
 * from the frame with one computed over that body. Response checks pass the message comparison on
 * to the request message.
 */
using IOGuide2.Core.Utilities;
using System;
using System.IO;
using System.Linq;

namespace IOGuide2.Core.Models
{
    public class ModbusRtuPacket : ModbusPacket
    {
        public override int MinimumFrameLength => 4;
        public override int MaximumFrameLength => 256;

        public ushort CRC { get; private set; }

        public ModbusRtuPacket() { }
        public ModbusRtuPacket(IModbusMessage message)
        {
            Message = message ?? throw new ArgumentNullException(nameof(message));
        }

        public override bool FromArray(byte[] frame)
        {
            // Frames from 4 to 256 bytes are accepted. Anything outside that range is rejected
            // before any parsing.
            if (frame.Length >= MinimumFrameLength && frame.Length <= MaximumFrameLength)
            {
                // Drops the two CRC bytes, so a 7-byte frame leaves 5 bytes for the body.
                byte[] frameToCheck = frame.Take(frame.Length - 2).ToArray();

                // The message is built before the CRC is checked, so Message can already be set
                // when FromArray returns false.
                Message = BuildMessage(frameToCheck);

                if (Message != null)
                {
                    CRC = frame.GetCRC();
                    // verify crc
                    ushort crc = BitConverter.ToUInt16(ModbusService.CalculateCrc(frameToCheck), 0);
                    // CalculateCrc's result is read as a ushort from its first two bytes and must
                    // equal the value GetCRC took from the frame.
                    if (CRC == crc)
                        return true;
                }
            }
            return false;
        }
        public override byte[] ToArray()
        {
            if (Message == null)
                throw new NullReferenceException(nameof(Message));

            byte[] frameBytes = Message.ToArray();
            byte[] frameCrc = ModbusService.CalculateCrc(frameBytes);

            // The capacity is the message length plus two CRC bytes. The stream still grows if the
            // message bytes turn out longer.
            using (MemoryStream frame = new MemoryStream(Message.PacketLength + 2))
            {
                frame.Write(frameBytes, 0, frameBytes.Length);
                frame.Write(frameCrc, 0, frameCrc.Length);

                return frame.ToArray();
            }
        }
        public override bool ValidateResponse(IModbusPacket response)
        {
            if (response is ModbusRtuPacket)
            {
                // A message that is not a request skips the content check, so any RTU reply is
                // accepted for it.
                if (Message is IModbusRequest request && !request.ValidateResponse(response.Message))
                    return false;
                return true;
            }
            return false;
        }
    }
}
