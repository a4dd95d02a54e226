/*
 * Connection settings for one device. UsageCollector logs Address.HostAddress and ModelName from
 * it, and passes the whole object to the protocol it creates.
 */
using EapNetworkLib;

namespace MelteRo.Steps.MpsBilling.Core
{
    public class UsageDeviceAccess
    {
        public NetLibDeviceCredentials Credentials { get; set; }
        public DeviceAddress Address { get; set; }
        public string DeviceGuid { get; set; }
        public string ModelName { get; set; }
        public int BucketId { get; set; }
        public bool UseHttpKeepAlives { get; set; }
        public int GetDelay { get; set; }
        public int SnmpTimeout { get; set; }
    }
}
