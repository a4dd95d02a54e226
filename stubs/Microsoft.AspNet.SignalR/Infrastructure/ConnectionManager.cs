// Stand-in for SignalR's connection manager: a hub's context sees every client connected through
// HubConnections, in process or over the network.
namespace Microsoft.AspNet.SignalR.Infrastructure
{
    using Microsoft.AspNet.SignalR.Hubs;

    public class ConnectionManager : IConnectionManager
    {
        public IHubContext GetHubContext<T>() where T : IHub
        {
            return new HubContext(new HubConnectionContext(typeof(T).Name, null));
        }
    }
}
