/*
 * The one BOOTP manager of the program. It keeps one BootpInterface for each IPv4 address of every
 * network adapter that is up, each with its server on port 67, in one list that the tree follows.
 * Run and Stop start and stop every server. Reply asks for the address to give the device and
 * answers its request with it; Reset answers the request with a refusal that gives no address, so
 * the device drops the address it was offered or holds and starts asking again.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using BootpServer.Models;
using BootpServer.ViewModels;
using Caliburn.Micro;

namespace BootpServer.Managers
{
	public class BootpManager
	{
		private readonly ObservableCollection<BootpInterface> _bootpInterfaces = new ObservableCollection<BootpInterface>();

		public static BootpManager This { get; } = new BootpManager();

		public ReadOnlyObservableCollection<BootpInterface> BootpInterfaces { get; }

		private BootpManager()
		{
			BootpInterfaces = new ReadOnlyObservableCollection<BootpInterface>(_bootpInterfaces);
		}

		public void Run()
		{
			foreach (var bootpInterface in _bootpInterfaces)
				bootpInterface.Run();
		}

		public void Stop()
		{
			foreach (var bootpInterface in _bootpInterfaces)
				bootpInterface.Stop();
		}

		/// <summary>
		/// Rebuilds the list from the adapters as they are now.
		/// </summary>
		public void Update()
		{
			Clear();

			foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up))
			{
				var properties = networkInterface.GetIPProperties();
				var gateway = properties.GatewayAddresses.Select(g => g.Address).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);

				foreach (var address in properties.UnicastAddresses.Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork && a.IPv4Mask != null))
					_bootpInterfaces.Add(new BootpInterface(networkInterface, address.Address, address.IPv4Mask, gateway));
			}
		}

		/// <summary>
		/// Stops every server, closes its port and empties the list.
		/// </summary>
		public void Clear()
		{
			foreach (var bootpInterface in _bootpInterfaces)
			{
				bootpInterface.Stop();
				bootpInterface.Server?.Dispose();
			}
			_bootpInterfaces.Clear();
		}

		public async void Reply(BootpRequest request)
		{
			var setup = new SetupViewModel(request.IPAddress);
			if (await IoC.Get<IWindowManager>().ShowDialogAsync(setup) == true)
				Reply(request, setup.Address);
		}

		public void Reply(BootpRequest request, IPAddress address)
		{
			var bootpInterface = request.BootpInterface;
			Send(request, request.RequestPacket.CreateReply(address, bootpInterface.IPAddress, bootpInterface.SubnetMask, bootpInterface.Gateway));
		}

		public void Reset(BootpRequest request)
		{
			Send(request, request.RequestPacket.CreateNak(request.BootpInterface.IPAddress));
		}

		private static void Send(BootpRequest request, DhcpPacket reply)
		{
			var remoteEndPoint = request.RequestPacket.RemoteEndPoint;
			if (remoteEndPoint.Address.Equals(IPAddress.Any))
				remoteEndPoint = new IPEndPoint(IPAddress.Broadcast, SolmetorBootpServer.BootpClientPort);

			request.BootpInterface.Server.SendPacket(reply, remoteEndPoint.Address, remoteEndPoint.Port);
		}
	}
}
