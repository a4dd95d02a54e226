namespace IXVEVO.Ralvidor.Connector.Base.SDA.Models
{
    /// <summary>
    /// The value of an SNMP object that the agent read through its device's LEDM interface.
    /// </summary>
    public class LedmSnmpConverted
    {
        public string Oid { get; set; }

        public string OidValue { get; set; }
    }
}
