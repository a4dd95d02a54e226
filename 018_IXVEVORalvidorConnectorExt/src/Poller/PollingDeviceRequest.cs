using IXVEVO.Ralvidor.Common.Api.Proxy;

namespace IXVEVO.Ralvidor.Connector.Ext.Poller
{
    /// <summary>
    /// A subclass of DeviceRequest used in Ext code for tracking polling 
    /// work. Do not serialize!
    /// </summary>
    public class PollingDeviceRequest : DeviceRequest
    {
        /// <summary>
        /// Only the id is set here; the remaining DeviceRequest members keep their defaults.
        /// </summary>
        public PollingDeviceRequest(long devicePollingWorkId)
        {
            this.DevicePollingWorkId = devicePollingWorkId;
        }

        /// <summary>
        /// DevicePollingWorkId from the outer class is pulled to here
        /// so Ext code can take advantage of the Map type of 
        /// DeviceResponse.
        /// </summary>
        public long DevicePollingWorkId { get; private set; }
    }
}
