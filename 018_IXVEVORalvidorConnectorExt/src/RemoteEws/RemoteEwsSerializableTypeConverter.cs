/*
 * Converts between the serializable remote EWS request/response DTOs and
 * HttpRequestMessage/HttpResponseMessage. ToHttpRequestMessage builds the URI and method, attaches
 * a UTF-8 body for non-GET methods, and copies the non-content headers. For IPv6 targets it
 * rewrites Host and Referer, and it finally removes or forces the Host header depending on whether
 * the device is WPP. ToRemoteEwsSerializableResponse flattens the response and content headers
 * into one dictionary and buffers the body. Both directions share SensitiveHeaders through
 * ValuesForLog, so credential and cookie values are masked in trace output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.Ext.RemoteEws
{
    public class RemoteEwsSerializableTypeConverter : IRemoteEwsSerializableTypeConverter
    {
        /// <summary>
        /// The set uses a case-insensitive comparer, so "cookie" and "Cookie" are both masked as
        /// "***" in every log line written by this class.
        /// </summary>
        private static readonly HashSet<string> SensitiveHeaders = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "Authorization", "Proxy-Authorization", "Cookie", "Set-Cookie" };

        private readonly ITracer tracer = InstrumentationFactory.CreateTracer(typeof(RemoteEwsSerializableTypeConverter));

        /// <summary>
        /// When isWppDevice is true the result has no Host header. When it is false, Host is always
        /// the request URI's host, whatever the incoming headers said.
        /// </summary>
        public HttpRequestMessage ToHttpRequestMessage(RemoteEwsSignalRRequest request, bool isWppDevice)
        {
            Guard.ArgumentNotNull(request, "request");
            var message = new HttpRequestMessage
            {
                RequestUri = new Uri(request.BaseAddress + request.Query),
                Method = GetMethod(request)
            };

            message.SetConfiguration(new System.Web.Http.HttpConfiguration());

            // Every non-GET method gets a body, and a null Content becomes an empty body. Methods
            // that GetMethod maps to GET lose any Content.
            if (message.Method != HttpMethod.Get)
            {
                var contentInBytes = System.Text.Encoding.UTF8.GetBytes(request.Content ?? string.Empty);
                var byteArray = new ByteArrayContent(contentInBytes);             

                if (!string.IsNullOrWhiteSpace(request.ContentType))
                {
                    // For example, "text/html; charset=utf-8" splits into media type "text/html"
                    // plus one parameter. Each later part is split on '=' into name and value,
                    // giving charset=utf-8.
                    string[] contentTypes = request.ContentType.Split(';');
                    System.Net.Http.Headers.MediaTypeHeaderValue mediaType = new System.Net.Http.Headers.MediaTypeHeaderValue(contentTypes[0].Trim());

                    if(contentTypes.Length > 1)
                    {
                        for(var i= 1; i< contentTypes.Length; i++)
                        {
                            var subParts = contentTypes[i].Split('=');
                            mediaType.Parameters.Add(new System.Net.Http.Headers.NameValueHeaderValue(subParts[0].Trim(), subParts[1].Trim()));
                        }
                    }

                    byteArray.Headers.ContentType = mediaType;
                }

                message.Content = byteArray;
            }
            
            // This is checked once because the URI's host type decides the Host and Referer
            // rewrite for every header below.
            bool isIPv6 = message.RequestUri.HostNameType == UriHostNameType.IPv6;
 
            foreach (var header in request.Headers)
            {
                // HttpRequestHeaders does not accept content headers, so names starting with
                // "content" are skipped. The body's type comes from request.ContentType instead.
                if (!header.Key.ToLower(System.Globalization.CultureInfo.CurrentCulture).StartsWith("content", StringComparison.CurrentCultureIgnoreCase))
                {
                    try
                    {
                        List<string> headerList = new List<string>();

                        foreach(var val in header.Value)
                        {
                            // For an IPv6 target, each incoming Host value is replaced by the URI
                            // host. Two incoming values therefore produce two identical entries.
                            if (isIPv6 && (header.Key.Equals("Host", StringComparison.OrdinalIgnoreCase)))
                            {
                                headerList.Add(message.RequestUri.Host);
                            }
                            else if (isIPv6 && (header.Key.Equals("Referer", StringComparison.OrdinalIgnoreCase)))
                            {
                                // Device's embedded web server fails when "Host:"  value during webscabnn is not equals to "referer header value" 
                                headerList.Add(message.RequestUri.ToString());
                            }
                            else
                            {
                                headerList.Add(val);
                            }                                 
                        }

                        // If the header collection rejects a name or value, the catch below logs
                        // it and moves on to the next header rather than failing the whole
                        // conversion.
                        message.Headers.Add(header.Key, headerList);                          
                        tracer.InfoMsg("Added header " + header.Key + ":" + ValuesForLog(header.Key, headerList));
                    }
                    catch (Exception ex)
                    {
                        tracer.ErrorMsg("Error adding header " + header.Key + " " + ex.Message);
                    }
                }

                // This second trace logs the original incoming values, not the rewritten ones. It
                // also covers content headers that were not copied.
                if (header.Value == null)
                {
                    tracer.InfoMsg("et={0} HeaderKey={1} HeaderValue={2}", null, "REWS1.0", header.Key, "null");
                }
                else
                {
                    foreach (var headerValue in header.Value)
                    {
                        tracer.InfoMsg("et={0} HeaderKey={1} HeaderValue={2}", null, "REWS1.1", header.Key, SensitiveHeaders.Contains(header.Key) ? "***" : headerValue);
                    }
                }
            }

            if (isWppDevice)
            {
                // WPP will reject requests that attempt to modify the host header
                tracer.DebugMsg("et={0} Removing Header={1} Value={2}", null, "REWS1.2", "Host", message.Headers.Host);
                message.Headers.Remove("Host");
            }
            else
            {
                // This overwrites any Host copied in the loop, so a non-WPP request always targets
                // the URI's host.
                message.Headers.Host = message.RequestUri.Host;
            }

            return message;
        }

		/// <summary>
		/// Response headers and content headers are merged into one name-to-values dictionary.
		/// deviceId is kept as a decimal string, so 42 becomes "42".
		/// </summary>
		public RemoteEwsSerializableResponse ToRemoteEwsSerializableResponse(HttpResponseMessage httpResponse, string correlationId, long deviceId)
        {
            Guard.ArgumentNotNull(httpResponse, "httpResponse");
            byte[] bytes = null;
            Dictionary<string, List<string>> headers = new Dictionary<string, List<string>>();

            if (httpResponse.Headers != null)
            {                
                foreach (var header in httpResponse.Headers)
                {
                    var values = header.Value.ToList();
                    tracer.InfoMsg("Adding header to RemoteEwsSignalRResponse key=" + header.Key + " value=" + ValuesForLog(header.Key, values));
                    headers.Add(header.Key, values);
                }                
            }

            if (httpResponse.Content != null)
            {
                // The read blocks until the whole body is buffered into memory. Body stays null
                // when the response has no content.
                bytes = httpResponse.Content.ReadAsByteArrayAsync().Result;
                
                if (httpResponse.Content.Headers != null)
                {
                    foreach (var headerPair in httpResponse.Content.Headers)
                    {
                        var values = headerPair.Value.ToList();
                        tracer.DebugMsg("Adding content header to RemoteEwsSignalRResponse key=" + headerPair.Key + " value=" + ValuesForLog(headerPair.Key, values));
                        headers.Add(headerPair.Key, values);
                    }                    
                }
            }

            return new RemoteEwsSerializableResponse
            {
                Body = bytes,
                StatusCode = (int)httpResponse.StatusCode,
                CorrelationId = correlationId,
                DeviceId = $"{deviceId}",
                Headers = headers
            };
        }

        /// <summary>
        /// Values are joined with ", ", so ["a", "b"] logs as "a, b". A sensitive name logs a
        /// single "***" whatever the number of values.
        /// </summary>
        private static string ValuesForLog(string key, IEnumerable<string> values)
        {
            return SensitiveHeaders.Contains(key) ? "***" : string.Join(", ", values);
        }

        /// <summary>
        /// Any Method value other than the four listed falls back to GET, which also means
        /// ToHttpRequestMessage attaches no body.
        /// </summary>
        static HttpMethod GetMethod(RemoteEwsSignalRRequest request)
        {
            Guard.ArgumentNotNull(request, "request");

            switch (request.Method)
            {
                case Method.GET:
                    return HttpMethod.Get;

                case Method.POST:
                    return HttpMethod.Post;

                case Method.PUT:
                    return HttpMethod.Put;

                case Method.DELETE:
                    return HttpMethod.Delete;

                default:
                    return HttpMethod.Get;
            }
        }
    }

    /// <summary>
    /// Serializable request shape. BaseAddress + Query form the target URI, Content is sent as
    /// UTF-8, and Headers maps each name to its list of values.
    /// </summary>
    [Serializable]
    public class RemoteEwsSignalRRequest
    {
        public string CorrelationId { get; set; }
        public string Query { get; set; }
        public Method Method { get; set; }
        public string BaseAddress { get; set; }
        public string Content { get; set; }
        public string ContentType { get; set; }
        public Dictionary<string, List<string>> Headers { get; set; }
    }

    /// <summary>
    /// Serializable response shape. Body is null when the response had no content, and Headers
    /// holds both response and content headers.
    /// </summary>
    [Serializable]
    public class RemoteEwsSerializableResponse
    {
        public string CorrelationId { get; set; }
        public string DeviceId { get; set; }
        public byte[] Body { get; set; }
        public Dictionary<string, List<string>> Headers { get; set; }
        public int StatusCode { get; set; }
    }
}
