// Stand-in for SignalR's client proxy: a dynamic call on it is made on each selected client object, and goes to
// each selected network connection on the hub as a hub message {"H","M","A"}.
using System;
using System.Dynamic;
using System.Linq;
using Microsoft.AspNet.SignalR.Transports;
using Newtonsoft.Json.Linq;

namespace Microsoft.AspNet.SignalR.Hubs
{
    public class ClientsProxy : DynamicObject
    {
        private readonly string hubName;
        private readonly Func<string, bool> connectionFilter;

        public ClientsProxy(string hubName, Func<string, bool> connectionFilter)
        {
            this.hubName = hubName;
            this.connectionFilter = connectionFilter;
        }

        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            foreach (var client in HubConnections.Find(connectionFilter))
            {
                if (client is LongPollingConnection connection)
                {
                    if (connection.HubTypes.Any(t => t.Name == hubName))
                    {
                        connection.Send(new JObject { ["H"] = hubName, ["M"] = binder.Name, ["A"] = JArray.FromObject(args) });
                    }
                    continue;
                }
                var method = client.GetType().GetMethods().FirstOrDefault(m => m.Name == binder.Name && m.GetParameters().Length == args.Length);
                method?.Invoke(client, args);
            }
            result = null;
            return true;
        }
    }
}
