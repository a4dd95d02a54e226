/*
 * Holds the outcome for one discovered device: how it was addressed, the discovered device record
 * and the internal response.
 */
using System.Diagnostics.CodeAnalysis;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    [ExcludeFromCodeCoverage]
    public class DiscoveredDeviceResponseResult
    {
        public AddressingMethod AddressingMethod { get; set; }

        public IXVEVO.Ralvidor.Common.Api.Proxy.DiscoveredDevice DiscoveredDevice { get; set; }

        public InternalDeviceResponse InternalDeviceResponse { get; set; }

        /// <summary>
        /// Returns null when InternalDeviceResponse is unset, and DeviceInformation does the same.
        /// </summary>
        public IXVEVO.Ralvidor.Common.Api.Proxy.DeviceResponse DeviceResponse
        {
            get
            {
                return this.InternalDeviceResponse?.Response;
            }
        }

        public InternalDeviceInformation DeviceInformation
        {
            get
            {
                return this.InternalDeviceResponse?.Information;
            }
        }
    }
}
