// Stands in for the management server's duplex hub (MgtSMCHub), served at /signalr by the stand-in's
// duplex host: a client connects with its instance id in the query ("instanceid"); what it sends with
// FromClient is kept; ManagementServer.SendMessage pushes SendMessage(text) to it.
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR;

namespace ManagementServerStandIn
{
    public class MgtSMCHub : Hub
    {
        /// <summary>The stand-in whose duplex host serves the hub (GlobalHost, and so the hub's clients, are one per process).</summary>
        internal static ManagementServer Server { get; set; }

        public void FromClient(string instanceId, string message)
        {
            Server.FromClient(instanceId, message);
        }

        public override Task OnConnected()
        {
            Server.DuplexConnected(Context.QueryString["instanceid"], Context.ConnectionId);
            return base.OnConnected();
        }

        public override Task OnReconnected()
        {
            Server.DuplexConnected(Context.QueryString["instanceid"], Context.ConnectionId);
            return base.OnReconnected();
        }

        public override Task OnDisconnected(bool stopCalled)
        {
            Server.DuplexDisconnected(Context.ConnectionId);
            return base.OnDisconnected(stopCalled);
        }
    }
}
