using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.JamServices.Libraries.Wpp
{
    /// <summary>
    /// One request to a device's WPP endpoints: what is sent, and what came back, for the log lines.
    /// </summary>
    internal class WppRequestData
    {
        public WppRequestData(string requestId)
        {
            RequestId = requestId;
            Attempts = 0;
        }

        public string RequestId { get; }

        public string WppCloudId { get; set; }

        public WppRequestType? RequestType { get; set; }

        /// <summary>
        /// Host and port of the device's local web server the request is for.
        /// </summary>
        public string ResourceHost { get; set; }

        /// <summary>
        /// The HTTP request as bytes, the databridge request's body.
        /// </summary>
        public WppContent Content { get; set; }

        public int? Attempts { get; set; }

        public HttpStatusCode? WppStatusCode { get; set; }

        public WppInternalErrorCode? WppInternalStatusCode { get; set; }

        /// <summary>
        /// The status of the device's own reply carried back by the databridge.
        /// </summary>
        public HttpStatusCode? DeviceStatusCode { get; set; }

        /// <summary>
        /// Turns an HTTP request for the device into databridge request data: the request serialized as HTTP/1.1
        /// (request line with path and query, Host, headers, body), its scheme as the request type. The request id
        /// is the request's X-Request-Id header when it has one.
        /// </summary>
        public static async Task<WppRequestData> FromRequest(HttpRequestMessage request, string cloudId, CancellationToken cancellationToken)
        {
            Guard.ArgumentNotNull(request, nameof(request));
            Guard.ArgumentNotNull(request.RequestUri, nameof(request.RequestUri));

            var uri = request.RequestUri;

            if (!uri.IsAbsoluteUri)
            {
                throw new ArgumentException("The request URI must be absolute.", nameof(request));
            }

            var body = request.Content == null ? new byte[0] : await request.Content.ReadAsByteArrayAsync().WithCancellation(cancellationToken);

            var head = new StringBuilder();
            head.Append($"{request.Method.Method} {uri.PathAndQuery} HTTP/1.1\r\n");
            head.Append($"Host: {request.Headers.Host ?? uri.Authority}\r\n");

            foreach (var header in request.Headers.Where(h => !string.Equals(h.Key, "Host", StringComparison.OrdinalIgnoreCase)))
            {
                head.Append($"{header.Key}: {string.Join(", ", header.Value)}\r\n");
            }

            if (request.Content != null)
            {
                foreach (var header in request.Content.Headers.Where(h => !string.Equals(h.Key, "Content-Length", StringComparison.OrdinalIgnoreCase)))
                {
                    head.Append($"{header.Key}: {string.Join(", ", header.Value)}\r\n");
                }

                head.Append($"Content-Length: {body.Length}\r\n");
            }

            head.Append("\r\n");

            using (var stream = new MemoryStream())
            {
                var headBytes = Encoding.ASCII.GetBytes(head.ToString());
                stream.Write(headBytes, 0, headBytes.Length);
                stream.Write(body, 0, body.Length);

                string requestId = request.Headers.TryGetValues("X-Request-Id", out var ids) ? ids.FirstOrDefault() : null;

                return new WppRequestData(requestId ?? Guid.NewGuid().ToString())
                {
                    WppCloudId = cloudId,
                    RequestType = uri.Scheme == Uri.UriSchemeHttps ? WppRequestType.Https : WppRequestType.Http,
                    ResourceHost = uri.Authority,
                    Content = new WppContent(stream.ToArray())
                };
            }
        }

        public override string ToString()
        {
            return $"request_id={RequestId}, wppCloudId={WppCloudId}, requestType={RequestType}, resourceHost={ResourceHost}, " +
                   $"contentLength={Content?.Length}, attempts={Attempts}, wppStatusCode={WppStatusCode}, " +
                   $"wppInternalStatusCode={WppInternalStatusCode}, deviceStatusCode={DeviceStatusCode}";
        }
    }
}
