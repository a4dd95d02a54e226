using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.JamServices.Libraries.Wpp;
using Newtonsoft.Json;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 021 WppClient against a stand-in for JamServices and the devices' WPP endpoints on 127.0.0.1.
    /// </summary>
    public class JamServicesWppTests : IClassFixture<JamServicesStandIn>
    {
        private readonly JamServicesStandIn cloud;
        private readonly WppClient client;
        private readonly IWppAuthSettings auth = new BasicAuth();

        public JamServicesWppTests(JamServicesStandIn cloud)
        {
            this.cloud = cloud;
            // The access token is cached process-wide: start from none, whatever another test's stand-in issued.
            typeof(WppClient).GetField("_wppAccessToken", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .SetValue(null, new WppAccessToken());
            client = new WppClient(new Settings(cloud.BaseUri), new NullTracerSupport());
        }

        [Fact]
        public async Task AccessTokenIsAcquiredWithTheConnectorsAuthorizationAndReused()
        {
            int before = cloud.Count("POST /ProxyAPI/v3/WppAccessToken");
            var token = await client.GetWppAccessTokenAsync(auth, CancellationToken.None);
            var again = await new WppClient(new Settings(cloud.BaseUri), new NullTracerSupport()).GetWppAccessTokenAsync(auth, CancellationToken.None);

            Assert.Contains(token, cloud.IssuedTokens);
            Assert.Equal(token, again);
            Assert.Equal(before + 1, cloud.Count("POST /ProxyAPI/v3/WppAccessToken"));
            Assert.Equal("Basic Y29ubmVjdG9yOmtleQ==", cloud.LastAuthorization["POST /ProxyAPI/v3/WppAccessToken"]);
        }

        [Fact]
        public async Task CloudIdIsLookedUpByUuid()
        {
            cloud.Uuids["uuid-1"] = "cloud-1";

            Assert.Equal("cloud-1", await client.GetCloudIdAsync("uuid-1", auth, CancellationToken.None));
            Assert.Null(await client.GetCloudIdAsync("uuid-unknown", auth, CancellationToken.None));
        }

        [Fact]
        public async Task EntityUriIsCachedAfterTheFirstLookup()
        {
            var first = await client.GetEntityUriAsync("databridge", "cloud-entity", auth, "r1", CancellationToken.None);
            var second = await client.GetEntityUriAsync("databridge", "cloud-entity", auth, "r2", CancellationToken.None);
            var none = await client.GetEntityUriAsync("Unknown", "cloud-entity", auth, "r3", CancellationToken.None);

            Assert.Equal(cloud.BaseUri + "databridge/cloud-entity", first);
            Assert.Equal(first, second);
            Assert.Equal(1, cloud.Count("GET /ProxyAPI/v2/WppDevices/cloud-entity/Entities/databridge"));
            Assert.Equal(string.Empty, none);
        }

        [Fact]
        public async Task RequestIsRelayedToTheDeviceAndItsReplyReturned()
        {
            cloud.Devices["cloud-dev"] = "online";

            var request = new HttpRequestMessage(HttpMethod.Post, "https://localhost:443/hp/device/info?x=1")
            {
                Content = new StringContent("ping", Encoding.UTF8, "text/plain")
            };
            var response = await client.SendHttpAsync("cloud-dev", request, auth, CancellationToken.None);

            Assert.Equal(HttpStatusCode.Accepted, response.StatusCode);
            Assert.Equal("POST /hp/device/info?x=1 host=localhost type=Https body=ping", await response.Content.ReadAsStringAsync());
            Assert.Equal("yes", response.Headers.GetValues("X-Device").Single());
            Assert.StartsWith("Bearer token-", cloud.LastAuthorization["POST /databridge/cloud-dev"]);
        }

        [Fact]
        public async Task UnknownCloudIdIsRememberedAsInvalid()
        {
            var request1 = new HttpRequestMessage(HttpMethod.Get, "http://localhost:80/");
            var request2 = new HttpRequestMessage(HttpMethod.Get, "http://localhost:80/");

            var first = await client.SendHttpAsync("cloud-gone", request1, auth, CancellationToken.None);
            var second = await client.SendHttpAsync("cloud-gone", request2, auth, CancellationToken.None);

            Assert.Equal(HttpStatusCode.NotFound, first.StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, second.StatusCode);
            Assert.Equal(1, cloud.Count("POST /databridge/cloud-gone"));
        }

        [Fact]
        public async Task TemporarilyUnavailableDeviceIsRetried()
        {
            cloud.Devices["cloud-busy"] = "online";
            cloud.Unavailable["cloud-busy"] = 2;

            var response = await client.SendHttpAsync("cloud-busy", new HttpRequestMessage(HttpMethod.Get, "http://localhost:80/a"), auth, CancellationToken.None);

            Assert.Equal(HttpStatusCode.Accepted, response.StatusCode);
            Assert.Equal(3, cloud.Count("POST /databridge/cloud-busy"));
        }

        [Fact]
        public async Task PingReportsTheDevicesConnectionState()
        {
            cloud.Devices["cloud-on"] = "online";
            cloud.Devices["cloud-off"] = "offline";

            var on = await client.PingAsync("cloud-on", auth, "p1", CancellationToken.None);
            var off = await client.PingAsync("cloud-off", auth, null, CancellationToken.None);

            Assert.Equal(HttpStatusCode.OK, on.StatusCode);
            Assert.Equal(HttpStatusCode.ServiceUnavailable, off.StatusCode);
        }

        private class BasicAuth : IWppAuthSettings
        {
            public AuthenticationHeaderValue HeaderValue => new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("connector:key")));
        }

        private class NullTracerSupport : ITracerSupport
        {
            public TracerLevel Level => TracerLevel.ALL;
            public string HostName => "test";
            public void WriteLine(string msg) { }
        }

        private class Settings : IWppSettingsSource
        {
            public Settings(string baseUri) { JamServicesUri = baseUri; }
            public double[] WppRetryPolicy => null;
            public TimeSpan WppRetryDelay => TimeSpan.FromMilliseconds(10);
            public int WppRetries => 3;
            public TimeSpan WppInvalidCloudIdCacheTimeout => TimeSpan.FromMinutes(5);
            public TimeSpan WppEntityCacheTimeout => TimeSpan.FromMinutes(5);
            public string JamServicesUri { get; }
            public IWebProxy WebProxy => null;
        }
    }

    /// <summary>
    /// Stand-in for the cloud's JamServices and the WPP endpoints (databridge, DeviceStatus) of the devices the test
    /// registers. It issues access tokens, maps uuids to cloud ids, gives every cloud id entity addresses on itself,
    /// and answers a databridge request as the device: an HTTP reply telling what the tunnelled request was.
    /// </summary>
    public class JamServicesStandIn : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly ConcurrentDictionary<string, int> counts = new ConcurrentDictionary<string, int>();
        private int tokenNumber;

        public JamServicesStandIn()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            BaseUri = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(BaseUri);
            listener.Start();
            Task.Run(Serve);
        }

        public string BaseUri { get; }
        public ConcurrentBag<string> IssuedTokens { get; } = new ConcurrentBag<string>();
        public ConcurrentDictionary<string, string> Uuids { get; } = new ConcurrentDictionary<string, string>();
        public ConcurrentDictionary<string, string> Devices { get; } = new ConcurrentDictionary<string, string>();
        public ConcurrentDictionary<string, int> Unavailable { get; } = new ConcurrentDictionary<string, int>();

        /// <summary>
        /// What a device answers for "cloudId path?query": content type and body. Other requests get the echo.
        /// </summary>
        public ConcurrentDictionary<string, Tuple<string, string>> DeviceReplies { get; } = new ConcurrentDictionary<string, Tuple<string, string>>();
        public ConcurrentDictionary<string, string> LastAuthorization { get; } = new ConcurrentDictionary<string, string>();

        public int Count(string route) => counts.TryGetValue(route, out var n) ? n : 0;

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }

                try { Handle(context); }
                catch (Exception ex) { Reply(context.Response, 500, "text/plain", Encoding.UTF8.GetBytes(ex.ToString())); }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath;
            var route = request.HttpMethod + " " + path;
            counts.AddOrUpdate(route, 1, (k, n) => n + 1);
            LastAuthorization[route] = request.Headers["Authorization"];
            var segments = path.Trim('/').Split('/');

            byte[] body;
            using (var ms = new MemoryStream()) { request.InputStream.CopyTo(ms); body = ms.ToArray(); }

            if (path.EndsWith("/v3/WppAccessToken"))
            {
                var token = "token-" + Interlocked.Increment(ref tokenNumber);
                IssuedTokens.Add(token);
                Json(context, 200, new { AccessToken = token, ExpirationDate = DateTime.Now.AddHours(1) });
            }
            else if (segments.Length == 4 && segments[1] == "v3" && segments[2] == "Uuid")
            {
                if (Uuids.TryGetValue(segments[3], out var cloudId)) Json(context, 200, new { CloudId = cloudId });
                else Json(context, 404, new { });
            }
            else if (segments.Length == 6 && segments[2] == "WppDevices" && segments[4] == "Entities")
            {
                var entityType = segments[5];
                if (entityType == "databridge" || entityType == "DeviceStatus")
                    Json(context, 200, new { EntityType = entityType, EntityUri = BaseUri + entityType + "/" + segments[3] });
                else
                    Json(context, 404, new { });
            }
            else if (segments[0] == "DeviceStatus")
            {
                Devices.TryGetValue(segments[1], out var state);
                Json(context, 200, new Dictionary<string, object> { ["connection_state"] = state ?? "offline", ["last_seen_time"] = DateTime.UtcNow.ToString("o") });
            }
            else if (segments[0] == "databridge")
            {
                var cloudId = segments[1];
                if (!Devices.ContainsKey(cloudId))
                {
                    Json(context, 404, new { errorCode = "AVDBD101404" });
                    return;
                }

                if (Unavailable.TryGetValue(cloudId, out var left) && left > 0)
                {
                    Unavailable[cloudId] = left - 1;
                    Json(context, 503, new { errorCode = "AVDBD100503" });
                    return;
                }

                // The device: read the tunnelled HTTP request and answer with what it was.
                var text = Encoding.ASCII.GetString(body);
                var headEnd = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                var lines = text.Substring(0, headEnd).Split(new[] { "\r\n" }, StringSplitOptions.None);
                var host = lines.First(l => l.StartsWith("Host: ")).Substring(6);
                var requestLine = lines[0].Split(' ');
                byte[] answer, head;
                if (DeviceReplies.TryGetValue(cloudId + " " + requestLine[1], out var reply))
                {
                    answer = Encoding.UTF8.GetBytes(reply.Item2);
                    head = Encoding.ASCII.GetBytes($"HTTP/1.1 200 OK\r\nContent-Type: {reply.Item1}\r\nContent-Length: {answer.Length}\r\n\r\n");
                }
                else
                {
                    answer = Encoding.UTF8.GetBytes($"{requestLine[0]} {requestLine[1]} host={host} type={request.Headers["x-hp-request-type"]} body={text.Substring(headEnd + 4)}");
                    head = Encoding.ASCII.GetBytes($"HTTP/1.1 202 Accepted\r\nContent-Type: text/plain\r\nX-Device: yes\r\nContent-Length: {answer.Length}\r\n\r\n");
                }

                Reply(context.Response, 200, "application/octet-stream", head.Concat(answer).ToArray());
            }
            else
            {
                Json(context, 404, new { });
            }
        }

        private static void Json(HttpListenerContext context, int status, object value)
        {
            Reply(context.Response, status, "application/json", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)));
        }

        private static void Reply(HttpListenerResponse response, int status, string contentType, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

        public void Dispose()
        {
            listener.Stop();
            listener.Close();
        }
    }
}
