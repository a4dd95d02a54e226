using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// An SNMP item to read on a device of another vendor: its name and OIDs.
    /// </summary>
    public class CompositeSnmpItem
    {
        public string Name { get; set; }
        public List<string> Oids { get; set; }
    }
}
