/*
 * Sends authenticated requests to a remote device service over the instance's HttpClient. Before
 * calling, it resolves each device's endpoint URI through an entity cache. Every request gets a
 * bearer token from GetWppAccessTokenInternalAsync, which reuses a process-wide token held in a
 * static field and fetches a new one through the services client only when the cached one is not
 * valid. SendHttpAsync wraps a caller's request in WppRequestData and hands it to
 * ExecuteRequestAsync, which loops over resolve, send and status mapping, retrying some statuses
 * with delays taken from the settings. The ping, one-time-key and URI lookups make a single call
 * each and turn failures into plain status responses.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace IXVEVO.JamServices.Libraries.Wpp
{
    /// <summary>
    /// Owns the HttpClient it is given or builds, and disposes it in Dispose. The cached bearer
    /// token and its lock are static, so all instances in the process share one token.
    /// </summary>
    public class WppClient : IWppClient, IDisposable
    {
        #region Fields

        /// <summary>
        /// Set once in the constructor, either to the caller's client or to one built over a
        /// handler. It is also passed to the default JamServicesClient, so both send through the
        /// same client.
        /// </summary>
        internal readonly HttpClient httpClient;
        /// <summary>
        /// Used for token acquisition, cloud id lookup and device registration; the default
        /// instance is built over this.httpClient.
        /// </summary>
        internal readonly IJamServicesClient jamServicesClient;
        
        /// <summary>
        /// Maps an entity type and cloud id to the URI to call. A null result ends a databridge
        /// request with 404, and the single-call methods also treat a blank URI as not found.
        /// </summary>
        private readonly IWppEntityCache wppEntityCache;
        /// <summary>
        /// Remembers cloud ids confirmed missing, so ExecuteRequestAsync can answer 404 without
        /// sending anything.
        /// </summary>
        private readonly IWppInvalidCloudIdCache wppInvalidCloudIdCache;
        /// <summary>
        /// Supplies the proxy and the retry settings read by RetryDelay and RetryMaxAttempts.
        /// </summary>
        private readonly IWppSettingsSource wppSettingsSource;
        #endregion

        #region Instrumentation

        /// <summary>
        /// Guards the constructor block that picks or builds httpClient; being static, it
        /// serializes that block across all constructors in the process.
        /// </summary>
        private static readonly object httpClientLock = new object();

        private static readonly object tracerLock = new object();

        /// <summary>
        /// Guards reads and writes of the static _wppAccessToken. The network fetch itself runs
        /// outside this lock, because an await cannot sit inside a lock block.
        /// </summary>
        private static readonly object wppAccessTokenLock  = new object();

        private static ITracer _tracer;

        /// <summary>
        /// Lazily creates one tracer for the type with double-checked locking; once the tracer
        /// exists, the outer null test lets log calls skip the lock.
        /// </summary>
        private static ITracer Tracer
        {
            get
            {
                if (_tracer == null)
                {
                    lock (tracerLock)
                    {
                        if (_tracer == null)
                        {
                            _tracer = InstrumentationFactory.CreateTracer(typeof(WppClient));
                        }
                    }
                }

                return _tracer;
            }
        }

        #endregion

        /// <summary>
        /// Process-wide cached token shared by all instances; it starts as a fresh WppAccessToken,
        /// and InvalidateWppAccessToken puts a fresh one back.
        /// </summary>
        internal static WppAccessToken _wppAccessToken = new WppAccessToken();

        #region Constructors

        /// <summary>
        /// Passes null for the services client, both caches, the handler and the HttpClient, so the
        /// internal constructor builds default ones from the settings.
        /// </summary>
        public WppClient(IWppSettingsSource wppSettingsSource, ITracerSupport tracerSupport) : this(null, null, null, wppSettingsSource, tracerSupport, null, null) { }

        internal WppClient(
            IJamServicesClient jamServicesClient,
            IWppEntityCache wppEntityCache,
            IWppInvalidCloudIdCache wppInvalidCloudIdCache,
            IWppSettingsSource wppSettingsSource,
            ITracerSupport tracerSupport,
            HttpClientHandler clientHandler,
            HttpClient httpClient = null)
        {
            Guard.ArgumentNotNull(wppSettingsSource, nameof(wppSettingsSource));

            this.wppSettingsSource = wppSettingsSource;

            Guard.ArgumentNotNull(tracerSupport, nameof(tracerSupport));

            // TracerSupport is a static setting on InstrumentationFactory, so each new client
            // replaces the value used process-wide.
            InstrumentationFactory.TracerSupport = tracerSupport;

            if (this.httpClient == null)
            {
                lock (httpClientLock)
                {
                    if (this.httpClient == null)
                    {
                        // A caller-supplied HttpClient is used as is, and the handler argument and
                        // proxy setting are then ignored; otherwise a handler is built or reused
                        // and wrapped in a new client.
                        if (httpClient == null)
                        {
                            if (clientHandler == null)
                            {
                                // The default handler sends directly, with no proxy and without
                                // the process's default credentials.
                                clientHandler = new HttpClientHandler
                                {
                                    UseProxy = false,
                                    UseDefaultCredentials = false
                                };
                            }

                            // A configured WebProxy turns UseProxy on, even on a handler the
                            // caller passed in.
                            if (this.wppSettingsSource.WebProxy != null)
                            {
                                clientHandler.UseProxy = true;
                                clientHandler.Proxy = this.wppSettingsSource.WebProxy;
                            }

                            this.httpClient = new HttpClient(clientHandler);
                        }
                        else
                        {
                            this.httpClient = httpClient;
                        }
                    }
                }
            }

            // Defaults are built in this order because each needs the one before: the services
            // client needs httpClient, and the entity cache needs the services client.
            this.jamServicesClient = jamServicesClient ?? new JamServicesClient(this.wppSettingsSource, this.httpClient);

            this.wppEntityCache = wppEntityCache ?? new WppEntityCache(this.wppSettingsSource, this.jamServicesClient);
            this.wppInvalidCloudIdCache = wppInvalidCloudIdCache ?? new WppInvalidCloudIdCache(this.wppSettingsSource);
        }

        #endregion

        #region Request Factory
        
        /// <summary>
        /// Returns the shared token while it is valid; otherwise it acquires a new one and stores
        /// it. Two callers that both find the token invalid each acquire one. The last to enter the
        /// second lock is what stays cached, while each caller returns its own.
        /// </summary>
        private async Task<WppAccessToken> GetWppAccessTokenInternalAsync(IWppAuthSettings authSettings, CancellationToken cancellationToken)
        {
            WppAccessToken wppToken;

            lock (wppAccessTokenLock)
            {
                if (_wppAccessToken.IsValid)
                {
                    // Only the token's expiry and length are logged, never its text.
                    Tracer.InfoMsg($"Existing token, tokenExpiration={_wppAccessToken.ExpirationDate} tokenLength={_wppAccessToken.AccessToken.Length}");
                    wppToken = _wppAccessToken;
                }
                else
                {
                    wppToken = null;
                }
            }

            if (wppToken == null)
            {
                // Runs outside the lock; an exception from the acquisition propagates to the
                // caller and leaves the cached token unchanged.
                wppToken = await jamServicesClient.AcquireAccessTokenAsync(authSettings, cancellationToken);

                lock (wppAccessTokenLock)
                {
                    Tracer.InfoMsg($"Got new token,tokenExpiration={wppToken.ExpirationDate} tokenLength={wppToken.AccessToken.Length}");

                    _wppAccessToken = wppToken;

                    wppToken = _wppAccessToken;
                }
            }

            return wppToken;
        }

        /// <summary>
        /// Called after a 401, so the next pass in ExecuteRequestAsync fetches a fresh token
        /// instead of resending the rejected one.
        /// </summary>
        private void InvalidateWppAccessToken()
        {
            lock (wppAccessTokenLock)
            {
                _wppAccessToken = new WppAccessToken(); // set token to invalid/empty
            }
        }

        /// <summary>
        /// Builds a POST to the resolved databridge URI with the caller's content, a bearer token,
        /// the request id as a trace header and, when given, the request type header. A null
        /// content gives a request with no body. The token is fetched here, so each retry pass
        /// builds a request with whatever token is current.
        /// </summary>
        private async Task<HttpRequestMessage> CreateAuthenticatedDatabridgeRequestAsync(Uri wppApi, WppContent content, string requestId, WppRequestType? requestType, IWppAuthSettings authSettings, CancellationToken cancellationToken)
        {
            var request = new HttpRequestMessage
            {
                RequestUri = wppApi,
                Method = HttpMethod.Post,
                Content = content?.CreateHttpContent()
            };

            request.Headers.UserAgent.ParseAdd("vjamc 1.0");

            var token = await GetWppAccessTokenInternalAsync(authSettings, cancellationToken);

            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token.AccessToken);

            request.Headers.Add("x-hp-wpp-trace-id", requestId);

            if (requestType != null)
            {
                // The header value is the ToString text of the enum value.
                request.Headers.Add("x-hp-request-type", requestType.ToString());
            }

            // Headers are copied to an array before iterating, and the Authorization value is
            // masked as *** so the token never reaches the verbose log.
            if (Tracer.IsVerboseEnabled)
            {
                Tracer.VerboseMsg($"{request.Method} {request.RequestUri} {request.Version}");
                foreach (var x in request.Headers.ToArray())
                {
                    Tracer.VerboseMsg($"{x.Key}: {(x.Key == "Authorization" ? "***" : string.Join(",", x.Value.ToArray()))}");
                }
            }

            return request;
        }

        /// <summary>
        /// Fetches the shared token and then delegates to the synchronous builder, which PingAsync
        /// also uses with a token the caller already holds.
        /// </summary>
        private async Task<HttpRequestMessage> CreateAuthenticatedDeviceStatusRequestAsync(Uri wppApi, IWppAuthSettings authSettings, string requestId, CancellationToken cancellationToken)
        {
            var token = await GetWppAccessTokenInternalAsync(authSettings, cancellationToken);

            return CreateAuthenticatedDeviceStatusRequest(wppApi, token, requestId, cancellationToken);
        }

        /// <summary>
        /// Builds a GET carrying the request id as X-Request-Id and the bearer token, with no body.
        /// </summary>
        private HttpRequestMessage CreateAuthenticatedDeviceStatusRequest(Uri wppApi, WppAccessToken token, string requestId, CancellationToken cancellationToken)
        {
            var request = new HttpRequestMessage
            {
                RequestUri = wppApi,
                Method = HttpMethod.Get,
                Headers =
                {
                    { "X-Request-Id", requestId },
                }
            };

            request.Headers.UserAgent.ParseAdd("vjamc 1.0");
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token.AccessToken);

            return request;
        }

        /// <summary>
        /// Fetches the shared token and builds the one-time-key POST through
        /// CreateAuthenticatedRequestForOtpServiceKey.
        /// </summary>
        private async Task<HttpRequestMessage> CreateAuthenticatedOtpServiceKeyRequestAsync(Uri wppApi, IWppAuthSettings authSettings, string requestId, object requestBody, CancellationToken cancellationToken)
        {
            Tracer.InfoMsg("Get AccessToken for OtpServiceKey");
            var token = await GetWppAccessTokenInternalAsync(authSettings, cancellationToken);

            Tracer.DebugMsg($"OtpServiceKey, value={token}");
            
            return CreateAuthenticatedRequestForOtpServiceKey(wppApi, token, requestId, requestBody, cancellationToken);
        }

        /// <summary>
        /// A non-null body is serialized with Json.NET into a UTF-8 application/json body; a null
        /// body gives a POST with no content.
        /// </summary>
        private HttpRequestMessage CreateAuthenticatedRequestForOtpServiceKey(Uri requestUri, WppAccessToken token, string requestId, object requestBody, CancellationToken cancellationToken)
        {
            var request = new HttpRequestMessage
            {
                RequestUri = requestUri,
                Method = HttpMethod.Post,
            };

            request.Headers.Add("X-Request-Id", requestId);
            
            request.Headers.UserAgent.ParseAdd("vjamc 1.0");
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token.AccessToken);

            if (requestBody != null)
            {
                var reqString = JsonConvert.SerializeObject(requestBody);
                request.Content = new StringContent(reqString, Encoding.UTF8, "application/json");
                Tracer.InfoMsg($"Adding payload, requestBody={reqString}");
            }

            Tracer.InfoMsg("Created OtpServiceKey Request");
            return request;
        }
        #endregion

        #region WPP Methods

        /// <summary>
        /// Runs one databridge call with retries. Each pass bumps Attempts and stops with 404 for a
        /// cloud id on the invalid list or one with no databridge URI. Otherwise it builds a fresh
        /// authenticated request and sends it through wppMethod. OK, 400, 404 and 500 are returned,
        /// and so are 409 and 503 except for the listed internal codes. A 401, those listed codes
        /// and any other status fall through to a retry.
        /// </summary>
        internal async Task<HttpResponseMessage> ExecuteRequestAsync(Func<HttpRequestMessage, CancellationToken, Task<HttpResponseMessage>> wppMethod, WppRequestData requestData, IWppAuthSettings authSettings, CancellationToken cancellationToken)
        {
            
                for (;;)
                {
                    // Counted before the checks, so the short-circuit 404 paths also count as an
                    // attempt.
                    requestData.Attempts++;

                    // check if we know for sure that device doesn't exist. If so, no need to call WPP, 
                    // just return a 404
                    if (wppInvalidCloudIdCache.IsOnList(requestData.WppCloudId))
                    {
                        requestData.WppStatusCode = HttpStatusCode.NotFound;

                        Tracer.WarningMsg($"et=WPP2.4.0, {requestData}");

                        return new HttpResponseMessage(HttpStatusCode.NotFound);
                    }

                    // attempt to get the URI from the cache first,
                    // do not retry if the entity does not exist.
                    var uri = await wppEntityCache
                        .GetWppUriAsync("databridge", requestData.WppCloudId, requestData, authSettings, cancellationToken);
                
                    // Only null is tested here, unlike the blank-string tests in the single-call
                    // methods.
                    if (uri == null)
                    {
                        requestData.WppStatusCode = HttpStatusCode.NotFound;

                        Tracer.WarningMsg($"et=WPP2.4.1, {requestData}");

                        return new HttpResponseMessage(HttpStatusCode.NotFound);
                    }

                    // The request is built outside the try, so a failed token fetch propagates
                    // instead of becoming a 500. It is disposed at the end of each pass, and the
                    // next pass builds a new one.
                    using (var wppRequest = await CreateAuthenticatedDatabridgeRequestAsync(uri, requestData.Content, requestData.RequestId, requestData.RequestType, authSettings, cancellationToken))
                    {
                        HttpResponseMessage wppResponse;

                        try
                        {
                            // From SendHttpAsync this is httpClient.SendAsync; any sender with the
                            // same signature can be passed.
                            wppResponse = await wppMethod(wppRequest, cancellationToken);

                            requestData.WppStatusCode = wppResponse.StatusCode;
                            // Both codes are stored on requestData before branching, so the trace
                            // line and the switch below see the same values.
                            requestData.WppInternalStatusCode = await wppResponse.GetInternalErrorCodeAsync(cancellationToken);

                            Tracer.InfoMsg($"et=WPP2.0, {requestData}");

                            switch (wppResponse.StatusCode)
                            {
                                case HttpStatusCode.OK:
                                    return await wppResponse.FromWppResponseAsync(requestData, cancellationToken);

                                case HttpStatusCode.Unauthorized:
                                    // remove any cached token.
                                    Tracer.WarningMsg($"et=WPP2.0.9, {requestData}");
                                    // After the break the loop waits and retries, and the new pass
                                    // acquires a fresh token, unless the attempt limit has been
                                    // passed.
                                    InvalidateWppAccessToken();
                                    break;

                                case HttpStatusCode.BadRequest:
                                    return await wppResponse.FromWppResponseAsync(requestData, cancellationToken);

                                case HttpStatusCode.NotFound:
                                    // it's safe to add request to cache because device has been
                                    // confirmed not to exist.
                                    if (requestData.WppInternalStatusCode == WppInternalErrorCode.AVDBD101404)
                                    {
                                        // Later calls for this cloud id stop at the invalid-list
                                        // check at the top of the loop. Only this internal code
                                        // adds to the list; a 404 with any other code is returned
                                        // without listing.
                                        wppInvalidCloudIdCache.AddToList(requestData.WppCloudId, authSettings, cancellationToken);
                                    }

                                    return await wppResponse.FromWppResponseAsync(requestData, cancellationToken);
                                case HttpStatusCode.Conflict:
                                    // Only these two internal codes end the loop; a 409 with any
                                    // other code is retried.
                                    if (requestData.WppInternalStatusCode == WppInternalErrorCode.AVDBD101409 ||
                                        requestData.WppInternalStatusCode == WppInternalErrorCode.AVDBD102409)
                                        return await wppResponse.FromWppResponseAsync(requestData, cancellationToken);

                                    break;

                                // Logs the reason phrase and bodies before returning the 500
                                // without retry; missing values are logged as None.
                                case HttpStatusCode.InternalServerError:
                                    string reasonPhrase = wppResponse.ReasonPhrase ?? "None";

                                    string wppResponseContent = wppResponse.Content == null ? "None" : await wppResponse.Content.ReadAsStringAsync();

                                    string wppRequestContent = wppResponse.RequestMessage.Content == null ? "None" : await wppResponse.Content.ReadAsStringAsync();

                                    Tracer.WarningMsg($"et=WPP2.0.10, {requestData}, reasonPhrase={reasonPhrase}, responseContent={wppResponseContent}, requestContent={wppRequestContent}");

                                    return await wppResponse.FromWppResponseAsync(requestData, cancellationToken);
                                case HttpStatusCode.ServiceUnavailable:
                                    // The sense is reversed from the 409 case: these two codes are
                                    // retried, and any other 503 is returned at once.
                                    if (requestData.WppInternalStatusCode == WppInternalErrorCode.AVDBD100404 ||
                                        requestData.WppInternalStatusCode == WppInternalErrorCode.AVDBD100503)
                                        break;
                                
                                    return await wppResponse.FromWppResponseAsync(requestData, cancellationToken);

                                default:
                                    break;
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            requestData.WppStatusCode = HttpStatusCode.GatewayTimeout;

                            Tracer.WarningMsg($"et=WPP2.0, msg=\"task canceled.\", {requestData}");

                            throw;
                        }
                        catch (Exception ex)
                        {
                            requestData.WppStatusCode = HttpStatusCode.InternalServerError;

                            Tracer.WarningMsg($"et=WPP2.0, msg=\"task exception.\", {requestData}, ex=\"{ex}\"");

                            return new HttpResponseMessage(requestData.WppStatusCode.Value);
                        }


                        // Reached only by statuses that broke out of the switch. Example: with a
                        // three-entry retry policy and Attempts starting at 0, passes 1 to 3 each
                        // wait before retrying. Pass 4 sets Attempts to 4, which exceeds 3, so the
                        // loop ends without waiting.
                        if (requestData.Attempts > RetryMaxAttempts())
                            break;
                    }


                    // A cancellation during this wait throws straight out of the method, without
                    // the 504 marking done in the catch above.
                    await Task.Delay(RetryDelay(requestData.Attempts), cancellationToken);
                }
            

                // Exhausted retries reach the caller as 404, not as the last status that came
                // back.
                requestData.WppStatusCode = HttpStatusCode.NotFound;

                Tracer.WarningMsg($"et=WPP2.5, msg=\"exhausted retries.\", {requestData}");

            return new HttpResponseMessage(HttpStatusCode.NotFound);
        }
        #endregion

        #region WppUri methods
        /// <summary>
        /// Converts the caller's request into WppRequestData; any failure there except cancellation
        /// becomes a 400 without sending anything. The WPP3.0 line is written in finally, so it is
        /// logged whether ExecuteRequestAsync returns or throws.
        /// </summary>
        public async Task<HttpResponseMessage> SendHttpAsync(string cloudId, HttpRequestMessage request, IWppAuthSettings authSettings, CancellationToken cancellationToken)
        {
            WppRequestData requestData;

            try
            {
                requestData = await WppRequestData.FromRequest(request, cloudId, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Tracer.WarningMsg($"et=WPP0.0, msg=\"Bad Request.\", ex={ex}");

                return new HttpResponseMessage(HttpStatusCode.BadRequest);
            }

            Tracer.InfoMsg($"et=WPP1.0, {requestData}");

            try
            {
                return await ExecuteRequestAsync(httpClient.SendAsync, requestData, authSettings, cancellationToken);
            }
            finally
            {
                Tracer.InfoMsg($"et=WPP3.0, {requestData}");
            }
        }

        /// <summary>
        /// Resolves the DeviceStatus URI for the cloud id through the entity cache, then sends a
        /// status GET with the shared token. A null or blank URI gives 404 without a request.
        /// </summary>
        public async Task<HttpResponseMessage> PingAsync(string cloudId, IWppAuthSettings authSettings, string requestId, CancellationToken cancellationToken)
        {
            const string entityType = "DeviceStatus";

            var requestData = new WppRequestData(requestId)
            {
                WppCloudId = cloudId,
                RequestType = null,
                Attempts = 1,
                ResourceHost = null
            };
            
            var statusUri = await wppEntityCache.GetWppUriAsync(entityType, cloudId, requestData, authSettings, cancellationToken);

            if (string.IsNullOrWhiteSpace(statusUri?.OriginalString))
            {
                Tracer.InfoMsg($"et=WPP4.5.2, msg=Could not get device_status_v2 Uri for device, entityType={entityType}, wppDeviceState=offline, wppCloudId={cloudId}, request_id={requestId}");

                return new HttpResponseMessage(HttpStatusCode.NotFound);
            }

            using (var request = await CreateAuthenticatedDeviceStatusRequestAsync(statusUri, authSettings, requestId, cancellationToken))
            {
                return await PingAsync(cloudId, request, cancellationToken);
            }
        }

        /// <summary>
        /// Same as the overload above, but it uses a URI and token the caller already has, skipping
        /// the cache lookup and the token fetch.
        /// </summary>
        public async Task<HttpResponseMessage> PingAsync(string cloudId, Uri statusUri, WppAccessToken token, string requestId, CancellationToken cancellationToken)
        {
            using (var request = CreateAuthenticatedDeviceStatusRequest(statusUri, token, requestId, cancellationToken))
            {
                return await PingAsync(cloudId, request, cancellationToken);
            }
        }

        /// <summary>
        /// Maps the status response. A success whose state is Online gives 200, and any other state
        /// gives 503; both carry a copy of the body. A non-success response is returned unchanged.
        /// An empty body, a body that deserializes to null, or any exception, cancellation
        /// included, gives 500.
        /// </summary>
        private async Task<HttpResponseMessage> PingAsync(string cloudId, HttpRequestMessage request, CancellationToken cancellationToken)
        {
            try
            {
                var result = await httpClient.SendAsync(request, cancellationToken);

                if (result.IsSuccessStatusCode)
                {
                    var stringContent = await result.Content.ReadAsStringAsync().WithCancellation(cancellationToken);
                    if (!string.IsNullOrEmpty(stringContent))
                    {
                        var wppDeviceStatus = JsonConvert.DeserializeObject<WppDeviceStatus>(stringContent);
                        if (wppDeviceStatus != null)
                        {
                            if (wppDeviceStatus.ConnectionState == WppDeviceConnectionState.Online)
                            {
                                Tracer.InfoMsg($"et=WPP4.5.2, msg=device online, wppDeviceState=online, wppDeviceLastSeen={wppDeviceStatus.LastSeenTime}, wppCloudId={cloudId}");

                                // A new response is built from the text already read, so it stays
                                // usable after the caller disposes the request.
                                return new HttpResponseMessage
                                {
                                    Content = new StringContent(stringContent, Encoding.UTF8, "application/json"),
                                    StatusCode = HttpStatusCode.OK
                                };
                            }
                            else
                            {
                                // The nullable fields go through ToLogString, so missing values
                                // appear as the word null.
                                Tracer.InfoMsg($"et=WPP4.5.2, msg=device offline, wppDeviceState=offline, wppDeviceLastSeen={ToLogString(wppDeviceStatus.LastSeenTime)}, wppCloudId={cloudId}, isFactoryReset={ToLogString(wppDeviceStatus.IsFactoryReset)}, factoryResetTime={ToLogString(wppDeviceStatus.FactoryResetTime)}, isWebServiceDisabled={ToLogString(wppDeviceStatus.IsWebServiceDisabled)}, webServiceDisabledTime={ToLogString(wppDeviceStatus.WebServiceDisabledTime)}");

                                return new HttpResponseMessage
                                {
                                    Content = new StringContent(stringContent, Encoding.UTF8, "application/json"),
                                    StatusCode = HttpStatusCode.ServiceUnavailable
                                };
                            }
                        }
                        else
                        {
                            Tracer.WarningMsg($"et=WPP4.5.2, msg=wppDeviceStatus null");
                        }
                    }
                    else
                    {
                        Tracer.WarningMsg($"et=WPP4.5.2, msg=stringContent null");
                    }
                }
                else
                {
                    Tracer.InfoMsg($"et=WPP4.5.2, msg=device error pinging status={result.StatusCode}, wppCloudId={cloudId}");

                    return result;
                }
            }
            catch (Exception ex)
            {
                Tracer.WarningMsg($"et=WPP4.5.2, Exception getting device status wppCloudId={cloudId}, msg={ex.Message}, url={request?.RequestUri?.PathAndQuery ?? "null"}");
            }

            return new HttpResponseMessage(HttpStatusCode.InternalServerError);
        }

        /// <summary>
        /// Resolves the OtpServiceKey URI, then POSTs a fixed JSON body with the shared token. The
        /// response is returned whatever its status; only the log line differs. A null or blank URI
        /// gives 404, and any exception while sending or reading, cancellation included, gives 500.
        /// </summary>
        public async Task<HttpResponseMessage> GetOtpKeyAsync(string cloudId, IWppAuthSettings authSettings, string requestId, CancellationToken cancellationToken)
        {
            var requestData = new WppRequestData(requestId)
            {
                WppCloudId = cloudId,
                RequestType = null,
                Attempts = 1,
                ResourceHost = null
            };

            string entityType = "OtpServiceKey";

            var statusUri = await wppEntityCache.GetWppUriAsync(entityType, cloudId, requestData, authSettings, cancellationToken);
            
            Tracer.InfoMsg($"et=WPP5.0.0, msg=OtpServiceKey statusUri is, entityType={entityType},  statusUri={statusUri}, wppCloudId={cloudId}, request_id={requestId}");

            if (string.IsNullOrWhiteSpace(statusUri?.OriginalString))
            {
                Tracer.InfoMsg($"et=WPP5.0.0, msg=Could not get OtpServiceKey Uri for device, entityType={entityType}, wppDeviceState=offline, wppCloudId={cloudId}, request_id={requestId}");

                return new HttpResponseMessage(HttpStatusCode.NotFound);
            }

            var requestBody = new
            {
                version = "1.0",
                serviceId = "svc_dss",
                expirationDuration = 10
            };

            // The token is acquired before the try, so a failed acquisition propagates instead of
            // becoming a 500.
            using (var request = await CreateAuthenticatedOtpServiceKeyRequestAsync(statusUri, authSettings, requestId, requestBody, cancellationToken))
            {
                try
                {
                    Tracer.DebugMsg($"Send request to wpp service request={request.Method} {request.RequestUri}");
                    var result = await httpClient.SendAsync(request, cancellationToken);
                    if (result.IsSuccessStatusCode)
                    {
                        var stringContent = await result.Content.ReadAsStringAsync().WithCancellation(cancellationToken);
                        Tracer.InfoMsg($"et=WPP5.5.2, msg=OtpKeyresponse status={result.StatusCode}, wppCloudId={cloudId}, stringContentLength={stringContent?.Length}");
                    }
                    else
                    {
                        Tracer.InfoMsg($"et=WPP5.5.2, msg=OtpKeyresponse error status={result.StatusCode}, reason={result.ReasonPhrase} wppCloudId={cloudId}");
                    }

                    return result;
                }
                catch (Exception ex)
                {
                    Tracer.WarningMsg(
                        $"et=WPP5.5.2, Exception getting device OtpKeyresponse wppCloudId={cloudId}, msg={ex.Message}, url={request?.RequestUri?.PathAndQuery ?? "null"}");
                }
                return new HttpResponseMessage(HttpStatusCode.InternalServerError);
            }
        }
        
        /// <summary>
        /// Returns the resolved URI's OriginalString, or an empty string when the cache yields a
        /// null or blank URI, so callers test for empty rather than null.
        /// </summary>
        public async Task<string> GetEntityUriAsync(string entityType, string cloudId, IWppAuthSettings authSettings, string requestId, CancellationToken cancellationToken)
        {
            var requestData = new WppRequestData(requestId)
            {
                WppCloudId = cloudId,
                RequestType = null,
                Attempts = 1,
                ResourceHost = null
            };
            
            var uri = await wppEntityCache.GetWppUriAsync(entityType, cloudId, requestData, authSettings, cancellationToken);

            if (string.IsNullOrWhiteSpace(uri?.OriginalString))
            {
                Tracer.WarningMsg($"et=WPP4.5.2, msg=GetEntityUri() uri was null, entityType={entityType}, wppCloudId={cloudId}");

                return string.Empty;
            }

            return uri.OriginalString;
        }

        /// <summary>
        /// Passes the cache's response through unchanged; requestData here has no request id.
        /// </summary>
        public async Task<EntityUriResponse> GetEntityUriResponseAsync(string entityType, string cloudId, IWppAuthSettings authSettings, CancellationToken cancellationToken)
        {
            var requestData = new WppRequestData(null)
            {
                WppCloudId = cloudId,
                RequestType = null,
                Attempts = 1,
                ResourceHost = null
            };
            
            var response = await wppEntityCache.GetWppUriResponseAsync(entityType, cloudId, requestData, authSettings, cancellationToken);

            return response;
        }

        /// <summary>
        /// Returns only the token text, or an empty string if the internal fetch yields null.
        /// </summary>
        public async Task<string> GetWppAccessTokenAsync(IWppAuthSettings authSettings, CancellationToken cancellationToken)
        {
            var token = await GetWppAccessTokenInternalAsync(authSettings, cancellationToken);

            if (token == null)
            {
                Tracer.WarningMsg($"et=WPP4.5.2, msg=GetWppAccessToken() token was null unexpectedly");

                return string.Empty;
            }
            
            return token.AccessToken;
        }
        #endregion

        #region WppEntityCache methods

        /// <summary>
        /// Plain pass-through to the services client, with no caching or retry here.
        /// </summary>
        public Task<string> GetCloudIdAsync(string uuid, IWppAuthSettings authSettings, CancellationToken cancellationToken)
        {
            return jamServicesClient.GetCloudIdAsync(uuid, authSettings, cancellationToken);
        }

        public Task<string> RegisterDeviceAsync(string encodedIdPostcard, IWppAuthSettings authSettings, CancellationToken cancellationToken)
        {
            return jamServicesClient.RegisterDeviceAsync(encodedIdPostcard, authSettings, cancellationToken);
        }

        #endregion

        #region Disposable

        /// <summary>
        /// Disposes httpClient, including one the caller passed to the internal constructor, so
        /// that client is no longer usable once this instance is disposed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool isDisposing)
        {
            if (!isDisposing)
                return;

            httpClient?.Dispose();
        }

        #endregion

        #region Internal Utilities

        /// <summary>
        /// With a retry policy, attempt n waits policy[n - 1] seconds; attempt 2 with policy {1, 5,
        /// 10} waits 5 seconds. Without a policy every wait is WppRetryDelay. ExecuteRequestAsync
        /// calls this only while Attempts is at most the policy length, which keeps the index
        /// within the policy.
        /// </summary>
        private TimeSpan RetryDelay(int? attempts)
        {
            return wppSettingsSource.WppRetryPolicy == null ? wppSettingsSource.WppRetryDelay : TimeSpan.FromSeconds(wppSettingsSource.WppRetryPolicy[attempts.Value - 1]);
        }

        /// <summary>
        /// The limit is the policy length when a policy is set, otherwise WppRetries.
        /// </summary>
        private int RetryMaxAttempts()
        {
            return wppSettingsSource.WppRetryPolicy == null ? wppSettingsSource.WppRetries : wppSettingsSource.WppRetryPolicy.Length;
        }

        /// <summary>
        /// Null renders as the text null for log lines; a value prints as True or False.
        /// </summary>
        private string ToLogString(bool? nullable)
        {
            return nullable == null ? "null" : nullable.ToString();
        }

        private string ToLogString(string value)
        {
            return value == null ? "null" : value;
        }

        #endregion
    }
}
