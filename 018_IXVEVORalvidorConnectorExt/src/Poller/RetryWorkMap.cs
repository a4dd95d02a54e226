using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Api.Proxy.AssessAndRemediate;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Plugins;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;

namespace IXVEVO.Ralvidor.Connector.Ext.Poller
{
    /// <summary>
    /// Decides retries for failed responses using the set of failure reasons read from
    /// configuration once, at construction.
    /// </summary>
    public class RetryWorkMap : IRetryWorkMap
    {
        private readonly ICloudProxyData cloudProxyData;
        private readonly List<DeviceResultReason> RetryReasons;

        public RetryWorkMap(ICloudProxyData cloudProxyData)
        {
            this.cloudProxyData = cloudProxyData;
            RetryReasons = new List<DeviceResultReason>();
            // Configured reasons that do not parse as DeviceResultReason are dropped without a
            // trace, so a misspelled reason never triggers a retry. An empty setting means nothing
            // is ever retried.
            foreach (string reason in this.cloudProxyData.PollingRetryReasons)
            {
                DeviceResultReason retryReason;
                if (Enum.TryParse(reason, out retryReason))
                {
                    Tracer.InfoMsg($"Adding reason={retryReason} to RetryReasons");
                    // Duplicate reasons are added again; this is harmless because only membership
                    // is checked.
                    RetryReasons.Add(retryReason);
                }
            }
        }
        /// <summary>
        /// Retries only a non-success response whose result is Failed and whose reason is among the
        /// configured ones; any other result returns false.
        /// </summary>
        public bool ShouldRetryWork(DeviceResponse response)
        {
            Guard.ArgumentNotNull(response, "response");
            if (response.IsSuccessResponse())
            {
                return false;
            }
            DeviceResultStatus devResultState = response.State.ResultAsEnum();

            if (devResultState != DeviceResultStatus.Failed)
                return false;

            DeviceResultReason devResultReason = response.State.ReasonAsEnum();
            return RetryReasons.Contains(devResultReason);
        }

        public bool ShouldRetryWork(MVDeviceResponse response)
        {
            Guard.ArgumentNotNull(response, "response");
            if (response.IsSuccessResponse())
            {
                return false;
            }
            DeviceResultStatus devResultState = response.State.ResultAsEnum();

            if (devResultState != DeviceResultStatus.Failed)
                return false;

            DeviceResultReason devResultReason = response.State.ReasonAsEnum();
            return RetryReasons.Contains(devResultReason);
        }

        /// <summary>
        /// Same rule as the device overloads, but the state is read from the nested DevResponse.
        /// </summary>
        public bool ShouldRetryWork(ARResponse response)
        {
            Guard.ArgumentNotNull(response, "response");
            if (response.IsSuccessResponse())
            {
                return false;
            }
            DeviceResultStatus devResultState = response.DevResponse.State.ResultAsEnum();

            if (devResultState != DeviceResultStatus.Failed)
                return false;

            DeviceResultReason devResultReason = response.DevResponse.State.ReasonAsEnum();
            return RetryReasons.Contains(devResultReason);
        }
    
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(RetryWorkMap));
    }
}
