// Stand-in for SignalR's IConnectionManager: the hub context through which code outside a hub call
// reaches the connected clients.
namespace Microsoft.AspNet.SignalR.Infrastructure
{
    using Microsoft.AspNet.SignalR.Hubs;

    public interface IConnectionManager
    {
        IHubContext GetHubContext<T>() where T : IHub;
    }
}
