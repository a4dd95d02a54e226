using System.Collections.Generic;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Api.Proxy.Poller;

namespace IXVEVO.Ralvidor.Connector.Ext.Poller
{
    /// <summary>
    /// A class which contains information required to poll a device for data and perform any necessary
    /// post processing once polling is successful. An example of this is updating the configuration of
    /// the device from an existing connector.
    /// </summary>
    public class DevicePollingWork
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DevicePollingWork" /> class.
        /// </summary>
        /// <param name="devicePollingWorkId">The device polling work identifier.</param>
        /// <param name="intervalInSeconds">The interval in seconds between polling attempts.</param>
        /// <param name="configItems">The configuration items.</param>
        /// <param name="correlationData">The correlation data to be used on all operations related to this polling work</param>
        public DevicePollingWork(long devicePollingWorkId, int intervalInSeconds, IEnumerable<ConfigItem> configItems, Dictionary<string, string> correlationData)
        {
            // The MV requests and the AR polling data are left null by this constructor.
            this.DevicePollingWorkId = devicePollingWorkId;
            this.IntervalInSeconds = intervalInSeconds;
            this.ConfigItems = configItems;
            this.CorrelationData = correlationData;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DevicePollingWork" /> class.
        /// </summary>
        /// <param name="devicePollingWorkId">The device polling work identifier.</param>
        /// <param name="intervalInSeconds">The interval in seconds between polling attempts.</param>
        /// <param name="configItems">The configuration items.</param>
        /// <param name="correlationData">The correlation data.</param>
        /// <param name="mvDeviceRequests">the polling data - MV specific.</param>
        public DevicePollingWork(long devicePollingWorkId, int intervalInSeconds, IEnumerable<ConfigItem> configItems, Dictionary<string, string> correlationData, IEnumerable<MVDevicePollingRequestData> mvDeviceRequests)
        {
            // The AR polling data is left null by this constructor.
            this.DevicePollingWorkId = devicePollingWorkId;
            this.IntervalInSeconds = intervalInSeconds;
            this.ConfigItems = configItems;
            this.CorrelationData = correlationData;
            this.MVDeviceRequests = mvDeviceRequests;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DevicePollingWork" /> class.
        /// </summary>
        /// <param name="devicePollingWorkId">The device polling work identifier.</param>
        /// <param name="intervalInSeconds">The interval in seconds between polling attempts.</param>
        /// <param name="correlationData">The correlation data.</param>
        /// <param name="pollingData">the polling data - AR specific.</param>
        public DevicePollingWork(long devicePollingWorkId, int intervalInSeconds, Dictionary<string, string> correlationData, ARPollingData pollingData)
        {
            // The configuration items and the MV requests are left null by this constructor, so
            // callers must handle a null ConfigItems.
            this.DevicePollingWorkId = devicePollingWorkId;
            this.IntervalInSeconds = intervalInSeconds;
            this.CorrelationData = correlationData;
            this.ARPollingData = pollingData;
        }

        /// <summary>
        /// Gets the device polling work identifier.
        /// </summary>
        /// <value>The device polling work identifier.</value>
        public long DevicePollingWorkId { get; }

        /// <summary>
        /// Gets the correlation data.
        /// </summary>
        /// <value>The correlation data.</value>
        public IDictionary<string, string> CorrelationData { get; }

        /// <summary>
        /// Gets or sets the interval in seconds.
        /// </summary>
        /// <value>The interval in seconds.</value>
        public int IntervalInSeconds { get; set; }

        /// <summary>
        /// Gets the configuration items.
        /// </summary>
        /// <value>The configuration items.</value>
        public IEnumerable<ConfigItem> ConfigItems { get; }

        /// <summary>
        /// Gets the polling data from MV management
        /// </summary>
        /// <value>The polling data from MV management</value>
        public IEnumerable<MVDevicePollingRequestData> MVDeviceRequests { get; }

        /// <summary>
        /// Gets the polling data from AR management
        /// </summary>
        /// <value>The polling data from AR management</value>
        public ARPollingData ARPollingData { get; }
    }
}
