// Stand-in for SignalR's hub context: holds the clients a hub context reaches.
namespace Microsoft.AspNet.SignalR
{
    using Microsoft.AspNet.SignalR.Hubs;

    public class HubContext : IHubContext
    {
        public HubContext(IHubConnectionContext<dynamic> clients)
        {
            Clients = clients;
        }

        public IHubConnectionContext<dynamic> Clients { get; }
    }
}
