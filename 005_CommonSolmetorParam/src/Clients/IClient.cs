/*
 * Contract for a connection that is started with Start and stopped with StopAsync. It reports
 * connection events through delegate properties that receive the client itself, and sends and
 * receives bytes with cancellable async calls.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Common.SolmetorParam.Clients
{
    public delegate void ConnectFailedCallBack(IClient client);
    public delegate void ConnectedCallBack(IClient client);
    public delegate void DisconnectedCallBack(IClient client);
    public interface IClient
    {
        bool IsConnected { get; }
        ConnectedCallBack OnConnected { get; set; }
        /// <summary>
        /// OnDisconnected uses the ConnectedCallBack signature, which has the same single IClient
        /// argument as the other callbacks.
        /// </summary>
        ConnectedCallBack OnDisconnected { get; set; }
        ConnectFailedCallBack OnConnectFailed { get; set; }
        int CommTimeout { get; }
        int ConnectTimeout { get; }
        void Start();
        Task StopAsync();
        Task<int> RecvAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken);
        Task<int> SendAsync(byte[] data, CancellationToken cancellationToken);
        Task<bool> ConnectCheckAsync(CancellationToken cancellationToken);
    }
}
