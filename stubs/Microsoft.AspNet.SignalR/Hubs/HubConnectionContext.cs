// Stand-in for SignalR's HubConnectionContext: Client(id) is the client object connected under
// that id; All, Group, Caller and Others pass each call on to every matching client.
namespace Microsoft.AspNet.SignalR.Hubs
{
    public class HubConnectionContext : IHubCallerConnectionContext<object>
    {
        private readonly string callerId;

        public HubConnectionContext(string callerId)
        {
            this.callerId = callerId;
        }

        public object All => new ClientsProxy(id => true);

        public object Caller => Client(callerId);

        public object Others => new ClientsProxy(id => id != callerId);

        public object Client(string connectionId)
        {
            return HubConnections.Clients.TryGetValue(connectionId, out var client) ? client : new ClientsProxy(id => false);
        }

        public object Group(string groupName)
        {
            return new ClientsProxy(id => HubConnections.Groups.TryGetValue(groupName, out var members) && members.ContainsKey(id));
        }
    }
}
