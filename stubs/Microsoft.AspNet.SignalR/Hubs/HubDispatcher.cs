// Stand-in for SignalR's HubDispatcher and its long polling transport, as the SignalR 2 .NET client uses them
// (requests under /signalr/, the connection token and the hubs' names in the query string):
// - negotiate: a new connection id (its token too), no web sockets, the disconnect time-out from GlobalHost;
// - connect: OnConnected of each hub named in connectionData, and the init response {"C","S":1,"M":[]};
//   reconnect: OnReconnected (so does a poll of a connection no longer known, which was disconnected);
//   poll: the hub messages waiting for the connection, the poll held at most PollTime while none is;
// - start: "started"; send (form field data): a hub call {"H","M","A","I"} runs on a hub made as HubConnections
//   makes it, with the request's query string, and its result or error goes back as {"I","R"} or {"I","E"};
// - abort: OnDisconnected(true).
// Any other transport (serverSentEvents) is refused at once with 400, so the client falls back to long polling.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Microsoft.AspNet.SignalR.Transports;
using Microsoft.Owin;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft.AspNet.SignalR.Hubs
{
    public static class HubDispatcher
    {
        private static readonly TimeSpan PollTime = TimeSpan.FromSeconds(30);
        private static readonly ConcurrentDictionary<string, Type> HubTypes = new ConcurrentDictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        public static async Task ProcessRequest(IOwinContext context)
        {
            var query = HttpUtility.ParseQueryString(context.Request.Uri.Query);
            string action = context.Request.Path.Substring("/signalr/".Length).ToLowerInvariant();
            string id = query["connectionToken"];
            if (action == "negotiate")
            {
                id = Guid.NewGuid().ToString();
                Write(context, 200, new JObject
                {
                    ["Url"] = "/signalr",
                    ["ConnectionToken"] = id,
                    ["ConnectionId"] = id,
                    ["KeepAliveTimeout"] = null,
                    ["DisconnectTimeout"] = GlobalHost.Configuration.DisconnectTimeout.TotalSeconds,
                    ["ConnectionTimeout"] = PollTime.TotalSeconds,
                    ["TryWebSockets"] = false,
                    ["ProtocolVersion"] = query["clientProtocol"],
                    ["TransportConnectTimeout"] = GlobalHost.Configuration.TransportConnectTimeout.TotalSeconds,
                    ["LongPollDelay"] = 0.0
                });
                return;
            }
            if (query["transport"] != "longPolling" || id == null)
            {
                Write(context, 400, "Protocol error: Unknown transport.");
                return;
            }
            var hubTypes = JArray.Parse(query["connectionData"] ?? "[]").Select(hub => FindHub((string)((JObject)hub).GetValue("name", StringComparison.OrdinalIgnoreCase))).ToList();
            var connection = HubConnections.Clients.TryGetValue(id, out var client) ? client as LongPollingConnection : null;
            switch (action)
            {
                case "connect":
                    HubConnections.Open(id, hubTypes, query, false);
                    Write(context, 200, new JObject { ["C"] = "0", ["S"] = 1, ["M"] = new JArray() });
                    break;
                case "reconnect":
                case "poll":
                    if (connection == null || action == "reconnect")
                    {
                        connection = HubConnections.Open(id, hubTypes, query, true);
                    }
                    Write(context, 200, await connection.Poll(PollTime).ConfigureAwait(false));
                    break;
                case "start":
                    Write(context, 200, new JObject { ["Response"] = "started" });
                    break;
                case "send":
                    var form = HttpUtility.ParseQueryString(new StreamReader(context.Request.Body).ReadToEnd());
                    Write(context, 200, await Invoke(id, JObject.Parse(form["data"]), query).ConfigureAwait(false));
                    break;
                case "abort":
                    if (connection != null)
                    {
                        HubConnections.Disconnect(connection, true);
                    }
                    Write(context, 200, string.Empty);
                    break;
                default:
                    Write(context, 400, "Protocol error: Unknown transport.");
                    break;
            }
        }

        private static async Task<JObject> Invoke(string connectionId, JObject call, NameValueCollection queryString)
        {
            var result = new JObject { ["I"] = call["I"] };
            var hubType = FindHub((string)call["H"]);
            string name = (string)call["M"];
            var args = (JArray)call["A"] ?? new JArray();
            var method = hubType.GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m => m.DeclaringType != typeof(Hub) && m.DeclaringType != typeof(object)
                && string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase) && m.GetParameters().Length == args.Count);
            if (method == null)
            {
                result["E"] = "'" + name + "' method could not be resolved.";
                return result;
            }
            using (var hub = HubConnections.CreateHub(hubType, connectionId, queryString))
            {
                try
                {
                    object value = method.Invoke(hub, method.GetParameters().Select((p, i) => args[i].ToObject(p.ParameterType)).ToArray());
                    if (value is Task task)
                    {
                        await task.ConfigureAwait(false);
                        value = method.ReturnType.IsGenericType ? method.ReturnType.GetProperty("Result").GetValue(task) : null;
                    }
                    if (method.ReturnType != typeof(void) && method.ReturnType != typeof(Task))
                    {
                        result["R"] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                    }
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.TraceError(e.ToString());
                    result["E"] = "There was an error invoking Hub method '" + hubType.Name.ToLowerInvariant() + "." + name + "'.";
                }
            }
            return result;
        }

        /// <summary>The hub class of that name (any case) in the loaded assemblies.</summary>
        private static Type FindHub(string name)
        {
            return HubTypes.GetOrAdd(name, n => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(Types)
                .FirstOrDefault(t => typeof(IHub).IsAssignableFrom(t) && !t.IsAbstract && string.Equals(t.Name, n, StringComparison.OrdinalIgnoreCase))
                ?? throw new InvalidOperationException("'" + n + "' Hub could not be resolved."));
        }

        private static IEnumerable<Type> Types(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        private static void Write(IOwinContext context, int status, object body)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = body is JToken ? "application/json; charset=UTF-8" : "text/plain";
            var bytes = Encoding.UTF8.GetBytes(body is JToken token ? token.ToString(Formatting.None) : (string)body);
            context.Response.Body.Write(bytes, 0, bytes.Length);
        }
    }
}
