namespace IXVEVO.Ralvidor.Connector.Base.SDA.Models
{
    using System.Net;

    /// <summary>
    /// An agent's answer to an HTTP request it made to its device; Content is the compressed body.
    /// </summary>
    public class HttpWorkResponse : WorkResponse
    {
        public HttpStatusCode StatusCode { get; set; }

        public string Content { get; set; }
    }
}
