/*
 * A BOOTP/DHCP message (RFC 951, RFC 2131): the fixed 236-byte header, then the magic cookie and the
 * options. A received datagram is copied and parsed; a message shorter than the header, or whose
 * options run past its end, is rejected. A reply copies the request's transaction, flags, relay and
 * hardware address and is sent back to the endpoint the request came from.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace BootpServer.Models
{
	public class DhcpPacket
	{
		private const byte BootReply = 2;
		private const int HeaderLength = 236;
		private const int MinimumLength = 300;
		private const byte PadOption = 0;
		private const byte SubnetMaskOption = 1;
		private const byte RouterOption = 3;
		private const byte LeaseTimeOption = 51;
		private const byte MessageTypeOption = 53;
		private const byte ServerIdOption = 54;
		private const byte EndOption = 255;
		private static readonly byte[] MagicCookie = { 99, 130, 83, 99 };

		private static readonly string TraceFile = Path.Combine(Path.GetTempPath(), "BootpServer.trace");

		public byte Op { get; private set; }
		public byte HType { get; private set; }
		public byte HLen { get; private set; }
		public uint Xid { get; private set; }
		public ushort Flags { get; private set; }
		public IPAddress CIAddr { get; private set; }
		public IPAddress YIAddr { get; private set; }
		public IPAddress SIAddr { get; private set; }
		public IPAddress GIAddr { get; private set; }
		public byte[] CHAddr { get; private set; }
		private Dictionary<byte, byte[]> Options { get; } = new Dictionary<byte, byte[]>();

		/// <summary>
		/// Where the request came from: the reply goes back there, or to the broadcast address when
		/// the sender had no address yet.
		/// </summary>
		public IPEndPoint RemoteEndPoint { get; set; }

		public DhcpMessageType MessageType =>
			Options.TryGetValue(MessageTypeOption, out var value) && value.Length > 0 ? (DhcpMessageType)value[0] : DhcpMessageType.Undefined;

		private DhcpPacket()
		{
		}

		public DhcpPacket(byte[] data, int length)
		{
			if (length < HeaderLength)
				throw new ArgumentException("A BOOTP message has at least " + HeaderLength + " bytes.");

			Op = data[0];
			HType = data[1];
			HLen = data[2];
			Xid = (uint)(data[4] << 24 | data[5] << 16 | data[6] << 8 | data[7]);
			Flags = (ushort)(data[10] << 8 | data[11]);
			CIAddr = new IPAddress(Copy(data, 12, 4));
			YIAddr = new IPAddress(Copy(data, 16, 4));
			SIAddr = new IPAddress(Copy(data, 20, 4));
			GIAddr = new IPAddress(Copy(data, 24, 4));
			CHAddr = Copy(data, 28, 16);

			if (length < HeaderLength + MagicCookie.Length || !Copy(data, HeaderLength, MagicCookie.Length).SequenceEqual(MagicCookie))
				return;

			for (int i = HeaderLength + MagicCookie.Length; i < length && data[i] != EndOption; )
			{
				if (data[i] == PadOption)
				{
					i++;
					continue;
				}
				if (i + 1 >= length || i + 2 + data[i + 1] > length)
					throw new ArgumentException("An option runs past the end of the message.");

				Options[data[i]] = Copy(data, i + 2, data[i + 1]);
				i += 2 + data[i + 1];
			}
		}

		/// <summary>
		/// Gives the device the address, with this server as the next server and the interface's
		/// mask and gateway. A DHCP request also gets the message type (Offer to a Discover, else
		/// Ack), the server identifier and a lease that never ends.
		/// </summary>
		public DhcpPacket CreateReply(IPAddress yourAddress, IPAddress serverAddress, IPAddress subnetMask, IPAddress gateway)
		{
			var reply = CreateReply(yourAddress, serverAddress, MessageType == DhcpMessageType.Discover ? DhcpMessageType.Offer : DhcpMessageType.Ack);
			reply.Options[SubnetMaskOption] = subnetMask.GetAddressBytes();
			if (!gateway.Equals(IPAddress.Any))
				reply.Options[RouterOption] = gateway.GetAddressBytes();
			if (MessageType != DhcpMessageType.Undefined)
				reply.Options[LeaseTimeOption] = new byte[] { 255, 255, 255, 255 };
			return reply;
		}

		/// <summary>
		/// A refusal that gives no address: a DHCP Nak, or for BOOTP a reply with address 0.0.0.0.
		/// </summary>
		public DhcpPacket CreateNak(IPAddress serverAddress) => CreateReply(IPAddress.Any, serverAddress, DhcpMessageType.Nak);

		private DhcpPacket CreateReply(IPAddress yourAddress, IPAddress serverAddress, DhcpMessageType replyType)
		{
			var reply = new DhcpPacket
			{
				Op = BootReply,
				HType = HType,
				HLen = HLen,
				Xid = Xid,
				Flags = Flags,
				CIAddr = CIAddr,
				YIAddr = yourAddress,
				SIAddr = serverAddress,
				GIAddr = GIAddr,
				CHAddr = CHAddr
			};

			if (MessageType != DhcpMessageType.Undefined)
			{
				reply.Options[MessageTypeOption] = new[] { (byte)replyType };
				reply.Options[ServerIdOption] = serverAddress.GetAddressBytes();
			}
			return reply;
		}

		/// <summary>
		/// The header, the magic cookie, the options and the end mark, padded with zeros to the 300
		/// bytes a BOOTP message has at least.
		/// </summary>
		public byte[] ToArray()
		{
			var length = HeaderLength + MagicCookie.Length + Options.Sum(o => 2 + o.Value.Length) + 1;
			var data = new byte[Math.Max(length, MinimumLength)];

			data[0] = Op;
			data[1] = HType;
			data[2] = HLen;
			Put(data, 4, BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)Xid)));
			data[10] = (byte)(Flags >> 8);
			data[11] = (byte)Flags;
			Put(data, 12, CIAddr.GetAddressBytes());
			Put(data, 16, YIAddr.GetAddressBytes());
			Put(data, 20, SIAddr.GetAddressBytes());
			Put(data, 24, GIAddr.GetAddressBytes());
			Put(data, 28, CHAddr);
			Put(data, HeaderLength, MagicCookie);

			int i = HeaderLength + MagicCookie.Length;
			foreach (var option in Options)
			{
				data[i] = option.Key;
				data[i + 1] = (byte)option.Value.Length;
				Put(data, i + 2, option.Value);
				i += 2 + option.Value.Length;
			}
			data[i] = EndOption;

			return data;
		}

		/// <summary>
		/// Appends the time and the bytes in hex to TraceFile.
		/// </summary>
		public static void TraceToFile(byte[] data)
		{
			File.AppendAllText(TraceFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff ") + BitConverter.ToString(data) + Environment.NewLine);
		}

		private static byte[] Copy(byte[] data, int offset, int count)
		{
			var copy = new byte[count];
			Array.Copy(data, offset, copy, 0, count);
			return copy;
		}

		private static void Put(byte[] data, int offset, byte[] value) => Array.Copy(value, 0, data, offset, value.Length);
	}
}
