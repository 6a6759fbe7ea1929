/*
 * Reads a device description reply from a fixed 28-byte layout. The layout is three four-byte IPv4
 * addresses, a six-byte MAC rendered as colon-separated hex, then five 16-bit identifiers. The
 * constructor parses at once and does not check FromArray's result. ServiceCode and Length throw
 * when read, and ToArray returns null.
 */
using System;
using System.Linq;
using System.Net;

namespace IOGuide2.Core.Models
{
    public class SolmetorUdpDeviceResponse : IUdpFormat, IPacket
    {
        #region Properties...
        public IPAddress IPAddress { get; private set; }
        public IPAddress SubnetMask { get; private set; }
        public IPAddress Gateway { get; private set; }
        public string MACAddress { get; private set; }
        public ushort VendorID { get; private set; }
        public ushort DeviceType { get; private set; }
        public ushort ProductCode { get; private set; }
        public ushort Revision { get; private set; }
        public ushort SerialNumber { get; private set; }
        /// <summary>
        /// These IUdpFormat members are not available for this reply and throw when read.
        /// </summary>
        public ServiceCode ServiceCode => throw new NotSupportedException();
        public ushort Length => throw new NotSupportedException();
        #endregion
        #region Constructors...
        /// <summary>
        /// 바이트 스트림을 이용하여 인스턴스를 생성한다.
        /// </summary>
        /// <param name="data"></param>
        public SolmetorUdpDeviceResponse(byte[] data)
        {
            // All parsing happens here, so every property is set once construction completes.
            FromArray(data);
        }
        #endregion

        /// <summary>
        /// 구성 정보를 바이트 스트림으로 부터 가져온다.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool FromArray(byte[] data)
        {
            using (var stream = new MemoryStreamReader(data))
            {
                // The four bytes are used in the order received, with the first byte as the first
                // octet.
                IPAddress = new IPAddress(stream.ReadBytes(4));
                SubnetMask = new IPAddress(stream.ReadBytes(4));
                Gateway = new IPAddress(stream.ReadBytes(4));
                // Each of the six bytes becomes two uppercase hex digits, joined by colons into 17
                // characters.
                MACAddress = string.Join(":", stream.ReadBytes(6).Select(x => x.ToString("X2")).ToArray());
                // The same true flag is passed for all five identifiers, so they share one byte
                // order.
                VendorID = stream.ReadUInt16(true);
                DeviceType = stream.ReadUInt16(true);
                ProductCode = stream.ReadUInt16(true);
                Revision = stream.ReadUInt16(true);
                SerialNumber = stream.ReadUInt16(true);
            }
            return true;
        }
        /// <summary>
        /// 구성 정보 바이트 스트림을 반환한다.
        /// </summary>
        /// <returns></returns>
        public byte[] ToArray()
        {
            return null;
        }
    }
}
