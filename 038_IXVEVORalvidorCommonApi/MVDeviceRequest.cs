using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// Work on a device of another vendor: the SNMP items to read.
    /// </summary>
    public class MVDeviceRequest
    {
        public DeviceIdentifier DeviceIdentifier { get; set; }
        public IEnumerable<CompositeSnmpItem> MVSnmpItems { get; set; }

        /// <summary>
        /// Gets the cloud id of the device, or null when it is not known.
        /// </summary>
        public long? GetDeviceId()
        {
            return this.DeviceIdentifier?.DeviceIdentity?.DeviceId;
        }
    }
}
