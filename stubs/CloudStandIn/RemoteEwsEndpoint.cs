// Stands in for the cloud's remote EWS relay: a plain SignalR persistent-connection endpoint at /rews, as the
// SignalR 2.x client (Microsoft.AspNet.SignalR.Client Connection) uses it over the serverSentEvents transport:
// negotiate (no web sockets, no keep-alive), connect (the event stream stays open), start, send, abort.
// - a message a test or a person gives (POST /standin/rews/{deviceId}, the body as the message) is sent down the
//   stream of the connector connected for that device (the deviceId of its query string); 404 while none is;
// - what the connector sends back (POST /rews/send, form field data) is kept, with the device id, and can be read
//   at GET /standin/rews.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudStandIn
{
    public sealed class RemoteEwsEndpoint : IDisposable
    {
        private readonly object sync = new object();
        private readonly Dictionary<string, HttpListenerResponse> streams = new Dictionary<string, HttpListenerResponse>();
        private readonly Dictionary<string, string> devices = new Dictionary<string, string>();
        private readonly List<JObject> received = new List<JObject>();
        private long messageId;

        /// <summary>
        /// Answers a call of the endpoint or of its /standin/rews routes; false for any other path.
        /// </summary>
        public bool Answer(HttpListenerContext context, string method, string path, string body)
        {
            var request = context.Request;
            var response = context.Response;
            string call = method + " " + path.ToLowerInvariant();
            string token = request.QueryString["connectionToken"];
            if (call == "GET /standin/rews")
            {
                lock (sync)
                {
                    Write(response, 200, new JArray(received).ToString(Formatting.None), "application/json; charset=utf-8");
                }
            }
            else if (call.StartsWith("POST /standin/rews/", StringComparison.Ordinal))
            {
                string deviceId = path.Substring("/standin/rews/".Length);
                lock (sync)
                {
                    string connected = streams.Keys.LastOrDefault(t => devices[t] == deviceId);
                    if (connected == null)
                    {
                        Write(response, 404, null, null);
                        return true;
                    }

                    Push(streams[connected], new JObject { ["C"] = "d-" + ++messageId, ["M"] = new JArray(body) });
                }
                Write(response, 204, null, null);
            }
            else if (call == "GET /rews/negotiate")
            {
                string id = Guid.NewGuid().ToString();
                Write(response, 200, new JObject
                {
                    ["Url"] = "/rews",
                    ["ConnectionToken"] = id,
                    ["ConnectionId"] = id,
                    ["KeepAliveTimeout"] = null,
                    ["DisconnectTimeout"] = 30.0,
                    ["ConnectionTimeout"] = 110.0,
                    ["TryWebSockets"] = false,
                    ["ProtocolVersion"] = request.QueryString["clientProtocol"],
                    ["TransportConnectTimeout"] = 5.0,
                    ["LongPollDelay"] = 0.0
                }.ToString(Formatting.None), "application/json; charset=utf-8");
            }
            else if (call == "GET /rews/connect" && request.QueryString["transport"] == "serverSentEvents" && token != null)
            {
                response.StatusCode = 200;
                response.ContentType = "text/event-stream";
                response.SendChunked = true;
                lock (sync)
                {
                    streams[token] = response;
                    devices[token] = request.QueryString["deviceId"];
                    Send(response, "initialized");
                    Push(response, new JObject { ["C"] = "d-" + messageId, ["S"] = 1, ["M"] = new JArray() });
                }
            }
            else if (call == "GET /rews/start" && token != null)
            {
                Write(response, 200, new JObject { ["Response"] = "started" }.ToString(Formatting.None), "application/json; charset=utf-8");
            }
            else if (call == "POST /rews/send" && token != null)
            {
                lock (sync)
                {
                    received.Add(new JObject { ["DeviceId"] = devices.TryGetValue(token, out string deviceId) ? deviceId : null, ["Data"] = WebUtility.UrlDecode(body.StartsWith("data=", StringComparison.Ordinal) ? body.Substring(5) : body) });
                }
                Write(response, 200, null, null);
            }
            else if (call == "POST /rews/abort" && token != null)
            {
                lock (sync)
                {
                    if (streams.TryGetValue(token, out HttpListenerResponse stream))
                    {
                        streams.Remove(token);
                        stream.Abort();
                    }
                }
                Write(response, 200, null, null);
            }
            else
            {
                return false;
            }

            return true;
        }

        public void Dispose()
        {
            lock (sync)
            {
                foreach (var stream in streams.Values)
                {
                    stream.Abort();
                }
                streams.Clear();
            }
        }

        private static void Push(HttpListenerResponse stream, JObject message)
        {
            Send(stream, message.ToString(Formatting.None));
        }

        private static void Send(HttpListenerResponse stream, string data)
        {
            var bytes = Encoding.UTF8.GetBytes("data: " + data + "\n\n");
            stream.OutputStream.Write(bytes, 0, bytes.Length);
            stream.OutputStream.Flush();
        }

        private static void Write(HttpListenerResponse response, int status, string body, string contentType)
        {
            response.StatusCode = status;
            if (body != null)
            {
                var bytes = Encoding.UTF8.GetBytes(body);
                response.ContentType = contentType;
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }

            response.Close();
        }
    }
}
