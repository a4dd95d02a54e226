using System;

namespace MelteRo.Pipes
{
    /// <summary>
    /// EAP HTTP(S) device address
    /// </summary>
    public class HttpAddress
    {
        /// <summary>
        /// Matches the starting value of port below. The constant itself is not used in this file.
        /// </summary>
        private const int DefaultPort = 443;

        /// <summary>
        /// Device path
        /// </summary>
        public string UriPath { get; set; }

        /// <summary>
        /// Device IP address
        /// </summary>
        public string Host { get; set; }

        /// <summary>
        /// Device TCP port
        /// </summary>
        private int port = 443;

        /// <summary>
        /// True if the TCP port was overridden
        /// </summary>
        public bool isPortOverride { get; set; }

        /// <summary>
        /// Device TCP port
        /// </summary>
        public int Port
        {
            get
            {
                return this.port;
            }
            set
            {
                this.port = value;

                // The scheme always follows the port: 443, 7627 and 8020 give https, any other
                // port gives http.
                this.Scheme = GetPortScheme(value);
            }
        }

        /// <summary>
        /// Http or Https based on the port
        /// </summary>
        public string Scheme { get; private set; }

        public HttpAddress(string url, string host)
        {
            this.UriPath = url;
            this.Host = host;

            // With the default port 443, a new address starts as https.
            this.Scheme = GetPortScheme(this.port);
        }

        private string GetPortScheme(int port)
        {
            switch (port)
            {
                case 443:
                case 7627:
                case 8020:
                    return Uri.UriSchemeHttps;
                default:
                    return Uri.UriSchemeHttp;
            }
        }
    }
}
