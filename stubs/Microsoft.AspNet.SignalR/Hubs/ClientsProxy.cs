// Stand-in for SignalR's client proxy: a dynamic call on it is made on each selected client object.
using System;
using System.Dynamic;
using System.Linq;

namespace Microsoft.AspNet.SignalR.Hubs
{
    public class ClientsProxy : DynamicObject
    {
        private readonly Func<string, bool> connectionFilter;

        public ClientsProxy(Func<string, bool> connectionFilter)
        {
            this.connectionFilter = connectionFilter;
        }

        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            foreach (var client in HubConnections.Find(connectionFilter))
            {
                var method = client.GetType().GetMethods().FirstOrDefault(m => m.Name == binder.Name && m.GetParameters().Length == args.Length);
                method?.Invoke(client, args);
            }
            result = null;
            return true;
        }
    }
}
