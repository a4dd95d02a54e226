using System;
using System.Net;

namespace IXVEVO.JamServices.Libraries.Wpp
{
    /// <summary>
    /// Settings the Wpp client reads: retries, cache lifetimes, the JamServices address and the proxy.
    /// </summary>
    public interface IWppSettingsSource
    {
        /// <summary>
        /// Seconds to wait after each failed attempt; null means WppRetries attempts with WppRetryDelay between them.
        /// </summary>
        double[] WppRetryPolicy { get; }

        TimeSpan WppRetryDelay { get; }

        int WppRetries { get; }

        /// <summary>
        /// How long a cloud id known not to exist is answered with 404 without calling out.
        /// </summary>
        TimeSpan WppInvalidCloudIdCacheTimeout { get; }

        /// <summary>
        /// How long an entity address from JamServices is kept.
        /// </summary>
        TimeSpan WppEntityCacheTimeout { get; }

        /// <summary>
        /// Base address of JamServices.
        /// </summary>
        string JamServicesUri { get; }

        /// <summary>
        /// The proxy to use, or null for none.
        /// </summary>
        IWebProxy WebProxy { get; }
    }
}
