using System;
using System.Collections.Generic;
using System.Net;

namespace MelteRo.Pipes
{
    /// <summary>
    /// Shared parsing loader for REST and DSMP requests.
    /// </summary>
    internal class HttpCommunicationParams
    {

        /// <summary>
        /// HTTPS address.
        /// </summary>
        public HttpAddress Address { get; set; }

        /// <summary>
        /// Generic HTTP headers.
        /// </summary>
        public Dictionary<string, string> Headers { get; set; }

        /// <summary>
        /// HTTP cookie.
        /// </summary>
        public Cookie Cookie { get; set; }

        /// <summary>
        /// Simple constructor.
        /// </summary>
        /// <param name="pipeline">Pipeline to check for additional params.</param>
        /// <param name="url">Request path</param>
        public HttpCommunicationParams(IPipeline pipeline, string url)
        {
            // The host comes from the pipeline access data, and the path comes from the caller.
            this.Address = new HttpAddress(url, pipeline.Access.Address);
            this.Headers = new Dictionary<string, string>();            // Empty list of headers

            // Get the TCP port, if samm set one.
            pipeline.Parameters.TryGetValue("port", out object port);
            // A value that is not a number is ignored, so the default port 443 stays.
            if ((port != null) && (int.TryParse(port.ToString(), out int portInt) == true))
            {
                // Plain HTTP (port 80) goes to the port in the HTTP_PORT environment variable when it is set, the
                // way EapNetworkLib's SNMP_PORT moves SNMP's 161.
                this.Address.Port = portInt == 80 && int.TryParse(Environment.GetEnvironmentVariable("HTTP_PORT"), out int httpPort) ? httpPort : portInt;
            }

            // Get the portOverride, if exists.
            pipeline.Parameters.TryGetValue("portOverride", out port);
            // portOverride is read second, so when both are set it wins. It also marks the address
            // as overridden, which "port" never does.
            if ((port != null) && (int.TryParse(port.ToString(), out portInt) == true))
            {
                this.Address.isPortOverride = true;
                this.Address.Port = portInt;
            }

        }
    }
}
