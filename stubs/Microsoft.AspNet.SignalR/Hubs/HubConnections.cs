// Stand-in for SignalR's connection handling, in process: a client object connects under a
// connection id; the hub is created by the IHubActivator registered in GlobalHost (else by its
// public constructor), gets its Context, Clients and Groups, and OnConnected runs. The returned
// hub takes the client's hub calls; the hub's calls on Clients reach the connected client objects.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AspNet.SignalR.Hubs
{
    public static class HubConnections
    {
        internal static readonly ConcurrentDictionary<string, object> Clients = new ConcurrentDictionary<string, object>();
        internal static readonly ConcurrentDictionary<string, ConcurrentDictionary<string, byte>> Groups = new ConcurrentDictionary<string, ConcurrentDictionary<string, byte>>();

        public static IHub Connect<THub>(string connectionId, object client) where THub : IHub
        {
            return Connect<THub>(connectionId, client, null);
        }

        /// <summary>
        /// Connects with the query string the client's connection URL carried.
        /// </summary>
        public static IHub Connect<THub>(string connectionId, object client, System.Collections.Specialized.NameValueCollection queryString) where THub : IHub
        {
            Clients[connectionId] = client;
            var hub = CreateHub(typeof(THub), connectionId);
            if (queryString != null)
            {
                hub.Context.QueryString.Add(queryString);
            }
            hub.OnConnected().Wait();
            return hub;
        }

        public static void Disconnect(IHub hub, bool stopCalled)
        {
            hub.OnDisconnected(stopCalled).Wait();
            Clients.TryRemove(hub.Context.ConnectionId, out _);
            foreach (var group in Groups.Values)
            {
                group.TryRemove(hub.Context.ConnectionId, out _);
            }
            hub.Dispose();
        }

        internal static IEnumerable<object> Find(Func<string, bool> connectionFilter)
        {
            return Clients.Where(c => connectionFilter(c.Key)).Select(c => c.Value).ToList();
        }

        private static IHub CreateHub(Type hubType, string connectionId)
        {
            var activator = (IHubActivator)GlobalHost.DependencyResolver.GetService(typeof(IHubActivator));
            var descriptor = new HubDescriptor { Name = hubType.Name, HubType = hubType };
            var hub = activator != null ? activator.Create(descriptor) : (IHub)Activator.CreateInstance(hubType);
            hub.Context = new HubCallerContext(connectionId);
            hub.Clients = new HubConnectionContext(connectionId);
            hub.Groups = new GroupManager();
            return hub;
        }
    }
}
