/*
 * Base class for the transport wrappers around a Modbus message. Subclasses frame and unframe the
 * bytes, and BuildMessage turns the unwrapped body into a reply object. Byte 1 of the body selects
 * the reply type, and values above 0x80 yield an ExceptionResponse. The chosen type's FromArray
 * then fills it from the same bytes.
 */
namespace IOGuide2.Core.Models
{
    public abstract class ModbusPacket : IModbusPacket, IPacket
    {
        /// <summary>
        /// 패킷의 최소 길이.
        /// </summary>
        public abstract int MinimumFrameLength { get; }
        /// <summary>
        /// 패킷의 최대 길이.
        /// </summary>
        public abstract int MaximumFrameLength { get; }
        /// <summary>
        /// 모드버스 페이로드를 포함하는 패킷.
        /// </summary>
        public IModbusMessage Message { get; protected set; }
        public abstract bool FromArray(byte[] frame);
        public IModbusMessage BuildMessage(byte[] frame)
        {

            // At least three bytes are needed so that the function byte and one byte after it
            // exist. Shorter input yields null.
            if (frame.Length > 2)
            {
                ModbusFunctionCode functionCode = (ModbusFunctionCode)frame[1];

                // An exception reply sets the high bit of the function code, for example 0x83. It
                // is returned at once, without a type switch.
                if ((byte)functionCode > 0x80)
                {
                    ExceptionResponse errorMessage = new ExceptionResponse();
                    errorMessage.FromArray(frame);

                    return errorMessage;
                }

                IModbusMessage message = null;

                switch (functionCode)
                {
                    case ModbusFunctionCode.ReadHoldingRegisters: message = new ReadHoldingRegistersResponse(); break;
                    case ModbusFunctionCode.Diagnostics: message = new DiagnosticsResponse(); break;
                    case ModbusFunctionCode.WriteMultipleRegisters: message = new WriteMultipleRegistersResponse(); break;
                }

                // Unknown function codes leave message null, and a failed parse also returns null,
                // so callers cannot tell the two cases apart.
                if (message?.FromArray(frame) ?? false)
                    return message;
            }

            return null;
        }
        public abstract byte[] ToArray();
        /// <summary>
        /// 요청 패킷에 대한 응답 패킷이 유효한지 확인한다.
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        public abstract bool ValidateResponse(IModbusPacket response);
    }
}
