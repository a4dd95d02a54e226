using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IXVEVO.JamServices.Libraries.Wpp
{
    /// <summary>
    /// Reads the replies of a device's databridge.
    /// </summary>
    internal static class HttpResponseMessageExtensions
    {
        private const string TunnelledMediaType = "application/octet-stream";

        /// <summary>
        /// The databridge carries the device's reply as HTTP/1.1 bytes (application/octet-stream): that reply is
        /// returned as the response. Any other reply is the databridge's own and is returned as it is.
        /// </summary>
        public static async Task<HttpResponseMessage> FromWppResponseAsync(this HttpResponseMessage wppResponse, WppRequestData requestData, CancellationToken cancellationToken)
        {
            if (wppResponse.Content?.Headers.ContentType?.MediaType != TunnelledMediaType)
            {
                return wppResponse;
            }

            var bytes = await wppResponse.Content.ReadAsByteArrayAsync().WithCancellation(cancellationToken);

            var headEnd = IndexOf(bytes, Encoding.ASCII.GetBytes("\r\n\r\n"), 0);
            if (headEnd < 0)
            {
                throw new InvalidDataException("The databridge reply holds no HTTP response head.");
            }

            var lines = Encoding.ASCII.GetString(bytes, 0, headEnd).Split(new[] { "\r\n" }, StringSplitOptions.None);
            var statusLine = lines[0].Split(new[] { ' ' }, 3);
            if (statusLine.Length < 2 || !statusLine[0].StartsWith("HTTP/", StringComparison.Ordinal))
            {
                throw new InvalidDataException($"Bad HTTP status line in databridge reply: {lines[0]}");
            }

            var headers = new List<KeyValuePair<string, string>>();
            for (int i = 1; i < lines.Length; i++)
            {
                var colon = lines[i].IndexOf(':');
                if (colon > 0)
                {
                    headers.Add(new KeyValuePair<string, string>(lines[i].Substring(0, colon).Trim(), lines[i].Substring(colon + 1).Trim()));
                }
            }

            var bodyStart = headEnd + 4;
            byte[] body;

            if (headers.Exists(h => h.Key.Equals("Transfer-Encoding", StringComparison.OrdinalIgnoreCase) && h.Value.IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0))
            {
                body = Unchunk(bytes, bodyStart);
            }
            else
            {
                var length = bytes.Length - bodyStart;
                var contentLength = headers.Find(h => h.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)).Value;
                if (contentLength != null && int.TryParse(contentLength, out var declared) && declared < length)
                {
                    length = declared;
                }

                body = new byte[length];
                Buffer.BlockCopy(bytes, bodyStart, body, 0, length);
            }

            var response = new HttpResponseMessage((HttpStatusCode)int.Parse(statusLine[1], CultureInfo.InvariantCulture))
            {
                ReasonPhrase = statusLine.Length > 2 ? statusLine[2] : null,
                Content = new ByteArrayContent(body),
                RequestMessage = wppResponse.RequestMessage
            };

            foreach (var header in headers)
            {
                if (header.Key.Equals("Transfer-Encoding", StringComparison.OrdinalIgnoreCase) ||
                    header.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                if (!response.Headers.TryAddWithoutValidation(header.Key, header.Value))
                {
                    response.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }

            requestData.DeviceStatusCode = response.StatusCode;

            wppResponse.Dispose();

            return response;
        }

        /// <summary>
        /// The databridge's error code from a JSON error reply ({"errorCode": "AVDBD101404", ...}); null for a
        /// success, a reply of another kind, or an unknown code.
        /// </summary>
        public static async Task<WppInternalErrorCode?> GetInternalErrorCodeAsync(this HttpResponseMessage response, CancellationToken cancellationToken)
        {
            if (response.IsSuccessStatusCode || response.Content?.Headers.ContentType?.MediaType != "application/json")
            {
                return null;
            }

            var content = await response.Content.ReadAsStringAsync().WithCancellation(cancellationToken);

            try
            {
                var code = (JObject.Parse(content)["errorCode"] as JValue)?.Value as string;

                if (code != null && Enum.TryParse(code, out WppInternalErrorCode errorCode))
                {
                    return errorCode;
                }
            }
            catch (JsonException)
            {
            }

            return null;
        }

        private static byte[] Unchunk(byte[] bytes, int position)
        {
            using (var body = new MemoryStream())
            {
                for (;;)
                {
                    var lineEnd = IndexOf(bytes, new byte[] { 13, 10 }, position);
                    if (lineEnd < 0)
                    {
                        throw new InvalidDataException("Truncated chunk in databridge reply.");
                    }

                    var sizeText = Encoding.ASCII.GetString(bytes, position, lineEnd - position).Split(';')[0].Trim();
                    var size = int.Parse(sizeText, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                    position = lineEnd + 2;

                    if (size == 0)
                    {
                        return body.ToArray();
                    }

                    if (position + size > bytes.Length)
                    {
                        throw new InvalidDataException("Truncated chunk in databridge reply.");
                    }

                    body.Write(bytes, position, size);
                    position += size + 2;
                }
            }
        }

        private static int IndexOf(byte[] bytes, byte[] pattern, int start)
        {
            for (int i = start; i <= bytes.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && bytes[i + j] == pattern[j])
                {
                    j++;
                }

                if (j == pattern.Length)
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
