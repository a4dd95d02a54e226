using System;

namespace IXVEVO.Ralvidor.Connector.Ext.Poller
{
    /// <summary>
    /// Timing settings for the device poller; retry delays grow from BaseRequeueTime by
    /// RequeueTimeMultiplier until they exceed MaximumRequeueTime.
    /// </summary>
    public interface IDevicePollerConfig
    {
        /// <summary>
        /// The time interval between polling commands
        /// </summary>
        TimeSpan Interval { get; }

        /// <summary>
        /// The time delay at startup before processing work
        /// </summary>
        TimeSpan InitialDelay { get; }

        /// <summary>
        /// Upper limit on overdue work items taken in one polling pass.
        /// </summary>
        int MaximumOverdueWorkCount { get; }

        /// <summary>
        /// How long the poller waits for a device manager task before it is treated as timed out.
        /// </summary>
        TimeSpan DeviceManagerTaskWaitTime { get; }

        /// <summary>
        /// The initial requeue time.
        /// </summary>
        TimeSpan BaseRequeueTime { get; }

        /// <summary>
        /// The max requeue time allowed before retried work is reverted back to
        /// the BaseRequeueTime.
        /// </summary>
        TimeSpan MaximumRequeueTime { get; }

        /// <summary>
        /// The amount to grow the RequeueTime per retry.
        /// </summary>
        double RequeueTimeMultiplier { get; }
    }

}
