// Stand-in for Katana's OwinRequest: method, URI, headers and body of a request.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Owin
{
    public class OwinRequest
    {
        public string Method { get; set; }

        public Uri Uri { get; set; }

        /// <summary>The unescaped path below the listener's prefix, starting with "/".</summary>
        public string Path { get; set; }

        public IDictionary<string, string[]> Headers { get; } = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);

        public Stream Body { get; set; }

        public string RemoteIpAddress { get; set; }
    }
}
