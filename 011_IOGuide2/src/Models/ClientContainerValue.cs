/*
 * Wraps a required IClient together with a lease count that only code in this assembly can change.
 */
using Common.SolmetorParam.Clients;
using System;

namespace IOGuide2.Models
{
    public class ClientContainerValue
    {
        public IClient Client { get; }
        public int LeaseCount { get; internal set; }

        public ClientContainerValue(IClient client)
        {
            Client = client ?? throw new ArgumentNullException(nameof(client));
        }
    }
}
