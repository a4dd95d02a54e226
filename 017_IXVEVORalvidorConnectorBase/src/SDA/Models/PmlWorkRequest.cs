namespace IXVEVO.Ralvidor.Connector.Base.SDA.Models
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// SNMP objects for the agent to read or set through PML. For a set, Content and ContentType list
    /// the Base64 values and their types, comma-separated, in the order of OidList.
    /// </summary>
    public class PmlWorkRequest : WorkRequest
    {
        public string Operation { get; set; }

        public Collection<string> OidList { get; set; }

        public string Content { get; set; }

        public string ContentType { get; set; }
    }
}
