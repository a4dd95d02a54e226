using System;

namespace IXVEVO.Ralvidor.Connector.Base
{
    /// <summary>
    /// Represents options for the Default Work Response Handler
    /// </summary>
    public class WorkResultResponderConfig : IWorkResultResponderConfig
    {
        private readonly ICloudProxyData cloudProxyData;

        public WorkResultResponderConfig(ICloudProxyData cloudProxyData)
        {
            this.cloudProxyData = cloudProxyData;
        }

        /// <summary>
        /// Gets the number of work results to send at once
        /// </summary>
        public int WorkResultLimit { get { return 50; } }

        /// <summary>
        /// Gets the amount of time to wait between sending the work results
        /// </summary>
        public TimeSpan Delay 
        {
            get
            {
                int delay = 1;
                int delayConfig = this.cloudProxyData.PostWorkResultInterval;

                // A zero or negative interval falls back to one minute, so results are never sent
                // without a pause between them; for example, 5 gives a five minute delay.
                if (delayConfig > 0)
                {
                    delay = delayConfig;
                }

                return TimeSpan.FromMinutes(delay);
            }            
        } 
        
        /// <summary>
        /// Gets the number of times to retry sending work
        /// </summary>
        public int Retries 
        {
            get
            {
                int retries = 4;
                int retriesConfig = this.cloudProxyData.PostWorkResultRetries;

                // A zero or negative setting falls back to four retries, so a missing value never
                // turns retrying off.
                if (retriesConfig > 0)
                {
                    retries = retriesConfig;
                }

                return retries;
            }
        } 
        
        /// <summary>
        /// Gets the amount of time to wait between retrying work results
        /// </summary>
        public TimeSpan RetryDelay { get { return TimeSpan.FromMinutes(1); } } 
        
        /// <summary>
        /// Gets the maximum number of responses to hold while waiting to send them
        /// </summary>
        public int MaxQueueDepth
        {
            get 
            {
                // The configured depth is clamped to the range 1000 to 20000, so a value of 0
                // gives 1000 and 50000 gives 20000.
                if (this.cloudProxyData.WorkResultResponderMaxQueueDepth < 1000)
                {
                    return 1000;
                }

                if (this.cloudProxyData.WorkResultResponderMaxQueueDepth > 20000)
                {
                    return 20000;
                }

                return this.cloudProxyData.WorkResultResponderMaxQueueDepth;
            }
        }
    }
}
