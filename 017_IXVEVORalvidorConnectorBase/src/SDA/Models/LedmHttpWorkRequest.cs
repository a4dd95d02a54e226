namespace IXVEVO.Ralvidor.Connector.Base.SDA.Models
{
    using System.Collections.Generic;

    /// <summary>
    /// SNMP objects for the agent to read through its device's LEDM interface; it answers with one
    /// value per conversion, in the same order.
    /// </summary>
    public class LedmHttpWorkRequest : WorkRequest
    {
        public IEnumerable<SnmpLedmConversion> ConversionRequest { get; set; }
    }
}
