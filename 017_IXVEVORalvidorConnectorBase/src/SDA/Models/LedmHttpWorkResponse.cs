namespace IXVEVO.Ralvidor.Connector.Base.SDA.Models
{
    using System.Collections.Generic;

    /// <summary>
    /// An agent's answer to SNMP objects read through LEDM, one value per object asked for.
    /// </summary>
    public class LedmHttpWorkResponse : WorkResponse
    {
        public IEnumerable<LedmSnmpConverted> ValueCollection { get; set; }
    }
}
