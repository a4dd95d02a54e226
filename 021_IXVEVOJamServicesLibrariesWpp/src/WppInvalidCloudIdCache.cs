using System;
using System.Collections.Concurrent;
using System.Threading;

namespace IXVEVO.JamServices.Libraries.Wpp
{
    /// <summary>
    /// Remembers each cloud id added for WppInvalidCloudIdCacheTimeout from the time it was added.
    /// </summary>
    internal class WppInvalidCloudIdCache : IWppInvalidCloudIdCache
    {
        private readonly IWppSettingsSource wppSettingsSource;

        private readonly ConcurrentDictionary<string, DateTime> expirations = new ConcurrentDictionary<string, DateTime>();

        public WppInvalidCloudIdCache(IWppSettingsSource wppSettingsSource)
        {
            Guard.ArgumentNotNull(wppSettingsSource, nameof(wppSettingsSource));

            this.wppSettingsSource = wppSettingsSource;
        }

        public void AddToList(string cloudId, IWppAuthSettings authSettings, CancellationToken cancellationToken)
        {
            if (cloudId != null)
            {
                expirations[cloudId] = DateTime.UtcNow + wppSettingsSource.WppInvalidCloudIdCacheTimeout;
            }
        }

        public bool IsOnList(string cloudId)
        {
            if (cloudId == null || !expirations.TryGetValue(cloudId, out var expiration))
            {
                return false;
            }

            if (expiration > DateTime.UtcNow)
            {
                return true;
            }

            expirations.TryRemove(cloudId, out _);

            return false;
        }
    }
}
