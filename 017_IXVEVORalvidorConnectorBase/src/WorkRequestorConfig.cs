using System;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.Base
{
    /// <summary>
    /// Represents options for the Work Requestor, read from the connector's configuration
    /// </summary>
    public class WorkRequestorConfig : IWorkRequestorConfig
    {
        private readonly ICloudProxyData cloudProxyData;

        public WorkRequestorConfig(ICloudProxyData cloudProxyData)
        {
            this.cloudProxyData = cloudProxyData;
        }

        /// <summary>
        /// Gets a value indicating whether the connector holds its registration with the cloud
        /// </summary>
        public bool IsRegistered { get { return this.cloudProxyData.IsRegistered; } }

        /// <summary>
        /// Gets the time the requestor waits after its start before the first request, so the
        /// connector module can register and sync its settings first
        /// </summary>
        public TimeSpan StartupDelay { get { return TimeSpan.FromSeconds(5); } }

        /// <summary>
        /// Gets the time to wait after a failed request for work
        /// </summary>
        public TimeSpan RequestBackOffValue { get { return TimeSpan.FromMinutes(2); } }

        /// <summary>
        /// Gets the time between requests for work: AskForWorkInterval minutes, or
        /// VjamcAskForWorkIntervalInSec seconds on VJAMC. A zero or negative setting falls back to
        /// one minute.
        /// </summary>
        public TimeSpan Interval
        {
            get
            {
                if (OSPlatform.IsVJamc() && this.cloudProxyData.VjamcAskForWorkIntervalInSec > 0)
                {
                    return TimeSpan.FromSeconds(this.cloudProxyData.VjamcAskForWorkIntervalInSec);
                }

                int interval = this.cloudProxyData.AskForWorkInterval;
                return TimeSpan.FromMinutes(interval > 0 ? interval : 1);
            }
        }

        /// <summary>
        /// Gets the number of work items that may be in hand at once
        /// </summary>
        public int WorkLimit { get { return 50; } }

        /// <summary>
        /// Drops the registration the cloud no longer recognizes
        /// </summary>
        public void Unregister()
        {
            this.cloudProxyData.UnregisterProxy();
        }
    }
}
