using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Common.Api.Proxy.Poller
{
    /// <summary>
    /// The SNMP items to poll on one device of another vendor.
    /// </summary>
    public class MVDevicePollingRequestData
    {
        public long DeviceId { get; set; }
        public List<CompositeSnmpItem> MVSnmpItems { get; set; }
    }
}
