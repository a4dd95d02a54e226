// Stand-in for SignalR's connection manager: a hub context sees every client connected through
// HubConnections.
namespace Microsoft.AspNet.SignalR.Infrastructure
{
    using Microsoft.AspNet.SignalR.Hubs;

    public class ConnectionManager : IConnectionManager
    {
        public IHubContext GetHubContext<T>() where T : IHub
        {
            return new HubContext(new HubConnectionContext(null));
        }
    }
}
