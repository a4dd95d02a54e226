namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// An SNMP variable read from a device: its OID, type and value as text.
    /// </summary>
    public class VariableBinding
    {
        public string oid { get; set; }
        public type type { get; set; }
        public string value { get; set; }
    }
}
