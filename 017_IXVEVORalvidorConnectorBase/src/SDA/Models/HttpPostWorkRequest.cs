namespace IXVEVO.Ralvidor.Connector.Base.SDA.Models
{
    using System.Collections.Generic;

    /// <summary>
    /// An HTTP request with a body (POST or PUT, by the hub method it is sent with); Content is the
    /// body, Base64-encoded, and Host the resource host when one was asked for.
    /// </summary>
    public class HttpPostWorkRequest : HttpWorkRequest
    {
        public string Content { get; set; }

        public Dictionary<string, string> ContentHeaders { get; set; }

        public string Host { get; set; }
    }
}
