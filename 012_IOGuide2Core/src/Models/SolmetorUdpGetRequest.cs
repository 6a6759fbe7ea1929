using System;
using System.Linq;

namespace IOGuide2.Core.Models
{
    public class SolmetorUdpGetRequest : IUdpFormat, IPacket
    {
        #region Properties..
        public uint ReservedStart => 0xFFFFEEEE;        // 고정된 값.
        public ushort ReservedEnd => 0xCCCC;            // 고정된 값.
        public ServiceCode ServiceCode => ServiceCode.RequestGet;
        public ushort Length => 6;                      // Length 다음부터 ReservedEnd 전까지의 길이 합.
        /// <summary>
        /// 클래스. Communication은 0x48, Control은 0x78.
        /// </summary>
        public ushort Class => 0x0078;
        /// <summary>
        /// 인스턴스. 스테이션 번호.
        /// </summary>
        public ushort Instance { get; private set; }
        /// <summary>
        /// 어트리뷰트. 스테이션 번호 인덱스.
        /// </summary>
        public ushort Attribute { get; private set; }
        #endregion
        #region Constructors...
        /// <summary>
        /// 값을 입력하여 패킷을 생성한다.
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="attribute"></param>
        public SolmetorUdpGetRequest(ushort instance, ushort attribute)
        {
            Instance = instance;
            Attribute = attribute;
        }
        #endregion

        public bool FromArray(byte[] data)
        {
            throw new NotSupportedException();
        }
        public byte[] ToArray()
        {
            using (var stream = new MemoryStreamWriter(this.Length + 8))
            {
                stream.WriteUInt32(ReservedStart, false);
                stream.WriteUInt16((ushort)ServiceCode, true);
                stream.WriteUInt16(Length, true);
                stream.WriteUInt16(Class, true);
                stream.WriteUInt16(Instance, true);
                stream.WriteUInt16(Attribute, true);
                stream.WriteUInt16(ReservedEnd, false);
                return stream.ToArray();
            }
        }
    }
}
