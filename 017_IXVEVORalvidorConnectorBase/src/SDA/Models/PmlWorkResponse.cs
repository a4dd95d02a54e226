namespace IXVEVO.Ralvidor.Connector.Base.SDA.Models
{
    using System.Collections.Generic;

    /// <summary>
    /// An agent's answer to a PML request, one value per object asked for.
    /// </summary>
    public class PmlWorkResponse : WorkResponse
    {
        public IEnumerable<PmlSnmpData> ValueCollection { get; set; }
    }
}
