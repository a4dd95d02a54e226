/*
 * Receives events as HTTP requests over TLS on a TCP port. Register recreates the listener on all
 * addresses and starts the base work loop. Each GetEventInfo call accepts one connection,
 * authenticates it with a certificate found by subject name, and reads one request through
 * ParseHttpHeader. The request body becomes the event payload and the peer's IP address becomes
 * its source. Unregister clears the registrations and then stops the listener.
 */
using System.Net;
using System.Net.Sockets;
using System.Net.Security;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Text;

using System;
namespace EapNetworkLib
{
    public class SslEventTrapper : EventTrapper
    {
        TcpListener listener;
        private static readonly SslEventTrapper singletonInstance = new SslEventTrapper();

        public static SslEventTrapper Instance
        {
            get { return singletonInstance; }
        }
        private SslEventTrapper()
        {
        }

        // we basically perform a minimal parsing of the incoming
        //  HTTP request in order to find the request that contains the 
        //  input payload (event message).
        // The assumption is that the Source IP is all we need (most of the time)
        //  in order to deal with the incoming event.  In case we really need to parse
        //  further, we handle the input request line which shows protocol version, 
        //  method used as well as some of the well-known HTTP headers.
        private string ParseHttpHeader(Stream stream)
        {
            // A bad request line or header gets a 400 reply and null, and a connection closed
            // early gets null with no reply. A complete request gets a 200 reply and returns its
            // body. Disposing the reader and writer closes the stream, so each connection serves
            // one request.
            string retVal = null;
            using (var reader = new StreamReader(stream))
            using (var writer = new StreamWriter(stream))
            {
                var line = reader.ReadLine();
                if (line == null)
                {
                    Log.Debug("Connection closed before request line was received");
                    return null;
                }
                // The request line must split on single spaces into exactly three parts, such as
                // "POST /events HTTP/1.1". Only GET, POST and PUT with HTTP/1.0 or HTTP/1.1 pass.
                var handleLine = line.Split(' ');
                if (handleLine.Count() == 3)
                {
                    switch (handleLine[0])
                    {
                        case "GET":
                        case "POST":
                        case "PUT":
                            //supported method
                            break;
                        case "DELETE":
                        default:
                            Log.Debug("Unsupported method received from");
                            writer.WriteLine("HTTP/1.1 400 BAD REQUEST" + Environment.NewLine);
                            return null;

                    }

                    switch (handleLine[2])
                    {
                        case "HTTP/1.1":
                        case "HTTP/1.0":
                            break;
                        default:
                            Log.Debug("Unsupported protocol version received from");
                            writer.WriteLine("HTTP/1.1 400 BAD REQUEST" + Environment.NewLine);
                            return null;
                    }
                }
                else
                {
                    Log.Debug("Unsupported protocol version received from");
                    writer.WriteLine("HTTP/1.1 400 BAD REQUEST" + Environment.NewLine);
                    return null;
                }

                var expectContinue = false;
                var contentLength = -1;
                // Reads header lines up to the blank line that ends them. A line with no colon is
                // rejected. The split keeps at most two parts, so colons inside a value stay in
                // that value.
                while ((line = reader.ReadLine()) != String.Empty)
                {
                    if (line == null)
                    {
                        Log.Debug("Connection closed before end of headers was received");
                        return null;
                    }
                    var handleHeader = line.Split(new char[] { ':' }, 2);
                    if (handleHeader.Count() == 2)
                    {
                        // The Expect name is compared exactly and untrimmed, and any Expect value
                        // counts. Content-Length is matched ignoring case and surrounding spaces,
                        // and a negative or unparsable value leaves it unset at -1.
                        if (handleHeader[0] == "Expect")
                        {
                            expectContinue = true;
                        }
                        else if (string.Equals(handleHeader[0].Trim(), "Content-Length", StringComparison.OrdinalIgnoreCase))
                        {
                            int length;
                            if (int.TryParse(handleHeader[1].Trim(), out length) && length >= 0)
                            {
                                contentLength = length;
                            }
                        }
                    }
                    else
                    {
                        Log.DebugFormat("Improper header received ({0})", line);
                        writer.WriteLine("HTTP/1.1 400 BAD REQUEST" + Environment.NewLine);
                        return null;
                    }
                }

                if (expectContinue)
                {
                    writer.WriteLine("HTTP/1.1 100 Continue" + Environment.NewLine);
                }

                // The body is read line by line until an empty line or the end of the stream, or up
                // to Content-Length bytes when that header is given. The line breaks are dropped
                // when the lines are joined.
                if (contentLength >= 0)
                {
                    var body = new StringBuilder();
                    var buffer = new char[1];
                    var remaining = contentLength;
                    // Counts bytes, not characters. With Content-Length 5 and the UTF-8 body
                    // "héllo", remaining goes 5, 4, 2, 1, 0, so reading stops after "héll".
                    while (remaining > 0 && reader.Read(buffer, 0, 1) > 0)
                    {
                        body.Append(buffer[0]);
                        remaining -= reader.CurrentEncoding.GetByteCount(buffer);
                    }
                    var bodyReader = new StringReader(body.ToString());
                    retVal = bodyReader.ReadLine();
                    // Joining stops at the first empty line, so a body made of the lines a, b, an
                    // empty line and c yields "ab".
                    while (!string.IsNullOrEmpty(line = bodyReader.ReadLine()))
                    {
                        retVal += line;
                    }
                    writer.WriteLine("HTTP/1.1 200 OK" + Environment.NewLine);
                    return retVal;
                }
                // Without Content-Length, the first line after the headers is the body. Peek
                // greater than zero means more characters are waiting, and those lines are
                // appended until an empty one.
                retVal = reader.ReadLine();
                if(reader.Peek() > 0)
                {
                    while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                    {
                        retVal += line;
                    }
                    writer.WriteLine("HTTP/1.1 200 OK" + Environment.NewLine);
                }
                writer.WriteLine("HTTP/1.1 200 OK" + Environment.NewLine);
            }
            return retVal;
        }

        public override EventInfo GetEventInfo()
        {
            // The listener is null until Register creates it; returning null here ends the work
            // loop.
            if (listener == null)
                return null;

            var retVal = new EventInfo();
            var client = listener.AcceptTcpClient();
            var stream = new SslStream(client.GetStream());

            var endpoint = client.Client.RemoteEndPoint as IPEndPoint;
            // Uses the first certificate that GetCertificateBySubject finds for the given subject
            // string.
            stream.AuthenticateAsServer(GetCertificateBySubject("SPIJetDirectCert"));
            retVal.List.Add(ContentKey, ParseHttpHeader(stream));

            if (endpoint != null)
            {
                retVal.Source = endpoint.Address;
            }

            Log.DebugFormat("Received: {0}", retVal.List[ContentKey]);
            Log.Debug(retVal.ToString());
            Log.Debug("Signal receipt of event message");
            return retVal;
        }

        /// <summary>
        /// Stops any earlier listener before binding the new port, then registers the host with the
        /// base class, which starts the work loop on the first call.
        /// </summary>
        public void Register(IPAddress host, EventNotify notify, int port)
        {
            this.Port = port;
            if (listener != null)
            {
                listener.Stop();
                listener = null;
            }
            listener = new TcpListener(IPAddress.Any, port);
            listener.Start();
            Register(host, notify);
        }

        /// <summary>
        /// Hides the base method rather than overriding it, so the listener is stopped only when
        /// this is called through an SslEventTrapper reference.
        /// </summary>
        new public void Unregister()
        {
            base.Unregister();

            if (listener != null)
                listener.Stop();
        }


    }
}
