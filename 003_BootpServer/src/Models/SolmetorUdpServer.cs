/*
 * A UDP server bound, for its own use alone, to one address and port when it is created, so a port
 * that is taken or can't be opened makes the constructor throw. Start runs a background receive loop that hands each datagram to
 * ProcessRequest; while stopped, datagrams are read and dropped. A datagram that fails to process
 * is traced and the loop goes on. Dispose closes the socket, which ends the loop and frees the port.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace BootpServer.Models
{
	public abstract class SolmetorUdpServer : IDisposable
	{
		private readonly Socket _socket;
		private Thread _receiveThread;
		private volatile bool _isRunning;
		private volatile bool _isDisposed;

		protected SolmetorUdpServer(IPAddress address, int port)
		{
			_socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp) { EnableBroadcast = true, ExclusiveAddressUse = true };
			try
			{
				_socket.Bind(new IPEndPoint(address, port));
			}
			catch
			{
				_socket.Close();
				throw;
			}
		}

		public void Start()
		{
			_isRunning = true;
			if (_receiveThread == null)
			{
				_receiveThread = new Thread(ReceiveLoop) { IsBackground = true };
				_receiveThread.Start();
			}
		}

		public void Stop()
		{
			_isRunning = false;
		}

		protected abstract void ProcessRequest(IPEndPoint remoteEndPoint, byte[] data, int dataLength);

		protected void SendData(byte[] data, IPEndPoint remoteEndPoint)
		{
			_socket.SendTo(data, remoteEndPoint);
		}

		public void Dispose()
		{
			_isDisposed = true;
			_isRunning = false;
			_socket.Close();
		}

		private void ReceiveLoop()
		{
			var buffer = new byte[ushort.MaxValue];

			while (!_isDisposed)
			{
				EndPoint remoteEndPoint = new IPEndPoint(IPAddress.Any, 0);
				int length;
				try
				{
					length = _socket.ReceiveFrom(buffer, ref remoteEndPoint);
				}
				catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
				{
					// Windows reports an earlier reply's unreachable port here; only a closed
					// socket ends the loop.
					continue;
				}

				if (!_isRunning)
					continue;

				try
				{
					ProcessRequest((IPEndPoint)remoteEndPoint, buffer, length);
				}
				catch (Exception e)
				{
					Trace.WriteLine("Datagram from " + remoteEndPoint + " dropped: " + e.Message);
				}
			}
		}
	}
}
