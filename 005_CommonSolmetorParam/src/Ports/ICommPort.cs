/*
 * Wraps an IClient to read or write the data an ICommInfo describes, each call returning a byte
 * array asynchronously.
 */
using Common.SolmetorParam.CommInfos;
using Common.SolmetorParam.Clients;
using System.Threading;
using System.Threading.Tasks;

namespace Common.SolmetorParam.Ports
{
    public interface ICommPort
    {
        IClient Client { get; }

        Task<byte[]> ReadAsync(ICommInfo info, CancellationToken cancellationToken);

        Task<byte[]> WriteAsync(ICommInfo info, object value, CancellationToken cancellationToken);
    }
}
