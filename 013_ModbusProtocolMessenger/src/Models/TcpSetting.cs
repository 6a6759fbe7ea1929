/*
 * Describes a Modbus TCP connection to a typed IP address on a fixed port, with a bounded wait for
 * the connection. Validate checks the address text, and OpenModbusMaster connects a TcpClient and
 * wraps it in a master from the shared factory.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Caliburn.Micro;
using ModbusProtocolMessenger.Utilities;
using NModbus;

namespace ModbusProtocolMessenger.Models
{
    public class TcpSetting : PropertyChangedBase, ICommSetting
    {
        private string _ipAddress;

        public string Name => "Modbus TCP";

        public string IPAddress
        {
            get { return _ipAddress; }
            set
            {
                _ipAddress = value;
                NotifyOfPropertyChange();
            }
        }

        public int Port { get; }
        public int ConnectTimeout { get; }

        /// <summary>
        /// Defaults to port 502 and a 300 ms connect wait; neither can change after construction.
        /// </summary>
        public TcpSetting(int port = 502, int connectTimeout = 300)
        {
            Port = port;
            ConnectTimeout = connectTimeout;
        }

        public void Validate()
        {
            // Requiring exactly three dots lets only dotted IPv4 text through, since TryParse
            // alone would also accept forms such as "10" or IPv6 text.
            if (string.IsNullOrEmpty(IPAddress) ||
                IPAddress.Count(c => c == '.') != 3 ||
                !System.Net.IPAddress.TryParse(IPAddress, out _))
            {
                throw new FormatException("Invalid IP address format.");
            }
        }

        public IModbusMaster OpenModbusMaster()
        {
            var tcpClient = new TcpClient();
            var asyncResult = tcpClient.BeginConnect(IPAddress, Port, null, null);
            // Waits at most ConnectTimeout milliseconds; on timeout the client is closed, which
            // ends the pending connect, and an exception is thrown.
            if (!asyncResult.AsyncWaitHandle.WaitOne(TimeSpan.FromMilliseconds(ConnectTimeout)))
            {
                tcpClient.Close();
                throw new Exception("Failed to connect to " + IPAddress);
            }

            // EndConnect rethrows a failed connect, such as a refused connection.
            try
            {
                tcpClient.EndConnect(asyncResult);
            }
            catch
            {
                tcpClient.Close();
                throw;
            }
            return ModbusExtendUtility.Factory.CreateMaster(tcpClient);
        }
    }
}
