// Stand-in for SignalR's IHub: what the host sets on a hub and the connection events it raises.
using System;
using System.Threading.Tasks;

namespace Microsoft.AspNet.SignalR.Hubs
{
    public interface IHub : IDisposable
    {
        HubCallerContext Context { get; set; }

        IHubCallerConnectionContext<dynamic> Clients { get; set; }

        IGroupManager Groups { get; set; }

        Task OnConnected();

        Task OnDisconnected(bool stopCalled);

        Task OnReconnected();
    }
}
