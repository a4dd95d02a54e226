// Stand-in for Katana's OwinResponse: status, headers and a buffered body.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Owin
{
    public class OwinResponse
    {
        public int StatusCode { get; set; } = 404;

        public string ReasonPhrase { get; set; }

        public IDictionary<string, string[]> Headers { get; } = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);

        public string ContentType { get; set; }

        public Stream Body { get; } = new MemoryStream();
    }
}
