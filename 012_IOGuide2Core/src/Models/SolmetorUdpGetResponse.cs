using System;

namespace IOGuide2.Core.Models
{
    public class SolmetorUdpGetResponse : IUdpFormat, IPacket
    {
        #region PropertiesRead..
        /// <summary> 고정된 값 </summary>
        public uint ReservedStart => 0xEEEEFFFF;
        /// <summary> 고정된 값 </summary>
        public ushort ReservedEnd => 0xEEEE;
        /// <summary> 서비스 코드 : 읽기 응답 </summary>
        public ServiceCode ServiceCode => ServiceCode.ResponseGet;
        /// <summary> Length 다음부터 ReservedEnd 전까지의 길이 합 </summary>
        public ushort Length { get; private set; }
        /// <summary> 데이터 </summary>
        public byte[] Data { get; private set; }
        #endregion

        public SolmetorUdpGetResponse(byte[] data)
        {
            if (!FromArray(data))
                throw new FormatException();
        }

        /// <summary>
        /// 바이트 배열로 부터 요청 및 응답 구조를 만든다.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool FromArray(byte[] data)
        {
            using (MemoryStreamReader stream = new MemoryStreamReader(data))
            {
                var reservedStart = stream.ReadUInt32(false);
                if (reservedStart != this.ReservedStart)
                    return false;

                var serviceCode = (ServiceCode)stream.ReadUInt16(true);
                if (serviceCode != this.ServiceCode)
                    return false;

                this.Length = stream.ReadUInt16(true);
                this.Data = stream.ReadBytes(this.Length);
                var reservedEnd = stream.ReadUInt16(false);
                if (reservedEnd != this.ReservedEnd)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// 바이트 스트림으로 변환한다.
        /// </summary>
        /// <returns></returns>
        public byte[] ToArray()
        {
            return null;
        }
    }
}
