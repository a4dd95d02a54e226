// Stand-in for Katana's StartOptions: the URLs to listen on and the server's name.
using System.Collections.Generic;

namespace Microsoft.Owin.Hosting
{
    public class StartOptions
    {
        public IList<string> Urls { get; } = new List<string>();

        /// <summary>Only the HttpListener server exists in this stand-in.</summary>
        public string ServerFactory { get; set; }
    }
}
