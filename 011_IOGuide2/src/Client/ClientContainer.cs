/*
 * Shares one started client per communication bus among callers by counting leases. Allocate
 * creates and starts a client on a bus's first lease, and ReleaseAsync stops and forgets it when
 * the last lease is returned. Both methods work on one dictionary under _lockObject.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using IOGuide2.Core.Models;

using Common.SolmetorParam.Clients;

namespace IOGuide2.Models;

public class ClientContainer
{
    public ClientContainer()
    {
        _container = new();
    }

    private IClient CreateClient(IModbusCommBus commBus)
    {
        if (commBus is TCPCommBus tcpCommBus)
        {
            // TCP buses always get port 502, the Modbus TCP port; bus types other than TCP and RTU
            // throw, and nothing is added for them.
            return new TcpClient(tcpCommBus.IPAddress, 502);
        }
        if (commBus is RTUCommBus rtuCommBus)
        {
            return new SerialClient(rtuCommBus);
        }
        throw new InvalidOperationException();
    }

    public IClient Allocate(IModbusCommBus commBus)
    {
        lock (_lockObject)
        {
            if (!_container.TryGetValue(commBus, out var value))
            {
                value = new ClientContainerValue(CreateClient(commBus));
                value.Client.Start();
                _container.Add(commBus, value);
            }
            // Example: two Allocate calls leave LeaseCount at 2. The first ReleaseAsync drops it
            // to 1 and keeps the client; the second drops it to 0 and stops the client.
            value.LeaseCount++;
            return value.Client;
        }
    }

    public async Task ReleaseAsync(IModbusCommBus commBus)
    {
        IClient? client = null;
        lock (_lockObject)
        {
            if (commBus is not null)
            {
                if (_container.TryGetValue(commBus, out var value))
                {
                    value.LeaseCount--;
                    if (value.LeaseCount <= 0)
                    {
                        client = value.Client;
                        _container.Remove(commBus);
                    }
                }
            }
        }
        // StopAsync is awaited outside the lock so other allocations are not blocked; a null or
        // unknown bus does nothing.
        if (client is not null)
        {
            await client.StopAsync();
        }
    }

    private readonly Dictionary<IModbusCommBus, ClientContainerValue> _container;
    private readonly object _lockObject = new();
}
