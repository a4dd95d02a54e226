namespace IXVEVO.Ralvidor.Connector.Base.SDA.Models
{
    /// <summary>
    /// The value of one SNMP object that the agent read through PML; ContentType names its
    /// encoding (String, SignedInteger, UnsignedInteger, NotSupported).
    /// </summary>
    public class PmlSnmpData
    {
        public string Oid { get; set; }

        public string ContentType { get; set; }

        public string Value { get; set; }
    }
}
