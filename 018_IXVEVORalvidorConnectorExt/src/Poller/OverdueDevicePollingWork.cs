using System.Collections.Generic;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Api.Proxy.Poller;

namespace IXVEVO.Ralvidor.Connector.Ext.Poller
{
    /// <summary>
    /// One device's polling work that is due, along with what to poll and the correlation data to
    /// send with results.
    /// </summary>
    public class OverdueDevicePollingWork
    {
        /// <summary>
        /// The interval between successful polls for each device. This specifies the rate at which data is
        /// polled for a device and posted to the cloud connector.
        /// </summary>
        public long IntervalInSeconds { get; set; }

        /// <summary>
        /// The database row id representing the polling work of a device.
        /// </summary>
        public long DevicePollingWorkId { get; set; }

        /// <summary>
        /// The device id that references the device for which the polling work exists.
        /// </summary>
        public long DeviceId { get; set; }

        /// <summary>
        /// The ConfigItems enumerable defines the set of data to poll from a device.
        /// These represent the logical names/keys, e.g. EWS.InsightInformation.
        /// The consumer of the Poller decides which ConfigItems to include when polling.
        /// Therefore, the device must be configured to respond to all ConfigItems included when polling.
        /// The logical names/keys must match between the consumer of the Poller and the device configuration.
        /// </summary>
        public IEnumerable<ConfigItem> ConfigItems { get; internal set; }

        /// <summary>
        /// May be null; posting code either fills it in or creates a new dictionary, and otherwise
        /// adds keys to this same instance.
        /// </summary>
        public Dictionary<string, string> CorrelationData { get; set; }

        /// <summary>
        /// The CompositeSnmpItems enumerable defines the set of data to poll from a device.
        /// These represent SNMP requests for Composite commands like GetDatas.
        /// The consumer of the Poller decides which ConfigItems to include when polling.
        /// Therefore, the device must be enabled to respond to all CompositeSnmpItems included when polling.
        /// </summary>
        public IEnumerable<CompositeSnmpItem> CompositeSnmpItems { get; internal set; }

        /// <summary>
        /// Data required for Asset Records polling
        /// </summary>
        public ARPollingData ARPollingData { get; internal set; }
    }
}
