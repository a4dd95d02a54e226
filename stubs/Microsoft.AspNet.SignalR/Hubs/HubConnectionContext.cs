// Stand-in for SignalR's HubConnectionContext: the clients of one hub. Client(id) is the client object connected
// in process under that id, else the network connection of that id; All, Group, Caller and Others pass each call
// on to every matching client.
using Microsoft.AspNet.SignalR.Transports;

namespace Microsoft.AspNet.SignalR.Hubs
{
    public class HubConnectionContext : IHubCallerConnectionContext<object>
    {
        private readonly string hubName;
        private readonly string callerId;

        public HubConnectionContext(string hubName, string callerId)
        {
            this.hubName = hubName;
            this.callerId = callerId;
        }

        public object All => new ClientsProxy(hubName, id => true);

        public object Caller => Client(callerId);

        public object Others => new ClientsProxy(hubName, id => id != callerId);

        public object Client(string connectionId)
        {
            return HubConnections.Clients.TryGetValue(connectionId, out var client) && !(client is LongPollingConnection) ? client : new ClientsProxy(hubName, id => id == connectionId);
        }

        public object Group(string groupName)
        {
            return new ClientsProxy(hubName, id => HubConnections.Groups.TryGetValue(groupName, out var members) && members.ContainsKey(id));
        }
    }
}
