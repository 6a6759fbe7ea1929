using IOGuide2.Core.Utilities;
using System;

namespace IOGuide2.Core.Models
{
    public abstract class ModbusProtocol<TPacket> : IModbusProtocol
        where TPacket : IModbusPacket, new()
    {
        /// <summary>
        /// 요청 모드버스 패킷을 생성한다.
        /// </summary>
        /// <param name="slaveAddress"></param>
        /// <param name="functionCode"></param>
        /// <param name="commInfo"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public abstract TPacket GetRequestPacket(byte slaveAddress, ModbusFunctionCode functionCode, IModbusCommInfo commInfo, byte[] data = null);

        IModbusPacket IModbusProtocol.GetRequestPacket(byte slaveAddress, ModbusFunctionCode functionCode, IModbusCommInfo commInfo, byte[] data)
        {
            return GetRequestPacket(slaveAddress, functionCode, commInfo, data);
        }
        /// <summary>
        /// 요청 모드버스 메시지를 생성한다.
        /// </summary>
        /// <param name="slaveAddress"></param>
        /// <param name="functionCode"></param>
        /// <param name="commInfo"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public IModbusMessage GetRequestMessage(byte slaveAddress, ModbusFunctionCode functionCode, IModbusCommInfo commInfo, byte[] data = null)
        {
            switch (functionCode)
            {
                case ModbusFunctionCode.ReadHoldingRegisters: return GetRequestReadHoldingRegisters(slaveAddress, commInfo.Address, commInfo.WordLength);
                case ModbusFunctionCode.Diagnostics: return GetRequestDiagnostics(slaveAddress, commInfo.Address, data);
                case ModbusFunctionCode.WriteMultipleRegisters: return GetRequestWriteMultipleRegisters(slaveAddress, commInfo.Address, commInfo.WordLength, data);
                default:
                    throw new Exception("Modbus Not Supported FunctionCode");
            }
        }
        /// <summary>
        /// 진단 요청 메시지를 만든다.
        /// </summary>
        /// <param name="slaveAddress"></param>
        /// <param name="subFunctionCode"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public DiagnosticsRequest GetRequestDiagnostics(byte slaveAddress, ushort subFunctionCode, byte[] data)
        {
            return new DiagnosticsRequest(slaveAddress, subFunctionCode, data);
        }
        /// <summary>
        /// 유지 레지스터 읽기 요청 메시지를 만든다.
        /// </summary>
        /// <param name="slaveAddress"></param>
        /// <param name="startingAddress"></param>
        /// <param name="quantityOfRegisters"></param>
        /// <returns></returns>
        public ReadHoldingRegistersRequest GetRequestReadHoldingRegisters(byte slaveAddress, ushort startingAddress, ushort quantityOfRegisters)
        {
            return new ReadHoldingRegistersRequest(slaveAddress, startingAddress, quantityOfRegisters);
        }
        /// <summary>
        /// 유지 레지스터 쓰기 요청 메시지를 만든다.
        /// </summary>
        /// <param name="slaveAddress"></param>
        /// <param name="startingAddress"></param>
        /// <param name="quantityOfRegisters"></param>
        /// <param name="registerValue"></param>
        /// <returns></returns>
        public WriteMultipleRegistersRequest GetRequestWriteMultipleRegisters(byte slaveAddress, ushort startingAddress, ushort quantityOfRegisters, byte[] registerValue)
        {
            return new WriteMultipleRegistersRequest(slaveAddress, startingAddress, quantityOfRegisters, registerValue);
        }
        /// <summary>
        /// 응답 패킷을 바이트 스트림으로부터 분석한다.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="frame"></param>
        /// <returns>유효한 패킷일 경우 응답 메시지, 그렇지 않으면 null.</returns>
        public IModbusMessage GetResponseMessage(IModbusPacket request, byte[] frame)
        {
            TPacket response = new TPacket();

            if (response.FromArray(frame))
            {
                if (response.Message is ExceptionResponse exception)
                    throw new ModbusException(exception);

                if (!request.ValidateResponse(response))
                    throw new Exception("Modbus Invalid Response");

                return response.Message;
            }
            else
                return null;
        }
    }
}
