namespace IXVEVO.Ralvidor.Connector.Base.SDA.Models
{
    /// <summary>
    /// An agent's answer to an SNMP request.
    /// </summary>
    public class SnmpHttpWorkResponse : WorkResponse
    {
    }
}
