using System;
using System.Collections.Generic;
using System.Linq;

namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// A (partial) result of a discovery: the devices found so far and how far it is. Status is the name of a <see cref="DiscoveryResponseStatus"/>.
    /// </summary>
    public class DiscoveryResponse
    {
        public long? JobId { get; set; }
        public string Status { get; set; }
        public int PercentComplete { get; set; }
        public IEnumerable<DiscoveredDevice> Devices { get; set; }
        public bool Entitle { get; set; }
        public bool ForceRestore { get; set; }

        /// <summary>
        /// Reads Status as a discovery state; text that is no member gives null.
        /// </summary>
        public DiscoveryResponseStatus? StatusAsEnum()
        {
            return Enum.TryParse(this.Status, true, out DiscoveryResponseStatus status) ? status : (DiscoveryResponseStatus?)null;
        }

        /// <summary>
        /// When IP addresses must not leave the connector, a copy of this response whose devices hold none;
        /// otherwise this response.
        /// </summary>
        public DiscoveryResponse CreateIPAddressSuppressedResponse(bool ipAddressIsNotExposed)
        {
            if (!ipAddressIsNotExposed || this.Devices == null)
            {
                return this;
            }

            var copy = (DiscoveryResponse)this.MemberwiseClone();
            copy.Devices = this.Devices.Select(d => d?.WithoutIPAddresses()).ToList();
            return copy;
        }
    }
}
