namespace IXVEVO.Ralvidor.Connector.Base.SDA.Models
{
    /// <summary>
    /// A raw SNMP message for the agent to pass to its device; Content is the message, Base64-encoded.
    /// </summary>
    public class SnmpHttpWorkRequest : WorkRequest
    {
        public string Method { get; set; }

        public string Content { get; set; }
    }
}
