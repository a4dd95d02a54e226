// Stand-in for SignalR's connection handling: the table of connections, by connection id. A client object
// connects in process (Connect, as tests attach one), a network client through HubDispatcher (Open). A hub is
// created by the IHubActivator registered in GlobalHost (else by its public constructor) and gets its Context,
// Clients and Groups; OnConnected, OnReconnected and OnDisconnected run as the connections come and go. The
// hub's calls on Clients reach the connected client objects and the network connections.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Microsoft.AspNet.SignalR.Transports;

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
        public static IHub Connect<THub>(string connectionId, object client, NameValueCollection queryString) where THub : IHub
        {
            Clients[connectionId] = client;
            var hub = CreateHub(typeof(THub), connectionId, queryString);
            hub.OnConnected().Wait();
            return hub;
        }

        public static void Disconnect(IHub hub, bool stopCalled)
        {
            hub.OnDisconnected(stopCalled).Wait();
            Remove(hub.Context.ConnectionId);
            hub.Dispose();
        }

        /// <summary>
        /// A network connection (re)opened on these hubs: OnConnected, or OnReconnected, runs on each.
        /// </summary>
        internal static LongPollingConnection Open(string connectionId, IList<Type> hubTypes, NameValueCollection queryString, bool reconnected)
        {
            var connection = (LongPollingConnection)Clients.GetOrAdd(connectionId, id => new LongPollingConnection(id, hubTypes, queryString));
            foreach (var hubType in hubTypes)
            {
                using (var hub = CreateHub(hubType, connectionId, queryString))
                {
                    (reconnected ? hub.OnReconnected() : hub.OnConnected()).Wait();
                }
            }
            return connection;
        }

        /// <summary>
        /// A network connection ended (aborted, or no poll past the disconnect time-out): OnDisconnected runs on
        /// each of its hubs, once.
        /// </summary>
        internal static void Disconnect(LongPollingConnection connection, bool stopCalled)
        {
            if (!Clients.TryGetValue(connection.Id, out var current) || current != connection)
            {
                return;
            }
            Remove(connection.Id);
            connection.Close();
            foreach (var hubType in connection.HubTypes)
            {
                using (var hub = CreateHub(hubType, connection.Id, connection.QueryString))
                {
                    hub.OnDisconnected(stopCalled).Wait();
                }
            }
        }

        internal static IEnumerable<object> Find(Func<string, bool> connectionFilter)
        {
            return Clients.Where(c => connectionFilter(c.Key)).Select(c => c.Value).ToList();
        }

        internal static IHub CreateHub(Type hubType, string connectionId, NameValueCollection queryString)
        {
            var activator = (IHubActivator)GlobalHost.DependencyResolver.GetService(typeof(IHubActivator));
            var descriptor = new HubDescriptor { Name = hubType.Name, HubType = hubType };
            var hub = activator != null ? activator.Create(descriptor) : (IHub)Activator.CreateInstance(hubType);
            hub.Context = new HubCallerContext(connectionId);
            if (queryString != null)
            {
                hub.Context.QueryString.Add(queryString);
            }
            hub.Clients = new HubConnectionContext(hubType.Name, connectionId);
            hub.Groups = new GroupManager();
            return hub;
        }

        private static void Remove(string connectionId)
        {
            Clients.TryRemove(connectionId, out _);
            foreach (var group in Groups.Values)
            {
                group.TryRemove(connectionId, out _);
            }
        }
    }
}
