using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// Work asking the connector to discover devices: ranges, host names, credentials and SNMP items to read.
    /// </summary>
    public class DiscoveryRequest
    {
        public long? JobId { get; set; }
        public IEnumerable<DiscoveryRange> Ranges { get; set; }
        public List<string> HostNames { get; set; }
        public List<DeviceCredentials> Credentials { get; set; }
        public Dictionary<string, string> Oids { get; set; }
        public int RouterHops { get; set; }
        public int DevicesPerResult { get; set; }
        public bool UseActiveDirectory { get; set; }
    }
}
