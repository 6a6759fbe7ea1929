namespace IOGuide2.Core.Models
{
    public interface IUdpFormat : IPacket //4-byte(2+2) + (IP_ADAPTER_INFO + IP_ADAPTER_INFO_ADDITIONAL)
    {
        ServiceCode ServiceCode { get; }
        /// <summary>
        /// 응답값 포함 length
        /// </summary>
        ushort Length { get; }
    }
}
