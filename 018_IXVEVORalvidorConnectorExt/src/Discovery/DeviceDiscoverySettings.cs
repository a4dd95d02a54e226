using System.Collections.Generic;
using System.Linq;
using IXVEVO.Ralvidor.Common.Api.Proxy;

namespace IXVEVO.Ralvidor.Connector.Ext.Discovery
{
    /// <summary>
    ///     A discovery as the local web app asks for it: the type, how often it runs, the address
    ///     ranges for a Specified discovery and the SNMP credentials to try.
    /// </summary>
    public class DeviceDiscoverySettings
    {
        public DiscoveryType DiscoveryType { get; set; }

        public DiscoveryRecurrence Recurrence { get; set; }

        public List<IPAddressRange> AddressRanges { get; set; }

        public List<SnmpV1V2Read> SnmpV1V2ReadCredentials { get; set; }

        public List<SnmpV1V2ReadWrite> SnmpV1V2ReadWriteCredentials { get; set; }

        public List<SnmpV3> SnmpV3Credentials { get; set; }

        /// <summary>
        ///     One DeviceCredentials for each credential given, in the order read, read-write, v3.
        /// </summary>
        public List<DeviceCredentials> AggregateCredentials()
        {
            var credentials = new List<DeviceCredentials>();
            credentials.AddRange((SnmpV1V2ReadCredentials ?? Enumerable.Empty<SnmpV1V2Read>()).Where(c => c != null).Select(c => new DeviceCredentials { SnmpV1V2Read = c }));
            credentials.AddRange((SnmpV1V2ReadWriteCredentials ?? Enumerable.Empty<SnmpV1V2ReadWrite>()).Where(c => c != null).Select(c => new DeviceCredentials { SnmpV1V2ReadWrite = c }));
            credentials.AddRange((SnmpV3Credentials ?? Enumerable.Empty<SnmpV3>()).Where(c => c != null).Select(c => new DeviceCredentials { SnmpV3 = c }));
            return credentials;
        }
    }
}
