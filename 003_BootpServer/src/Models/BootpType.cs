/*
 * Tells a plain BOOTP request from a DHCP one.
 */
namespace BootpServer.Models
{
	public enum BootpType
	{
		BOOTP,
		DHCP
	}
}
