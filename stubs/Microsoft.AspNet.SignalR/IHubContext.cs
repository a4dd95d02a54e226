// Stand-in for SignalR's IHubContext: the clients of a hub, reached from outside a hub call.
namespace Microsoft.AspNet.SignalR
{
    using Microsoft.AspNet.SignalR.Hubs;

    public interface IHubContext
    {
        IHubConnectionContext<dynamic> Clients { get; }
    }
}
