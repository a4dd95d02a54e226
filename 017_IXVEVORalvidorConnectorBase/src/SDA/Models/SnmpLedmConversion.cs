namespace IXVEVO.Ralvidor.Connector.Base.SDA.Models
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// One SNMP object to be read through the device's LEDM interface: the objects the agent is asked
    /// for, or the single "NOTSUPPORTED" marker when the object has no LEDM counterpart.
    /// </summary>
    public class SnmpLedmConversion
    {
        public string Oid { get; set; }

        public Collection<string> RequestedObject { get; set; }
    }
}
