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
// - signaling: the connectivity configuration a test or a person gives (PUT /standin/connectivity)
//   is handed out at POST /ProxyAPI/Connectivity (the connector's profile) and GET
//   /ProxyAPI/Connectivity (404 while none was given); the entity key is taken from the Basic
//   Authorization of those calls (signaling id:entity key). The signals given (POST
//   /standin/signal {"flag":N,"bits":[i,...]}) are answered at POST /ProxyAPI/Signal in TLV, the
//   flags and bitmaps AES-GCM encrypted under that key, until the connector acknowledges the flag;
//   with nothing new since the reply time the request names, the answer is No_Update.
// - connector upgrade: the versions given (PUT /standin/upgradeversions, a list of {"Version":...})
//   are handed out at GET /ProxyAPI/ConnectorUpgradeVersions as {"Results":[...]} (404 while none
//   were given); POST /ProxyAPI/v2/Connectors/{id}/Operations/UpgradeConnector is accepted (202)
//   for a given version, refused (400) for another; the installer files given (PUT
//   /standin/installers/{name}, the file as the body) are handed out at GET
//   /ProxyAPI/Installers/{name} (404 for a name not given).
// - remote EWS: a SignalR persistent-connection endpoint at /rews (RemoteEwsEndpoint): a message given at
//   POST /standin/rews/{deviceId} goes to the connector connected for that device; what it sends back is kept at
//   GET /standin/rews.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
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
        private JToken connectivity;
        private JToken upgradeVersions;
        private readonly Dictionary<string, byte[]> installers = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> signalKeys = new Dictionary<string, string>();
        private readonly SortedDictionary<int, byte[]> signals = new SortedDictionary<int, byte[]>();
        private long signalTime;
        private readonly RemoteEwsEndpoint remoteEws = new RemoteEwsEndpoint();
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
            remoteEws.Dispose();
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
                byte[] raw = ReadBody(request);
                string body = Encoding.UTF8.GetString(raw);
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

                if (method + " " + path.ToLowerInvariant() == "POST /proxyapi/signal")
                {
                    AnswerSignal(context.Response, raw);
                    return;
                }

                var installer = Regex.Match(path, "^/(standin|ProxyAPI)/Installers/(.+)$", RegexOptions.IgnoreCase);
                if (installer.Success)
                {
                    AnswerInstaller(context.Response, method + " " + installer.Groups[1].Value.ToLowerInvariant(), installer.Groups[2].Value, raw);
                    return;
                }

                if (method == "POST" && Regex.IsMatch(path, "^/ProxyAPI/v2/Connectors/[^/]+/Operations/UpgradeConnector$", RegexOptions.IgnoreCase))
                {
                    string version = (string)JObject.Parse(body)["Version"];
                    lock (sync)
                    {
                        bool given = upgradeVersions != null && upgradeVersions.Any(v => (string)v["Version"] == version);
                        Write(context.Response, given ? 202 : 400, given ? null : new JObject { ["Message"] = "Version " + version + " is not offered." });
                    }
                    return;
                }

                if (!remoteEws.Answer(context, method, path, body))
                {
                    Answer(context, method, path, body);
                }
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
                case "PUT /standin/upgradeversions":
                    lock (sync)
                    {
                        upgradeVersions = JToken.Parse(body);
                    }
                    Write(response, 204, null);
                    return;
                case "GET /proxyapi/connectorupgradeversions":
                    lock (sync)
                    {
                        Write(response, upgradeVersions == null ? 404 : 200, upgradeVersions == null ? null : new JObject { ["Results"] = upgradeVersions });
                    }
                    return;
                case "PUT /standin/connectivity":
                    lock (sync)
                    {
                        connectivity = JToken.Parse(body);
                    }
                    Write(response, 204, null);
                    return;
                case "POST /standin/signal":
                    var signal = JObject.Parse(body);
                    lock (sync)
                    {
                        int flag = (int)signal["flag"];
                        byte[] bitmap;
                        if (!signals.TryGetValue(flag, out bitmap))
                        {
                            bitmap = new byte[8];
                            signals[flag] = bitmap;
                        }
                        foreach (int bit in signal["bits"])
                        {
                            bitmap[bit / 8] |= (byte)(0x80 >> (bit % 8));
                        }
                        signalTime = Math.Max(DateTimeOffset.UtcNow.ToUnixTimeSeconds(), signalTime + 1);
                    }
                    Write(response, 204, null);
                    return;
                case "POST /proxyapi/connectivity":
                case "GET /proxyapi/connectivity":
                    lock (sync)
                    {
                        var auth = context.Request.Headers["Authorization"];
                        if (auth != null && auth.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                        {
                            var pair = Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6))).Split(new[] { ':' }, 2);
                            if (pair.Length == 2)
                            {
                                signalKeys[pair[0]] = pair[1];
                            }
                        }
                        Write(response, connectivity == null ? 404 : 200, connectivity);
                    }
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

        private void AnswerInstaller(HttpListenerResponse response, string call, string name, byte[] raw)
        {
            lock (sync)
            {
                if (call == "PUT standin")
                {
                    installers[name] = raw;
                    Write(response, 204, null);
                }
                else if (call == "GET proxyapi" && installers.ContainsKey(name))
                {
                    WriteBytes(response, installers[name]);
                }
                else
                {
                    Write(response, 404, null);
                }
            }
        }

        private static byte[] ReadBody(HttpListenerRequest request)
        {
            if (!request.HasEntityBody)
            {
                return new byte[0];
            }

            Stream stream = request.InputStream;
            if (string.Equals(request.Headers["Content-Encoding"], "gzip", StringComparison.OrdinalIgnoreCase))
            {
                stream = new GZipStream(stream, CompressionMode.Decompress);
            }

            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return copy.ToArray();
            }
        }

        // A signal request: TLV fields (type in the upper five bits of the first byte; length in
        // the lower three, or 6/7 there and the length in the next byte). Read: 2 collection id,
        // 6 cloud id, 8 time of the last valid reply, 18 acknowledged flag.
        private void AnswerSignal(HttpListenerResponse response, byte[] request)
        {
            var fields = new Dictionary<int, byte[]>();
            for (int offset = 0; offset < request.Length;)
            {
                int type = request[offset] >> 3;
                bool extended = (request[offset] & 6) == 6;
                int length = extended ? ((request[offset] & 1) << 8) | request[offset + 1] : request[offset] & 7;
                offset += extended ? 2 : 1;
                fields[type] = request.Skip(offset).Take(length).ToArray();
                offset += length;
            }

            byte[] collectionId = fields.ContainsKey(2) ? fields[2] : new byte[0];
            string cloudId = fields.ContainsKey(6) ? Encoding.UTF8.GetString(fields[6]) : string.Empty;
            long lastValid = fields.ContainsKey(8) ? fields[8].Aggregate(0L, (v, b) => (v << 8) | b) : 0;
            var reply = new MemoryStream();
            lock (sync)
            {
                string key;
                if (!signalKeys.TryGetValue(cloudId, out key))
                {
                    WriteTlv(reply, 4, new byte[] { 134 });
                    WriteBytes(response, reply.ToArray());
                    return;
                }

                if (fields.ContainsKey(18))
                {
                    signals.Remove((int)fields[18].Aggregate(0L, (v, b) => (v << 8) | b));
                }

                WriteTlv(reply, 1, new byte[] { 1 });
                WriteTlv(reply, 2, collectionId);
                WriteTlv(reply, 9, Minimal(signalTime));
                if (signals.Count == 0 || lastValid >= signalTime)
                {
                    WriteTlv(reply, 4, new byte[] { 2 });
                    WriteBytes(response, reply.ToArray());
                    return;
                }

                var plain = new MemoryStream();
                WriteTlv(plain, 4, new byte[] { 1 });
                foreach (var signal in signals)
                {
                    WriteTlv(plain, 12, Minimal(signal.Key));
                    // Run-length form "regular": 0x80 | (count - 1), then the bytes as they are.
                    WriteTlv(plain, 11, new[] { (byte)(0x80 | (signal.Value.Length - 1)) }.Concat(signal.Value).ToArray());
                }

                byte[] plainBytes = plain.ToArray();
                reply.WriteByte((byte)((16 << 3) | 6 | (plainBytes.Length >> 8)));
                reply.WriteByte((byte)plainBytes.Length);
                byte[] aad = reply.ToArray();
                byte[] iv = collectionId.Concat(BitConverter.GetBytes(signalTime).Reverse()).ToArray();
                var gcm = new Org.BouncyCastle.Crypto.Modes.GcmBlockCipher(new Org.BouncyCastle.Crypto.Engines.AesEngine());
                gcm.Init(true, new Org.BouncyCastle.Crypto.Parameters.AeadParameters(
                    new Org.BouncyCastle.Crypto.Parameters.KeyParameter(Convert.FromBase64String(key)), 96, iv, aad));
                var sealedBytes = new byte[gcm.GetOutputSize(plainBytes.Length)];
                gcm.DoFinal(sealedBytes, gcm.ProcessBytes(plainBytes, 0, plainBytes.Length, sealedBytes, 0));
                reply.Write(sealedBytes, 0, plainBytes.Length);
                reply.WriteByte((15 << 3) | 6);
                reply.WriteByte(12);
                reply.Write(sealedBytes, plainBytes.Length, 12);
            }

            WriteBytes(response, reply.ToArray());
        }

        private static byte[] Minimal(long value)
        {
            var bytes = BitConverter.GetBytes(value).Reverse().SkipWhile(b => b == 0).ToArray();
            return bytes.Length == 0 ? new byte[] { 0 } : bytes;
        }

        private static void WriteTlv(Stream stream, int type, byte[] value)
        {
            if (value.Length <= 5)
            {
                stream.WriteByte((byte)((type << 3) | value.Length));
            }
            else
            {
                stream.WriteByte((byte)((type << 3) | 6 | (value.Length >> 8)));
                stream.WriteByte((byte)value.Length);
            }

            stream.Write(value, 0, value.Length);
        }

        private static void WriteBytes(HttpListenerResponse response, byte[] bytes)
        {
            response.StatusCode = 200;
            response.ContentType = "application/octet-stream";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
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
