/*
 * Converts between raw HTTP message bytes and the wrapper types used by the client. FromBytes runs
 * a serialized message through ReadLine and ParseHeaders and copies the first line and headers
 * onto the target wrapper. For an IHttpListenerResponseWrapper that first line is a status line;
 * for an IHttpWebRequestWrapper it is a request line, from which a new HttpWebRequest is built. It
 * then copies the trailing Content-Length bytes of the buffer into the wrapper's body stream.
 * ContentBytes and ContentString do the reverse and drain a wrapper's body stream into a byte
 * array or string. Single lines are limited to MAXLINELEN characters, and bodies are checked
 * against MaxContentBytes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Common
{
    /// <summary>
    /// Extensions for parsing and formatting HTTP messages.
    /// </summary>
    public static class WrapperExtensions
    {
        /// <summary>
        /// Upper bound on characters in one line read by ReadLine. A line of exactly 32768
        /// characters is accepted, and the next character throws.
        /// </summary>
        internal const int MAXLINELEN = 32768;
        /// <summary>
        /// 0x4000000 is 67,108,864 bytes. It is compared against declared lengths and, in
        /// LimitedContentBytes, against bytes actually read.
        /// </summary>
        internal const long MAXCONTENTBYTES = 0x4000000; //64 MB

        /// <summary>
        /// Gets the maximum number of bytes allowed for the content
        /// of HTTP messages.
        /// </summary>
        public static long MaxContentBytes
        {
            // Exposes the internal constant so callers outside the assembly can size or check
            // bodies against the same limit.
            get { return MAXCONTENTBYTES; }
        }

        /// <summary>
        /// Gets the content bytes of the request.
        /// </summary>
        /// <param name="wrapper">the IHttpListenerRequestWrapper containing the incoming client request.</param>
        /// <returns></returns>
        public static byte[] ContentBytes(this IHttpListenerRequestWrapper wrapper)
        {
            // Stays null when the wrapper is null, so callers get null rather than an exception
            // for a missing request.
            byte[] contentBytes = null;
            if (null != wrapper)
            {
                // The declared length is checked before reading, and the copy itself is also
                // capped, so a body with no declared length (-1) cannot exceed the maximum.
                if (wrapper.ContentLength64 > MaxContentBytes)
                {
                    throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "Content length exceeds maximum of {0} bytes.", MaxContentBytes));
                }
                // LimitedContentBytes drains and then closes the request's input stream, so the
                // body can be read only once per request.
                contentBytes = LimitedContentBytes(wrapper.InputStream);
            }
            return contentBytes;
        }

        /// <summary>
        /// Gets the content bytes of the response.
        /// </summary>
        /// <param name="wrapper">the IHttpWebResponseWrapper.</param>
        /// <returns></returns>
        public static byte[] ContentBytes(this IHttpWebResponseWrapper wrapper)
        {
            byte[] contentBytes = null;
            if (null != wrapper)
            {
                // A negative ContentLength, such as an unknown length, passes this check, and the
                // stream is then read in full by ContentBytes(Stream).
                if (wrapper.ContentLength > MaxContentBytes)
                {
                    throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "Content length exceeds maximum of {0} bytes.", MaxContentBytes));
                }
                contentBytes = ContentBytes(wrapper.GetResponseStream());
            }
            return contentBytes;
        }

        /// <summary>
        /// Gets the string content of the response.
        /// </summary>
        /// <param name="wrapper">the IHttpWebResponseWrapper.</param>
        /// <returns></returns>
        public static string ContentString(this IHttpWebResponseWrapper wrapper)
        {
            string stringContent = null;
            if (null != wrapper)
            {
                // Same declared-length check as ContentBytes. The body is then decoded by
                // ContentString(Stream), which closes the response stream when its reader is
                // disposed.
                if (wrapper.ContentLength > MaxContentBytes)
                {
                    throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "Content length exceeds maximum of {0} bytes.", MaxContentBytes));
                }
                stringContent = ContentString(wrapper.GetResponseStream());
            }
            return stringContent;
        }

        /// <summary>
        /// Writes the specified HTTP message to the wrapper.
        /// </summary>
        /// <param name="wrapper">The wrapper.</param>
        /// <param name="message"></param>
        /// <exception cref="ArgumentNullException"><paramref name="wrapper"/> is null.</exception>
        public static void FromBytes(this IHttpListenerResponseWrapper wrapper, byte[] message)
        {
            if (null == wrapper)
            {
                throw new ArgumentNullException("wrapper");
            }

            if (null == message)
            {
                throw new ArgumentNullException("message");
            }

            // The output stream is fetched before parsing and closed after the body copy,
            // including when there is no body. If parsing throws, it is left open.
            Stream items = wrapper.OutputStream;

            using (Stream ms = new MemoryStream(message))
            using (StreamReader reader = new StreamReader(ms))
            {
                // Reads the status line and headers through the StreamReader, which sets
                // ProtocolVersion, StatusCode, StatusDescription, ContentLength64 and Headers on
                // the wrapper.
                wrapper.ParseRequestLineAndHeaders(reader);

                if (wrapper.ContentLength64 > MaxContentBytes)
                {
                    throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "Content length exceeds maximum of {0} bytes.", MaxContentBytes));
                }

                // With zero or no Content-Length, nothing is copied, and the output stream is only
                // closed.
                if (wrapper.ContentLength64 > 0)
                {
                    Stream stream = reader.BaseStream;
                    // The StreamReader buffers ahead, so its base stream position does not mark
                    // the end of the headers. Instead, the body is taken as the last
                    // ContentLength64 bytes of the message. For example, a 120-byte message with
                    // Content-Length 20 seeks to offset 100 and copies bytes 100 to 119.
                    stream.Seek(message.Length - wrapper.ContentLength64, SeekOrigin.Begin);
                    stream.CopyTo(items);
                }
            }

            if (null != items)
            {
                items.Close();
            }
        }

        /// <summary>
        /// Writes the specified HTTP message to the wrapper.
        /// </summary>
        /// <param name="wrapper">The wrapper.</param>
        /// <param name="message"></param>
        /// <exception cref="ArgumentNullException"><paramref name="wrapper"/> is null.</exception>
        public static void FromBytes(this IHttpWebRequestWrapper wrapper, byte[] message)
        {
            if (null == wrapper)
            {
                throw new ArgumentNullException("wrapper");
            }

            if (null == message)
            {
                throw new ArgumentNullException("message");
            }

            Stream s = null;

            try
            {
                // The MemoryStream is tracked in s until the StreamReader owns it, so the finally
                // block disposes it only if the reader constructor throws.
                s = new MemoryStream(message);

                using (StreamReader reader = new StreamReader(s))
                {
                    // From here on, disposing the reader also disposes the MemoryStream, so
                    // clearing s prevents a second dispose in the finally block.
                    s = null;

                    // Builds wrapper.Request from the request line and applies the headers. An
                    // unsupported header throws InvalidOperationException out of FromBytes before
                    // any body is sent.
                    wrapper.ParseRequestLineAndHeaders(reader);

                    if (wrapper.ContentLength > MaxContentBytes)
                    {
                        throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "Content length exceeds maximum of {0} bytes.", MaxContentBytes));
                    }

                    if (wrapper.ContentLength > 0)
                    {
                        Stream stream = reader.BaseStream;
                        // As with the listener overload, the body is the final ContentLength bytes
                        // of the message buffer, not whatever follows the reader's buffered
                        // position.
                        stream.Seek(message.Length - wrapper.ContentLength, SeekOrigin.Begin);

                        // GetRequestStream is only requested when there is a body, and the using
                        // block closes it once the copy finishes.
                        using (Stream item = wrapper.GetRequestStream())
                        {
                            stream.CopyTo(item);
                        }
                    }
                }
            }
            finally
            {
                if (s != null)
                {
                    s.Dispose();
                    s = null;
                }
            }
        }

        /// <summary>
        /// Reads one character at a time until the reader reports end of stream, with no length
        /// limit. It decodes using the reader's encoding.
        /// </summary>
        internal static string ReadToEnd(StreamReader reader)
        {
            StringBuilder stream = new StringBuilder();

            int i;
            while ((i = reader.Read()) != -1)
            {
                char ch = (char)i;
                stream.Append(ch);
            }

            return stream.ToString();
        }

        /// <summary>
        /// Accepts CRLF, a lone LF, or a lone CR as a line end, and the terminator is not included
        /// in the result. It returns null only when the stream is already at its end before any
        /// character is read, so a blank line yields an empty string. The
        /// ParseHeaders(StreamReader, StringBuilder) method uses that difference to tell the end of
        /// the headers from a truncated message.
        /// </summary>
        internal static string ReadLine(StreamReader reader)
        {
            StringBuilder stream = new StringBuilder();

            int i;

            bool httpline = false;

            while ((i = reader.Read()) != -1)
            {
                httpline = true;
                char c = (char)i;
                if (c == '\r')
                {
                    // Peek lets a CR that is not followed by LF end the line without consuming the
                    // next character, which then starts the following line.
                    int n = reader.Peek();
                    if (n == -1 || (char)n != '\n')
                    {
                        break;
                    }

                    n = reader.Read();
                    break;
                }
                else if (c == '\n')
                {
                    break;
                }

                // The length is checked before appending, so the error comes on the first
                // character past MAXLINELEN.
                if (stream.Length >= MAXLINELEN)
                {
                    throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "Line exceeds maximum of {0} characters.", MAXLINELEN));
                }

                stream.Append(c);
            }

            return httpline ? stream.ToString() : null;
        }

        private static StringBuilder ParseRequestLineAndHeaders(this IHttpListenerResponseWrapper wrapper, StreamReader reader)
        {
            StringBuilder items = new StringBuilder();

            string requestLine = ReadLine(reader);

            if (null == requestLine)
            {
                throw new ArgumentException("No HTTP Request-Line");
            }

            items.AppendLine(requestLine);

            // The first line is split on spaces into at most three parts, so a reason phrase with
            // spaces stays whole. For example, "HTTP/1.1 404 Not Found" gives "HTTP/1.1", "404"
            // and "Not Found".
            string[] responseLine = requestLine.Trim().Split(" ".ToCharArray(), 3);

            if (responseLine.Length < 3)
            {
                throw new ArgumentException("HTTP Request-Line does not have 3 parts");
            }

            // Stripping "HTTP/" leaves "1.1" for Version. A status code that is not numeric makes
            // int.Parse throw FormatException on the next line.
            wrapper.ProtocolVersion = new Version(responseLine[0].Replace("HTTP/", string.Empty));
            wrapper.StatusCode = int.Parse(responseLine[1], CultureInfo.InvariantCulture);
            wrapper.StatusDescription = responseLine[2];

            wrapper.ParseHeaders(ParseHeaders(reader, items));

            return items;
        }

        /// <summary>
        /// A null source is treated as an empty body and writes nothing, while a null destination
        /// throws. Data moves in 1 MB chunks until Read returns 0.
        /// </summary>
        internal static void CopyTo(this Stream inputStream, Stream outputStream)
        {
            if (null == inputStream)
            {
                return;
            }

            if (null == outputStream)
            {
                throw new ArgumentNullException("outputStream");
            }

            byte[] buffer = new byte[1048576];

            int num;

            while ((num = inputStream.Read(buffer, 0, buffer.Length)) > 0)
            {
                outputStream.Write(buffer, 0, num);
            }
        }

        private static void ParseHeaders(this IHttpListenerResponseWrapper wrapper, NameValueCollection headers)
        {
            foreach (string item in headers.AllKeys)
            {
                string header = headers[item];

                try
                {
                    if (string.Equals(item, "Content-Length", StringComparison.OrdinalIgnoreCase))
                    {
                        long ret = 0;

                        // A Content-Length that does not parse leaves ContentLength64 unchanged,
                        // so FromBytes then treats the message as having whatever length the
                        // wrapper already held.
                        if (long.TryParse(header, out ret))
                        {
                            wrapper.ContentLength64 = ret;
                        }
                    }
                    else
                    {
                        // Any header the wrapper's collection rejects with an ArgumentException is
                        // skipped by the catch below, and the remaining headers are still applied.
                        wrapper.Headers.Add(item, header);
                    }
                }
                catch (ArgumentException)
                {
                    //eat these
                }
            }
        }

        private static StringBuilder ParseRequestLineAndHeaders(this IHttpWebRequestWrapper wrapper, StreamReader reader)
        {
            StringBuilder items = new StringBuilder();

            string requestLine = ReadLine(reader);

            if (null == requestLine)
            {
                throw new ArgumentException("No HTTP Request-Line");
            }

            items.AppendLine(requestLine);

            string[] requestLineParts = requestLine.Trim().Split();

            if (requestLineParts.Length < 2)
            {
                throw new ArgumentException("HTTP Request-Line does not have 2 parts");
            }

            // The target must be an absolute URI, because the Uri(string) constructor throws
            // UriFormatException for a relative path such as "/a".
            Uri uri = new Uri(requestLineParts[1]);

            wrapper.Request = (HttpWebRequest)WebRequest.Create(uri);

            // Every request built here gets a WebProxy created with no address instead of the
            // default proxy settings.
            wrapper.Proxy = new WebProxy();

            wrapper.Method = requestLineParts[0];

            wrapper.ParseHeaders(ParseHeaders(reader, items));

            return items;
        }

        private static void ParseHeaders(this IHttpWebRequestWrapper wrapper, NameValueCollection headers)
        {
            // Reset first, so that only an explicit "Expect: 100-continue" header turns it on for
            // the rebuilt request.
            wrapper.Expect100Continue = false;

            foreach (string item in headers.AllKeys)
            {
                // Hop-by-hop names are matched case-insensitively and throw
                // InvalidOperationException. That exception is not caught by the ArgumentException
                // handler below, so it aborts the whole parse.
                if (IsHopByHopHeader(item))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "{0} header is not supported.", item));
                }

                string header = headers[item];

                try
                {
                    // KnownHeaderName maps any casing to the canonical spelling, so "content-type"
                    // still reaches the Content-Type case. Unknown names fall through to the
                    // default case unchanged.
                    switch (KnownHeaderName(item))
                    {
                        case "Accept":
                            wrapper.Accept = header;
                            break;

                        case "Content-Type":
                            wrapper.ContentType = header;
                            break;

                        case "Content-Length":
                            if (null != header)
                            {
                                // A value that is not numeric throws FormatException, and one too
                                // large throws OverflowException. Neither is an ArgumentException,
                                // so both propagate out of FromBytes.
                                wrapper.ContentLength = long.Parse(header, CultureInfo.InvariantCulture);
                            }
                            break;

                        case "Expect":
                            if (header == "100-continue")
                            {
                                wrapper.Expect100Continue = true;
                            }
                            else
                            {
                                throw new InvalidOperationException("Expect header value is not supported: " + header);
                            }
                            break;

                        case "Host":
                            throw new InvalidOperationException("Host header is not supported.");

                        case "If-Modified-Since":
                            // A date that cannot be parsed is ignored, so the request is sent
                            // without If-Modified-Since rather than failing.
                            try
                            {
                                if (null != header)
                                {
                                    wrapper.Request.IfModifiedSince = DateTime.Parse(header, CultureInfo.InvariantCulture);
                                }
                            }
                            catch (FormatException)
                            {
                            }
                            break;

                        case "Range":
                            throw new InvalidOperationException("Range header is not supported.");

                        case "Referer":
                            wrapper.Request.Referer = header;
                            break;

                        case "User-Agent":
                            wrapper.UserAgent = header;
                            break;

                        case "Proxy-Connection":
                            // Any value containing "close", in any casing, turns off keep-alive.
                            // All other values leave the request's default.
                            if (!string.IsNullOrEmpty(header) && header.IndexOf("close", StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                wrapper.Request.KeepAlive = false;
                            }
                            break;

                        default:
                            wrapper.Headers.Add(item, header);
                            break;
                    }
                }
                catch (ArgumentException)
                {
                    //eat these
                }
            }
        }

        /// <summary>
        /// Check if the specified key is a hop-by-hop header
        /// </summary>
        /// <param name="key">Header key to check</param>
        /// <returns>True if the specified key is a hop-by-hop header, false otherwise</returns>
        private static bool IsHopByHopHeader(string key)
        {
            // The set is rebuilt on every call and compares names case-insensitively, so
            // "connection" and "Connection" are both rejected.
            HashSet<string> hopByHopHeaders = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "Connection",
                "Keep-Alive",
                "Proxy-Authenticate",
                "Proxy-Authorization",
                "TE",
                "Trailers",
                "Transfer-Encoding",
                "Upgrade"
            };
            return hopByHopHeaders.Contains(key);
        }

        /// <summary>
        /// Each raw line, including the terminating blank line, is appended to lines. A message
        /// that ends before a blank line throws.
        /// </summary>
        private static NameValueCollection ParseHeaders(StreamReader reader, StringBuilder lines)
        {
            NameValueCollection headers = new NameValueCollection();

            while (true)
            {
                string line = ReadLine(reader);

                if (line == null)
                {
                    throw new ArgumentException("HTTP request headers should be followed by an empty line.");
                }

                lines.AppendLine(line);

                if (string.IsNullOrEmpty(line))
                {
                    break;
                }

                // The split happens only at the first colon, so "Host: example:80" gives the name
                // "Host" and the value "example:80". Repeated names are combined by
                // NameValueCollection, and its indexer returns them comma-separated.
                string[] s = line.Split(":".ToCharArray(), 2);

                if (s.Length < 2)
                {
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Malformed HTTP header, \"{0}\".", line));
                }

                headers.Add(s[0].Trim(), s[1].Trim());
            }

            return headers;
        }

        private static byte[] ContentBytes(Stream contentStream)
        {
            byte[] bytes = null;
            if (null != contentStream)
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    // Copies the whole stream and then closes it, so the source stream cannot be
                    // reused afterwards.
                    contentStream.CopyTo(ms);
                    contentStream.Close();
                    ms.Seek(0, SeekOrigin.Begin);
                    bytes = ms.ToArray();
                }
            }

            return bytes;
        }

        private static byte[] LimitedContentBytes(Stream contentStream)
        {
            byte[] bytes = null;
            if (null != contentStream)
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    byte[] buffer = new byte[81920];
                    int num;
                    while ((num = contentStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        // The running total is checked before each write. For example, with
                        // 67,100,000 bytes buffered, a further 81,920-byte read gives 67,181,920,
                        // which exceeds 67,108,864 and throws before any of that chunk is stored.
                        if (ms.Length + num > MaxContentBytes)
                        {
                            throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "Content length exceeds maximum of {0} bytes.", MaxContentBytes));
                        }
                        ms.Write(buffer, 0, num);
                    }
                    contentStream.Close();
                    bytes = ms.ToArray();
                }
            }

            return bytes;
        }

        private static string KnownHeaderName(string key)
        {
            // Canonical spellings for the header names that ParseHeaders handles specially. A name
            // not in this list is returned exactly as given.
            string[] known = { "Accept", "Content-Type", "Content-Length", "Expect", "Host", "If-Modified-Since", "Range", "Referer", "User-Agent", "Proxy-Connection" };
            foreach (string name in known)
            {
                if (string.Equals(name, key, StringComparison.OrdinalIgnoreCase))
                {
                    return name;
                }
            }
            return key;
        }

        private static string ContentString(Stream contentStream)
        {
            string stringContent = null;
            if (null != contentStream)
            {
                // With no encoding given, StreamReader decodes as UTF-8 unless a byte order mark
                // indicates otherwise. Disposing the reader also closes the content stream.
                using (StreamReader sr = new StreamReader(contentStream))
                {
                    stringContent = ReadToEnd(sr);
                }
            }
            return stringContent;
        }
    }
}
