namespace IXVEVO.Ralvidor.Connector.Base.SDA.Models
{
    using System.Collections.Generic;

    /// <summary>
    /// An HTTP request for the agent to make to its device: the method, the device path and the
    /// request headers to send.
    /// </summary>
    public class HttpWorkRequest : WorkRequest
    {
        public string Method { get; set; }

        public string Path { get; set; }

        public Dictionary<string, string> RequestHeaders { get; set; }
    }
}
