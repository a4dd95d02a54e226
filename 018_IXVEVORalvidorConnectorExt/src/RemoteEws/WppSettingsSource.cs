/*
 * Provides the WPP client's settings. The retry delay (1 second), retry count (30) and entity
 * cache timeout (1 day) are fixed here. The invalid cloud-id cache timeout, JamServices URI and
 * web proxy are read from cloud proxy data on each access.
 */
using System;
using System.Net;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;
using IXVEVO.JamServices.Libraries.Wpp;

namespace IXVEVO.Ralvidor.Connector.Ext.RemoteEws
{
    public class WppSettingsSource : IWppSettingsSource
    {
        private readonly ICloudProxyData cloudProxyData;

        public WppSettingsSource(ICloudProxyData cloudProxyData)
        {
            Guard.ArgumentNotNull(cloudProxyData, "cloudProxyData");

            this.cloudProxyData = cloudProxyData;
        }

        /// <summary>
        /// No retry policy is supplied, so the WPP client gets null for it. WppRetryDelay and
        /// WppRetries are the only retry values given.
        /// </summary>
        public double[] WppRetryPolicy
        {
            get { return null; }
        }

        public TimeSpan WppRetryDelay
        {
            get { return TimeSpan.FromSeconds(1); }
        }

        public int WppRetries
        {
            get { return 30; }
        }

        public TimeSpan WppInvalidCloudIdCacheTimeout
        {
            get { return this.cloudProxyData.WppInvalidCloudIdCacheTimeout; }
        }

        public TimeSpan WppEntityCacheTimeout
        {
            get { return TimeSpan.FromDays(1); }
        }

        public string JamServicesUri
        {
            get { return this.cloudProxyData.JamServicesUri; }
        }

        public IWebProxy WebProxy
        {
            get { return this.cloudProxyData.WebProxy; }
        }
    }
}
