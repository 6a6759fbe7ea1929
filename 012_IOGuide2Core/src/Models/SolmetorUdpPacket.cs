/*
 * Holds one UDP message and picks its concrete type when parsing. The 16-bit service code at
 * offset 4 decides which format class reads the bytes. Only the get-reply code is handled, and
 * other codes leave UdpFormat unset and return false. Serializing passes the work to the held
 * format.
 */
using System;
using System.Linq;

namespace IOGuide2.Core.Models
{
    public class SolmetorUdpPacket : IPacket
    {
        #region Properties...
        public IUdpFormat UdpFormat { get; set; }
        #endregion
        #region Constructors..
        public SolmetorUdpPacket(IUdpFormat udpFormat)
        {
            UdpFormat = udpFormat ?? throw new ArgumentNullException(nameof(udpFormat));
        }
        public SolmetorUdpPacket(byte[] data)
        {
            // The constructor does not check FromArray's result, so an unhandled service code
            // leaves UdpFormat null and ToArray then throws.
            FromArray(data);
        }
        #endregion

        /// <summary>
        /// 바이트 배열로 부터 UDP 포맷을 만든다.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool FromArray(byte[] data)
        {
            using (var streamReader = new MemoryStreamReader(data))
            {
                // Reads the whole buffer, so the chosen format receives every byte, including the
                // leading fixed value.
                var udpFormatBytes = streamReader.ReadBytes(data.Length);

                // Bytes 4–5 follow the four-byte start value, and BitConverter reads them in host
                // byte order.
                var serviceCode = (ServiceCode)BitConverter.ToUInt16(udpFormatBytes, 4);

                if (!BitConverter.IsLittleEndian)
                    serviceCode = (ServiceCode)(ushort)System.Net.IPAddress.HostToNetworkOrder((int)(ushort)serviceCode);

                switch (serviceCode)
                {
                    case ServiceCode.ResponseGet:
                        // SolmetorUdpGetResponse throws FormatException when its fixed values or
                        // service code do not match. That failure escapes from FromArray instead
                        // of becoming a false result.
                        this.UdpFormat = new SolmetorUdpGetResponse(udpFormatBytes);
                        return true;

                    default:
                        break;
                }
            }
            return false;
        }
        /// <summary>
        /// UDP 포맷 바이트 스트림을 반환한다.
        /// </summary>
        /// <returns></returns>
        public byte[] ToArray()
        {
            if (UdpFormat == null)
                throw new NullReferenceException(nameof(UdpFormat));

            return UdpFormat.ToArray();
        }
    }
}
