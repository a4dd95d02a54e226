/*
 * Holds the settings for one device monitoring job: the correlation data that ties it to an
 * asynchronous device request, the polling interval and overall timeout in milliseconds, the
 * creation time in UTC, and the kind of work. Either constructor leaves the correlation dictionary
 * non-null, which the CorrelationData setter relies on when it reads the count.
 */
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Utility;
using System;
using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    public class DeviceMonitorWork
    {
        public DeviceMonitorWork()
        {
            // Defaults are in milliseconds: one minute gives 60000 for Interval and one hour gives
            // 3600000 for Timeout.
            this.Interval = TimeSpan.FromMinutes(1).TotalMilliseconds;
            this.Timeout = TimeSpan.FromHours(1).TotalMilliseconds;
            this.CreateDate = DateTime.UtcNow;
            this.MonitorType = WorkType.Poll;
            if (this.correlationData == null)
            {
                this.correlationData = new Dictionary<string, string>();
            }
        }

        public DeviceMonitorWork(IDictionary<string,string> correlationData, double interval, double timeout, WorkType monitorType)
        {
            Guard.ArgumentNotNull(correlationData, "correlationData");
            // Entries are copied into a new dictionary, so later changes to the caller's
            // dictionary do not reach this instance.
            this.correlationData = new Dictionary<string, string>();
            foreach(var keyValuePair in correlationData)
            {
                this.correlationData.Add(keyValuePair.Key, keyValuePair.Value);
            }

            this.Interval = interval;
            this.Timeout = timeout;            
            this.CreateDate = DateTime.UtcNow;
            this.MonitorType = monitorType;
        }

        /// <summary>
        /// Gets or sets the correlation information for an asynchronous device request.
        /// </summary>
        public IDictionary<string, string> CorrelationData
        {
            get
            {
                return this.correlationData;
            }
            set
            {
                Guard.ArgumentNotNull(value, nameof(value));

                // When entries already exist, the new pairs are merged in with Add, which rejects
                // a key already present; otherwise the caller's dictionary itself becomes the
                // field, so both sides share one instance.
                if (this.correlationData.Count >= 1)
                {
                    foreach (var keyValuePair in value)
                    {
                        this.correlationData.Add(keyValuePair.Key, keyValuePair.Value);
                    }

                    return;
                }
                this.correlationData = value;
            }
        }


        /// <summary>
        /// Time between each attempt to get a result for the device request.
        /// </summary>
        public double Interval { get; set; }

        /// <summary>
        /// Interval to stop giving the device request attempts due to timeout.
        /// </summary>
        public double Timeout { get; set; }

        public DateTime? CreateDate { get; set; }

        public WorkType MonitorType { get; set; }

        private IDictionary<string, string> correlationData;
    }
}
