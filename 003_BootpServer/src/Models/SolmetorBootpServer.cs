/*
 * A UDP server that turns each received datagram into a DhcpPacket and raises PacketReceived.
 * SendPacket serializes a reply, passes the bytes to DhcpPacket.TraceToFile and then sends them to
 * the given address and port.
 */
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;

namespace BootpServer.Models
{
	public class SolmetorBootpServer: SolmetorUdpServer
	{
		public delegate void DhcpPacketReceivedEventHandler(SolmetorBootpServer server, IPEndPoint remoteEndPoint, DhcpPacket packet);

		/// <summary>
		/// The event starts with an empty handler, so it can be raised without a null check.
		/// </summary>
		public event DhcpPacketReceivedEventHandler PacketReceived = delegate { };

		/// <summary>
		/// These are the standard BOOTP ports: 67 for the server and 68 for the client.
		/// </summary>
		public const int BootpServerPort = 67;
		public const int BootpClientPort = 68;

		public SolmetorBootpServer(IPAddress address, int port) : base(address, port)
		{
		}

		protected override void ProcessRequest(IPEndPoint remoteEndPoint, byte[] data, int dataLength)
		{
			// The received length is passed along with the buffer to build the packet.
			var clientPacket = new DhcpPacket(data, dataLength);
			clientPacket.RemoteEndPoint = remoteEndPoint;
			PacketReceived(this, remoteEndPoint, clientPacket);
		}

		public void SendPacket(DhcpPacket replyPacket, IPAddress address, int port)
		{
			var bytes = replyPacket.ToArray();
			DhcpPacket.TraceToFile(bytes);
			var remoteEndPoint = new IPEndPoint(address, port);
			SendData(bytes, remoteEndPoint);
		}
	}
}
