// Stands in for the connector's cloud service (the /ProxyAPI routes the connector calls), as a
// plain HTTP server on 127.0.0.1. It answers only from what it was sent and given:
// - every call is kept (method, path, body) and can be read at GET /standin/requests;
// - GET / answers, for the connector's connection diagnostic;
// - registration (POST /ProxyAPI/Proxies) is recorded and refused (403): the stand-in grants no
//   registration; a connector is registered through its own configuration;
// - the settings a test or a person gives (PUT /standin/settings) are handed out at
//   GET /ProxyAPI/Settings/ConnectorConfig (404 while none were given);
// - the work a test or a person queues (POST /standin/work, one work item or a list) is handed
//   out at GET /ProxyAPI/Work?limit=N as {"Results":[...]};
// - the work results the connector posts (POST /ProxyAPI/WorkResults, a list) are kept and can
//   be read at GET /standin/results.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudStandIn
{
    public sealed class CloudStandInServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly object sync = new object();
        private readonly Queue<JToken> work = new Queue<JToken>();
        private readonly List<JToken> results = new List<JToken>();
        private readonly List<JObject> requests = new List<JObject>();
        private JToken settings;
        private Task loop;

        public CloudStandInServer(int port)
        {
            Port = port == 0 ? FreePort() : port;
            BaseAddress = "http://127.0.0.1:" + Port + "/";
            listener.Prefixes.Add(BaseAddress);
        }

        public int Port { get; }

        public string BaseAddress { get; }

        public void Start()
        {
            listener.Start();
            loop = Task.Run(ListenAsync);
        }

        public void Dispose()
        {
            try
            {
                listener.Stop();
                listener.Close();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private async Task ListenAsync()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                var ignored = Task.Run(() => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            try
            {
                var request = context.Request;
                string body = ReadBody(request);
                string path = request.Url.AbsolutePath.TrimEnd('/');
                string method = request.HttpMethod.ToUpperInvariant();

                if (!path.StartsWith("/standin", StringComparison.OrdinalIgnoreCase))
                {
                    lock (sync)
                    {
                        requests.Add(new JObject
                        {
                            ["Method"] = method,
                            ["Path"] = request.Url.PathAndQuery,
                            ["Authorization"] = request.Headers["Authorization"],
                            ["Body"] = body
                        });
                    }
                }

                Answer(context, method, path, body);
            }
            catch (Exception e)
            {
                Write(context.Response, 500, new JObject { ["Message"] = e.Message });
            }
        }

        private void Answer(HttpListenerContext context, string method, string path, string body)
        {
            var response = context.Response;
            switch (method + " " + path.ToLowerInvariant())
            {
                // What a test or a person gives the stand-in, and reads back.
                case "POST /standin/work":
                    lock (sync)
                    {
                        var given = JToken.Parse(body);
                        foreach (var item in given is JArray ? given.Children().ToList() : new List<JToken> { given })
                        {
                            work.Enqueue(item);
                        }
                    }
                    Write(response, 204, null);
                    return;
                case "PUT /standin/settings":
                    lock (sync)
                    {
                        settings = JToken.Parse(body);
                    }
                    Write(response, 204, null);
                    return;
                case "GET /standin/results":
                    lock (sync)
                    {
                        Write(response, 200, new JArray(results));
                    }
                    return;
                case "GET /standin/requests":
                    lock (sync)
                    {
                        Write(response, 200, new JArray(requests));
                    }
                    return;

                // The cloud routes the connector calls. The root answers, as the connector's
                // connection diagnostic reaches it.
                case "GET ":
                    Write(response, 200, new JObject { ["Name"] = "cloud stand-in" });
                    return;
                case "POST /proxyapi/proxies":
                    Write(response, 403, new JObject { ["Message"] = "This stand-in grants no registration." });
                    return;
                case "PUT /proxyapi/proxies/cloudproxyinformation":
                case "PUT /proxyapi/customerpreferences":
                case "PUT /proxyapi/uploadlogfile":
                    Write(response, 204, null);
                    return;
                case "PUT /proxyapi/settings/updateconnectorconfig":
                    Write(response, 200, null);
                    return;
                case "GET /proxyapi/settings/connectorconfig":
                    lock (sync)
                    {
                        if (settings == null)
                        {
                            Write(response, 404, null);
                        }
                        else
                        {
                            Write(response, 200, settings);
                        }
                    }
                    return;
                case "GET /proxyapi/work":
                    int limit;
                    if (!int.TryParse(context.Request.QueryString["limit"], out limit) || limit <= 0)
                    {
                        limit = int.MaxValue;
                    }
                    var handedOut = new JArray();
                    lock (sync)
                    {
                        while (work.Count > 0 && handedOut.Count < limit)
                        {
                            handedOut.Add(work.Dequeue());
                        }
                    }
                    Write(response, 200, new JObject { ["Results"] = handedOut });
                    return;
                case "POST /proxyapi/workresults":
                    var posted = JToken.Parse(body);
                    lock (sync)
                    {
                        results.AddRange(posted is JArray ? posted.Children().ToList() : new List<JToken> { posted });
                    }
                    Write(response, 204, null);
                    return;
                default:
                    Write(response, 404, null);
                    return;
            }
        }

        private static string ReadBody(HttpListenerRequest request)
        {
            if (!request.HasEntityBody)
            {
                return string.Empty;
            }

            Stream stream = request.InputStream;
            if (string.Equals(request.Headers["Content-Encoding"], "gzip", StringComparison.OrdinalIgnoreCase))
            {
                stream = new GZipStream(stream, CompressionMode.Decompress);
            }

            using (var reader = new StreamReader(stream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private static void Write(HttpListenerResponse response, int status, JToken body)
        {
            response.StatusCode = status;
            if (body != null)
            {
                var bytes = Encoding.UTF8.GetBytes(body.ToString(Formatting.None));
                response.ContentType = "application/json; charset=utf-8";
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }

            response.Close();
        }
    }
}
