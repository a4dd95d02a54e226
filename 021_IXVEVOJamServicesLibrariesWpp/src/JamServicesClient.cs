/*
 * Wraps the JAM services HTTP API: each call reads the base URI from the settings source, builds a
 * request for a relative path, optionally attaches the authorization header from the auth
 * settings, and turns the response into a typed result. Every public method except PostJsonAsync
 * goes through the private SendAsync, and AcquireAccessTokenAsync goes through PostJsonAsync.
 * ApiType picks the "Internal" or "Proxy" path prefix from whether auth settings were passed.
 * Failures are logged and turned into null, default values, a Failed status or a 500 response.
 * Only PostJsonAsync, GetAsync and GetEntityUriResponseAsync let cancellation propagate.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Newtonsoft.Json;

namespace IXVEVO.JamServices.Libraries.Wpp
{
    internal class JamServicesClient : IJamServicesClient
    {
        /// <summary>
        /// Static, so one tracer is shared by every instance of this client.
        /// </summary>
        private static readonly ITracer tracer = InstrumentationFactory.CreateTracer(typeof(JamServicesClient));

        private readonly HttpClient httpClient;

        private readonly IWppSettingsSource wppSettingsSource;

        public JamServicesClient(IWppSettingsSource wppSettingsSource, HttpClient httpClient) :
            this(wppSettingsSource, httpClient, null)
        {
        }

        /// <summary>
        /// The HttpClient is stored as given and reused for every request; this class never
        /// disposes it.
        /// </summary>
        internal JamServicesClient(IWppSettingsSource wppSettingsSource, HttpClient httpClient, ITracerSupport tracerSupport)
        {
            this.wppSettingsSource = wppSettingsSource;
            this.httpClient = httpClient;

            // TracerSupport is a static setting on the factory, so passing one here changes it for
            // the whole process. Passing null leaves any earlier value in place.
            if (tracerSupport != null)
            {
                InstrumentationFactory.TracerSupport = tracerSupport;
            }
        }

        /// <summary>
        /// Only CloudId is mapped from the identity lookup response.
        /// </summary>
        private class DeviceIdentity
        {
            public string CloudId { get; set; }
        }

        public async Task<HttpResponseMessage> PostJsonAsync<T>(string subPath, T content, IWppAuthSettings authSettings, CancellationToken cancellationToken)
        {
            try
            {
                // The base URI is parsed on every call, so a changed settings value takes effect
                // on the next request. An invalid value throws here and falls into the general
                // catch below.
                var jamServicesUri = new Uri(wppSettingsSource.JamServicesUri);
                var httpRequest = new HttpRequestMessage(HttpMethod.Post, new Uri(jamServicesUri, subPath));
                var body = JsonConvert.SerializeObject(content);
                httpRequest.Content = new StringContent(body, Encoding.UTF8, "application/json");

                if (authSettings != null && authSettings.HeaderValue != null)
                {
                    httpRequest.Headers.Authorization = authSettings.HeaderValue;
                }

                return await httpClient.SendAsync(httpRequest, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown so callers can tell it apart from a failure.
                throw;
            }
            catch (Exception ex)
            {
                tracer.ErrorMsg("PostJsonAsync caught unexpected exception", ex);
                // Other exceptions become a synthetic 500 response, so callers only need to check
                // the status code.
                return new HttpResponseMessage(HttpStatusCode.InternalServerError);
            }
        }

        public async Task<T> GetAsync<T>(string subPath, IWppAuthSettings authSettings, CancellationToken cancellationToken)
        {
            try
            {
                var response = await SendAsync(authSettings, cancellationToken, subPath, HttpMethod.Get);

                // A non-success status yields default(T), which is null for reference types.
                // Callers cannot tell this apart from a request that threw.
                return response.IsSuccessStatusCode
                    ? JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync().WithCancellation(cancellationToken))
                    : default(T);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                tracer.ErrorMsg("GetAsync caught unexpected exception", ex);
            }

            return default(T);
        }

        public async Task<Uri> GetEntityUriAsync(string entityType, string cloudId, IWppAuthSettings authSettings, CancellationToken cancellationToken)
        {
            // With null auth settings the path is
            // "/InternalAPI/v2/WppDevices/{cloudId}/Entities/{entityType}", otherwise it begins
            // "/ProxyAPI". A 404, any other error status and an exception all reach the null
            // branch below.
            var entity = await GetAsync<WppEntity>($"/{ApiType(authSettings)}API/v2/WppDevices/{cloudId}/Entities/{entityType}", authSettings, cancellationToken);

            if (entity == null)
            {
                tracer.WarningMsg($"et=geua1, entityType={entityType}, wppCloudId={cloudId}");
                return null;
            }

            return entity.EntityUri;
        }

        /// <summary>
        /// Unlike GetEntityUriAsync, this reports whether the entity was missing (404) or the
        /// lookup failed, and gives a message in the failure case.
        /// </summary>
        public async Task<EntityUriResponse> GetEntityUriResponseAsync(string entityType, string cloudId, IWppAuthSettings authSettings, CancellationToken cancellationToken)
        {
            var entityUriPath = $"/{ApiType(authSettings)}API/v2/WppDevices/{cloudId}/Entities/{entityType}";
            var result = new EntityUriResponse();
            // Failed is the starting state, so any path that leaves early without setting a status
            // reports failure.
            result.Status = EntityUriResponseStatus.Failed;
            try
            {
                HttpResponseMessage response = await SendAsync(authSettings, cancellationToken, entityUriPath, HttpMethod.Get);

                if (response.IsSuccessStatusCode)
                {
                    // Found is set before the body is parsed. If parsing throws, or the body is
                    // the JSON literal null so that reading EntityUri throws, the catch resets the
                    // status to Failed.
                    result.Status = EntityUriResponseStatus.Found;
                    WppEntity wppEntity = JsonConvert.DeserializeObject<WppEntity>(await response.Content.ReadAsStringAsync().WithCancellation(cancellationToken));
                    result.EntityUri = wppEntity.EntityUri;
                    return result;
                }
                else if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    result.Status = EntityUriResponseStatus.NotFound;
                    return result;
                }
                else
                {
                    result.Status = EntityUriResponseStatus.Failed;
                    result.Message = $"JAM Service HTTP request failed with status {response.StatusCode} and reason {response.ReasonPhrase}";
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                result.Status = EntityUriResponseStatus.Failed;
                // GetBaseException unwraps nested exceptions, such as an HttpRequestException
                // wrapping a socket error, so the message names the root cause.
                result.Message = $"When retrieving entity {entityType} for cloudId {cloudId}, caught exception {ex.GetBaseException().GetType().Name} with message '{ex.GetBaseException().Message}'";
                tracer.ErrorMsg("GetEntityUriResponseAsync caught unexpected exception", ex);
            }

            return result;
        }

        public async Task<string> GetCloudIdAsync(string uuid, IWppAuthSettings authSettings, CancellationToken cancellationToken)
        {
            // The uuid is inserted into the path without escaping.
            string path = $"/InternalAPI/v3/Uuid/{uuid}";

            try
            {
                var response = await SendAsync(authSettings, cancellationToken, path, HttpMethod.Get);

                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync().WithCancellation(cancellationToken);
                    return JsonConvert.DeserializeObject<DeviceIdentity>(content).CloudId;
                }

                tracer.InfoMsg($"GetCloudIdAsync returned non successful status code {response.StatusCode}.");
            }
            catch (Exception ex)
            {
                tracer.ErrorMsg("GetCloudIdAsync caught unexpected exception.", ex);
            }

            return null;
        }

        /// <summary>
        /// Returns the raw response body as a string on success, or null on a failed status or any
        /// exception, including cancellation.
        /// </summary>
        public async Task<string> RegisterDeviceAsync(string idPostcard, IWppAuthSettings authSettings, CancellationToken cancellationToken)
        {
            string path = "/InternalAPI/v3/RegisterDevice";
            try
            {
                tracer.DebugMsg("RegisterDeviceAsync registering device");

                // SendAsync JSON-serializes the payload, so the postcard string is sent as a
                // quoted JSON string literal even though the content type is "text/plain".
                var response = await SendAsync(authSettings, cancellationToken, path, HttpMethod.Post, idPostcard, "text/plain");

                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsStringAsync().WithCancellation(cancellationToken);
                }

                tracer.InfoMsg($"RegisterDeviceAsync returned non successful status code {response.StatusCode}.");
            }
            catch (Exception ex)
            {
                tracer.ErrorMsg("RegisterDeviceAsync caught unexpected exception.", ex);
            }

            return null;
        }

        public async Task<WppAccessToken> AcquireAccessTokenAsync(IWppAuthSettings authSettings, CancellationToken cancellationToken)
        {
            // An empty token is returned when the call fails or the body is empty. The catch-all
            // in PostJsonAsync means no try block is needed here for errors other than
            // cancellation.
            var wppTokenResult = new WppAccessToken();

            tracer.InfoMsg("Updating WppAccessToken");

            // Posting "" serializes to the JSON string literal "" (two quote characters), so the
            // body is never empty.
            var response = await PostJsonAsync("/" + ApiType(authSettings) + "API/v3/WppAccessToken", "", authSettings, cancellationToken);

            if (response.IsSuccessStatusCode)
            {
                var tokenContent = await response.Content.ReadAsStringAsync().WithCancellation(cancellationToken);
                if (!string.IsNullOrEmpty(tokenContent))
                {
                    // A body of the JSON literal null deserializes to null, and that null replaces
                    // the empty token that is returned.
                    wppTokenResult = JsonConvert.DeserializeObject<WppAccessToken>(tokenContent);

                    if (wppTokenResult != null)
                    {
                        tracer.InfoMsg($"Setting token, tokenExpiration={wppTokenResult.ExpirationDate}");
                    }
                    else
                    {
                        tracer.WarningMsg($"Cannot deserialize WppToken, tokenContent={tokenContent}");
                    }
                }
                else
                {
                    tracer.WarningMsg($"Empty WppToken contents, wppServiceStatus={response.StatusCode}, tokenContent=(null)");
                }
            }
            else
            {
                tracer.WarningMsg($"Status error getting WppToken, wppServiceStatus={response.StatusCode}");
            }

            return wppTokenResult;
        }

        /// <summary>
        /// This does no exception handling; each caller decides how to report failures. The payload
        /// is serialized and attached only when it is non-null, so GET requests have no content.
        /// </summary>
        private async Task<HttpResponseMessage> SendAsync(IWppAuthSettings authSettings, CancellationToken cancellationToken, string entityUri, HttpMethod method, object payload = null, string contentType = "application/json")
        {
            var jamServicesUri = new Uri(wppSettingsSource.JamServicesUri);
            var httpRequest = new HttpRequestMessage(method, new Uri(jamServicesUri, entityUri));

            if (authSettings?.HeaderValue != null)
            {
                httpRequest.Headers.Authorization = authSettings.HeaderValue;
            }

            if (payload != null)
            {
                var body = JsonConvert.SerializeObject(payload);
                httpRequest.Content = new StringContent(body, Encoding.UTF8, contentType);
            }

            return await httpClient.SendAsync(httpRequest, cancellationToken);
        }

        /// <summary>
        /// Only the nullness of the argument matters: null gives "Internal" and any object gives
        /// "Proxy", whatever its header value.
        /// </summary>
        private string ApiType(object obj)
        {
            return (obj == null) ? "Internal" : "Proxy";
        }
    }
}
