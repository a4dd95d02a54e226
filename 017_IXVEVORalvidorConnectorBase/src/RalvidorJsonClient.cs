/*
 * Sends JSON requests over HTTP and reads JSON responses. The HttpClient is created on first use
 * and rebuilt when the configured base address or proxy changes. Every public request method first
 * calls ConfigureClient under a lock, then sends through a handler chain: Handler, then
 * CompressionHandler, then an optional test handler, then HttpClientHandler. Handler moves the
 * request onto the configured location and can log a scrubbed copy of the body. CompressionHandler
 * gzips request bodies. ParseResponseAsync turns non-success statuses into
 * RalvidorJsonClientException and reads JSON bodies, taking collections from a Results envelope.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.Base
{
    public class RalvidorJsonClient : IRalvidorJsonClient, IDisposable
    {
        /// <summary>
        /// Static, so one tracer is shared by every instance and by the nested handlers.
        /// </summary>
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("RalvidorJsonClient", typeof(RalvidorJsonClient));

        private readonly IRalvidorJsonClientConfig config;
        /// <summary>
        /// Null unless a subclass passes one; each CreateClient call invokes it again, so every
        /// rebuilt client gets a fresh test handler.
        /// </summary>
        private readonly Func <DelegatingHandler> testHandlerFunc;

        protected HttpClient Client { get; private set; }
        /// <summary>
        /// Kept so IsWebProxyChanged can read the proxy that the live client was built with.
        /// </summary>
        protected HttpClientHandler ClientHandler { get; private set; }
        protected DelegatingHandler TestHandler { get; private set; }

        /// <summary>
        /// Both fields are refreshed from config on every ConfigureClient call, then compared
        /// against the live client to decide whether to rebuild.
        /// </summary>
        private Uri baseAddress;
        private IWebProxy webProxy;
        private readonly ICloudProxyData cloudProxyData;
        private readonly ICommunicationAuditLogger communicationLog;

        public RalvidorJsonClient(IRalvidorJsonClientConfig config, ICloudProxyData cloudProxyData, ICommunicationAuditLogger communicationLog) : this(config, cloudProxyData, communicationLog, null)
        {
        }

        /// <summary>
        /// Guards the whole check-dispose-create-authorize sequence, so concurrent callers never
        /// see a half-built or just-disposed Client.
        /// </summary>
        private readonly object createClientLockObj = new object();

        /// <summary>
        /// Only config is checked for null here; Handler reads cloudProxyData on every send, and
        /// communicationLog is used only when tracing is on.
        /// </summary>
        protected RalvidorJsonClient(IRalvidorJsonClientConfig config, ICloudProxyData cloudProxyData, ICommunicationAuditLogger communicationLog, Func<DelegatingHandler> testHandlerFunc)
        {
            Guard.ArgumentNotNull(config, "config");
            this.config = config;
            this.cloudProxyData = cloudProxyData;
            this.communicationLog = communicationLog;
            this.testHandlerFunc = testHandlerFunc;
            Tracer.InfoMsg("Created RalvidorJsonClient.");
        }

        public Task<T> GetAsync<T>(string subpath)
        {
            ConfigureClient();
            return ParseResponseAsync<T>(Client.GetAsync(subpath));
        }

        /// <summary>
        /// Returns the body bytes directly, without ParseResponseAsync or JSON parsing.
        /// </summary>
        public Task<byte[]> GetBytesFromJamApiAsync(string subpath)
        {
            ConfigureClient();
            return Client.GetByteArrayAsync(subpath);
        }

        /// <summary>
        /// Returns the raw response without checking its status or reading its body; the caller
        /// handles both.
        /// </summary>
        public Task<HttpResponseMessage> PostAsync<T>(string subpath, T content)
        {
            ConfigureClient();
            return Client.PostAsJsonAsync(subpath, content);
        }

        public Task<TResponse> PostAsync<TRequest, TResponse>(string subpath, TRequest content)
        {
            ConfigureClient();
            return ParseResponseAsync<TResponse>(Client.PostAsJsonAsync(subpath, content));
        }

        public Task<HttpResponseMessage> PutAsync<T>(string subpath, T content)
        {
            ConfigureClient();
            return Client.PutAsJsonAsync(subpath, content);
        }

        public Task<TResponse> PutAsync<TRequest, TResponse>(string subpath, TRequest content)
        {
            ConfigureClient();
            return ParseResponseAsync<TResponse>(Client.PutAsJsonAsync(subpath, content));
        }

        /// <summary>
        /// Awaits the send, rejects non-success statuses, then deserializes the body with the
        /// formatter from System.Net.Http.Formatting.
        /// </summary>
        private static async Task<T> ParseResponseAsync<T>(Task<HttpResponseMessage> responseTask)
        {
            var response = await responseTask;
            if (!response.IsSuccessStatusCode)
            {
                var httpStatusCode = response.StatusCode;
                // The status name, for example "NotFound", becomes the exception message, and the
                // numeric code travels with it.
                throw new RalvidorJsonClientException(httpStatusCode.ToString(), httpStatusCode);
            }

            // Any collection type, including string, is read through the RalvidorJsonClientEnumerable
            // wrapper and its Results property, not directly as T.
            if (typeof(IEnumerable).IsAssignableFrom(typeof(T)))
            {
                var enumerable = await response.Content.ReadAsAsync<RalvidorJsonClientEnumerable<T>>();
                return enumerable.Results;
            }

            return await response.Content.ReadAsAsync<T>();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposing the HttpClient also releases the handler chain it was built on. Setting Client
        /// to null makes the next ConfigureClient create a new one.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing && Client != null)
            {
                Client.Dispose();
                Client = null;
                Tracer.InfoMsg("Disposed HttpClient.");
            }
        }

        /// <summary>
        /// SetBaseAddress and SetWebProxy must run first, because the change checks compare these
        /// fresh values with the live client. The null check comes first and short-circuits, so the
        /// change properties never touch a missing Client.
        /// </summary>
        protected virtual void ConfigureClient()
        {
            lock (createClientLockObj)
            {
                SetBaseAddress();
                SetWebProxy();
                if (Client == null || IsBaseAddressChanged || IsWebProxyChanged)
                {
                    Dispose(true);
                    CreateClient();
                }
                // Runs on every call, not only after a rebuild, so a changed Id or AuthKey in
                // config applies to the next request.
                SetAuth();
            }    
        }

        /// <summary>
        /// The list order sets the chain order: Handler sees a request first, then
        /// CompressionHandler, then the test handler, then the network handler.
        /// </summary>
        protected virtual void CreateClient()
        {
            var list = new List< DelegatingHandler >
                {
                    new Handler(config, cloudProxyData, communicationLog),
                    new CompressionHandler()
                };

            if (testHandlerFunc != null)
            {
                TestHandler = testHandlerFunc.Invoke();
                list.Add(TestHandler);
            }
            ClientHandler = new HttpClientHandler();
            if (webProxy != null)
            {
                ClientHandler.Proxy = webProxy;
            }
            else
            {
                // With no configured proxy, proxying is switched off entirely, so no system
                // default proxy is used.
                ClientHandler.UseProxy = false;
            }
            if (ClientHandler.SupportsAutomaticDecompression)
            {
                // Applies to responses only; request bodies are compressed separately by
                // CompressionHandler.
                ClientHandler.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            }
            Client = new HttpClientWrapper(HttpClientFactory.CreatePipeline(ClientHandler, list.ToArray()));
            Client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(JsonMediaTypeFormatter.DefaultMediaType.ToString()));
            // Sends Connection: close, so each request uses a new connection instead of a
            // kept-alive one.
            Client.DefaultRequestHeaders.ConnectionClose = true;
            Client.BaseAddress = baseAddress;
            // Any request taking longer than 200 seconds is cancelled by HttpClient.
            Client.Timeout = TimeSpan.FromSeconds(200);
            Tracer.InfoMsg("Created HttpClient.");
        }

        private bool IsBaseAddressChanged
        {
            get
            {
                bool result = baseAddress != Client.BaseAddress;
                if (result)
                {
                    Tracer.DebugMsg("RalvidorLocation changed.");
                }
                return result;
            }
        }

        private void SetBaseAddress()
        {
            // Null-conditional on config, so a null RalvidorLocation leaves baseAddress null.
            baseAddress = config?.RalvidorLocation;
            if (baseAddress != null && !baseAddress.AbsolutePath.EndsWith("/", StringComparison.Ordinal))
            {
                var builder = new UriBuilder(baseAddress);
                builder.Path += "/";
                baseAddress = builder.Uri;
            }
        }

        private bool IsWebProxyChanged
        {
            get
            {
                var uri = Client.BaseAddress;
                var webProxy2 = ClientHandler.Proxy;
                // IWebProxy has no equality of its own, so the two proxies are compared by how
                // they treat the client's base address: same bypass decision and same proxy Uri.
                // Two null proxies compare as unchanged, because both sides yield null.
                bool flag = this.webProxy?.IsBypassed(uri) == webProxy2?.IsBypassed(uri) && this.webProxy?.GetProxy(uri) == webProxy2?.GetProxy(uri);
                if (!flag)
                {
                    Tracer.DebugMsg("WebProxy changed.");
                }
                return !flag;
            }
        }

        private void SetWebProxy()
        {
            webProxy = config.WebProxy;
        }

        private void SetAuth()
        {
            if (config.AuthKey != null)
            {
                string scheme = AuthenticationSchemes.Basic.ToString();
                // Builds a Basic credential from the UTF-8 bytes of Id, a colon and AuthKey,
                // encoded as Base64.
                string parameter = Convert.ToBase64String(Encoding.UTF8.GetBytes(config.Id + ":" + config.AuthKey));
                Client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(scheme, parameter);
            }
            else
            {
                // Clears any earlier header, so removing AuthKey from config stops sending
                // credentials on the next call.
                Client.DefaultRequestHeaders.Authorization = null;
            }
        }

        private class Handler : DelegatingHandler
        {
            private readonly IRalvidorJsonClientConfig config;
            private readonly ICloudProxyData cloudProxyData;
            private readonly ICommunicationAuditLogger communicationLog;
            public Handler(IRalvidorJsonClientConfig config, ICloudProxyData cloudProxyData,
                ICommunicationAuditLogger communicationLog)
            {
                this.config = config;
                this.cloudProxyData = cloudProxyData;
                this.communicationLog = communicationLog;
            }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                var ralvidorLocation = config.RalvidorLocation;
                if (!request.RequestUri.ToString().StartsWith(ralvidorLocation.ToString()))
                {
                    // Keeps the location's scheme, host and query, and appends the request's path
                    // to the location's path. For example, "/api" plus "/x" gives "/api/x". The
                    // request's own query string is not carried over.
                    var builder = new UriBuilder(ralvidorLocation) { Path = ralvidorLocation.AbsolutePath + request.RequestUri.AbsolutePath };
                    request.RequestUri = builder.Uri;
                }
                if (cloudProxyData.TraceOutgoingCommunications)
                {
                    // The body is read from a copy, so the logged text comes from the cloned
                    // stream and the original request is still sent afterwards.
                    var clone = await CloneRequestAsync(request);
                    string requestStringContent = null;
                    if (clone.Content != null)
                    {
                        Tracer.DebugMsg("logging Http Communication for " + request.RequestUri);
                        requestStringContent = await clone.Content.ReadAsStringAsync();
                    }
                    // Passing null through is fine: ScrubContent returns null or empty input
                    // unchanged.
                    var scrubbedString = ScrubContent(requestStringContent);
                    communicationLog.LogHttpCommunication("RalvidorJsonClient",
                        clone.RequestUri.ToString(),
                        clone.Method.ToString(),
                        scrubbedString);
                }

                // Times only the inner chain, meaning compression, the test handler and the
                // network, and not the logging above.
                var stopWatch = Stopwatch.StartNew();
                var response = await base.SendAsync(request, cancellationToken);
                var elapsed = stopWatch.Elapsed;
                var verboseMsg = string.Format(CultureInfo.InvariantCulture, "Received HTTP status code {0} ({1}) for {2} {3} in {4}.", (int)response.StatusCode, response.StatusCode,
                    request.Method, request.RequestUri, elapsed);
                Tracer.VerboseMsg(verboseMsg);
                return response;

            }
                       

            private static async Task<HttpRequestMessage> CloneRequestAsync(HttpRequestMessage request)
            {
                // Copies the body into a fresh MemoryStream, rewound to zero so the clone reads it
                // from the start. Content headers, version, properties and request headers are
                // copied too.
                var clone = new HttpRequestMessage(request.Method, request.RequestUri);
                var ms = new MemoryStream();
                if (request.Content != null)
                {
                    await request.Content.CopyToAsync(ms).ConfigureAwait(false);
                    ms.Position = 0;
                    clone.Content = new StreamContent(ms);

                    // Copy the content headers
                    if (request.Content.Headers != null)
                        foreach (var h in request.Content.Headers)
                            clone.Content.Headers.Add(h.Key, h.Value);
                }

                clone.Version = request.Version;

                foreach (KeyValuePair<string, object> prop in request.Properties)
                {
                    clone.Properties.Add(prop);
                }

                foreach (KeyValuePair<string, IEnumerable<string>> header in request.Headers)
                {
                    // TryAddWithoutValidation accepts header values exactly as they are, so
                    // already-parsed values copy without format checks.
                    clone.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }

                return clone;
            }

            /// <summary>
            /// Each pattern matches only compact JSON with these exact key orders and no
            /// whitespace; anything else passes through unscrubbed. For example,
            /// {"Admin":{"UserName":"u","Password":"p"}} becomes {"Admin":"****"}. The lazy groups
            /// stop at the first closing quote.
            /// </summary>
            private static string ScrubContent(string requestStringContent)
            {
                if (!string.IsNullOrEmpty(requestStringContent))
                {
                    // Scrub known users authentication area
                    var usersAuthString = Regex.Replace(requestStringContent, @"""Admin"":{""UserName"":""(.*?)"",""Password"":""(.*?)""}", @"""Admin"":""****""");

                    // Scrub known snmpV1V2Read authentication area
                    var snmpV1V2ReadString = Regex.Replace(usersAuthString, @"""SnmpV1V2Read"":{""Password"":""(.*?)""}", @"""SnmpV1V2Read"":""****""");

                    // Scrub known snmpV1V2ReadWrite authentication area
                    var snmpV1V2ReadWriteString = Regex.Replace(snmpV1V2ReadString, @"""SnmpV1V2ReadWrite"":{""Password"":""(.*?)""}", @"""SnmpV1V2ReadWrite"":""****""");

                    // Scrub known snmpV3 authentication area
                    var snmpV3Scrubbed = Regex.Replace(snmpV1V2ReadWriteString, @"""SnmpV3"":{""AuthenticationProtocol"":""(.*?)"",""PrivacyProtocol"":""(.*?)"",""AuthenticationPassword"":""(.*?)"",""PrivacyPassword"":""(.*?)"",""UserName"":""(.*?)"",""Context"":""(.*?)""}", @"""SnmpV3"":""****""");
                    return snmpV3Scrubbed;
                }
                return requestStringContent;
            }
        }

        private class CompressionHandler : DelegatingHandler
        {
            /// <summary>
            /// Replaces every request body with a gzip-compressed copy and disposes the original
            /// content. The copy keeps the Content-Type and is marked with Content-Encoding gzip.
            /// </summary>
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                if (request != null)
                {
                    var content = request.Content;
                    if (content != null)
                    {
                        var memoryStream = new MemoryStream();
                        using (content)
                        {
                            // leaveOpen is true so the MemoryStream survives the GZipStream's
                            // disposal. That disposal writes the gzip trailer, so rewinding must
                            // happen after this block.
                            using (var gzip = new GZipStream(memoryStream,
                                CompressionMode.Compress, true))
                            {
                                var task = content.CopyToAsync(gzip);
                                //if we don't wait then we do see an intermittent issue where the content stream is not compressed before sending
                                WaitOnCopyTask(task);
                            }
                        }

                        memoryStream.Position = 0;
                        var streamContent = new StreamContent(memoryStream);
                        streamContent.Headers.ContentType = content.Headers.ContentType;
                        streamContent.Headers.ContentEncoding?.Add("gzip");
                        request.Content = streamContent;
                    }
                }
                return base.SendAsync(request, cancellationToken);
            }

            /// <summary>
            /// Blocks for at most 10 seconds. A timeout, an ObjectDisposedException or an
            /// AggregateException is only traced, and the request still goes out with whatever
            /// bytes were written.
            /// </summary>
            private static void WaitOnCopyTask(Task task)
            {
                try
                {
                    var completed = task.Wait(10000);
                    if (!completed)
                    {
                        Tracer.InfoMsg("wait task did not complete in time");
                    }
                }
                catch (ObjectDisposedException)
                {
                    Tracer.InfoMsg("task already disposed");
                }
                catch (AggregateException e)
                {
                    Tracer.InfoMsg("wait exception", e);
                }
            }
        }

        /// <summary>
        /// Wraps the handler chain as the client that CreateClient assigns to Client.
        /// </summary>
        private class HttpClientWrapper : HttpClient
        {
            public HttpClientWrapper(HttpMessageHandler handler) : base(handler)
            {
            }

            /// <summary>
            /// Throws RalvidorJsonClientException for any non-success status on requests sent through
            /// this overload, so callers receive an exception instead of the failed response.
            /// </summary>
            public override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                var response = await base.SendAsync(request, cancellationToken);
                if (!response.IsSuccessStatusCode)
                {
                    var httpStatusCode = response.StatusCode;
                    throw new RalvidorJsonClientException(httpStatusCode.ToString(), httpStatusCode);
                }
                return response;
            }
        }
    }
}
