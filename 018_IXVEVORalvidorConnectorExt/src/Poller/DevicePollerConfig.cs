using System;
using System.Diagnostics.CodeAnalysis;

namespace IXVEVO.Ralvidor.Connector.Ext.Poller
{
    /// <summary>
    /// Every setting is a fixed value, so changing a delay, limit or backoff factor means changing
    /// this class. With a 4 minute base, a 1.5 multiplier and a 4 hour cap, requeue times can run
    /// 4, 6, 9, 13.5 minutes and so on until the cap is reached.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class DevicePollerConfig : IDevicePollerConfig
    {
        /// <summary>
        /// The amount of time between checking each device for waiting polling requests
        /// </summary>
        public TimeSpan Interval => TimeSpan.FromSeconds(15);

        /// <summary>
        /// The starting delay between executions.
        /// In this case, wait 1 min after connector service start to start checking for device polling.
        /// </summary>
        public TimeSpan InitialDelay => TimeSpan.FromMinutes(1);

        /// <summary>
        /// The maximum number of polling requests that we will handle at a time
        /// </summary>
        public int MaximumOverdueWorkCount => 100;

        /// <summary>
        /// The amount of time that we wait for the device manager task to complete
        /// </summary>
        public TimeSpan DeviceManagerTaskWaitTime => TimeSpan.FromHours(1);

        /// <summary>
        /// The base amount of time to wait when the PollingTask needs to retry a request.
        /// </summary>
        public TimeSpan BaseRequeueTime => new TimeSpan(0, 4, 0);

        /// <summary>
        /// The maximum amount of time to wait when the PollingTask needs to retry a request.
        /// </summary>
        public TimeSpan MaximumRequeueTime => new TimeSpan(4, 0, 0);

        /// <summary>
        /// The exponential backoff interval to use when the PollingTask needs to retry a request.
        /// </summary>
        public double RequeueTimeMultiplier => 1.5;
    }
}
