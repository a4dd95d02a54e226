namespace IXVEVO.Ralvidor.Connector.Base.SDA.Models
{
    using System.Net;

    /// <summary>
    /// An agent's answer to an SNMP request; Content is the device's SNMP answer, Base64-encoded.
    /// </summary>
    public class SnmpHttpWorkResponse : WorkResponse
    {
        public HttpStatusCode StatusCode { get; set; }

        public string Content { get; set; }
    }
}
