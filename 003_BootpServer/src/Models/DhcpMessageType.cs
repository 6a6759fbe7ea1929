/*
 * The DHCP message types of option 53 (RFC 2132); Undefined marks a plain BOOTP message.
 */
namespace BootpServer.Models
{
	public enum DhcpMessageType : byte
	{
		Undefined = 0,
		Discover = 1,
		Offer = 2,
		Request = 3,
		Decline = 4,
		Ack = 5,
		Nak = 6,
		Release = 7,
		Inform = 8
	}
}
