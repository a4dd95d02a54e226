/*
 * Stores objects by string key in an in-process MemoryCache limited to 10 MB and 10 percent of
 * physical memory, with an absolute expiration counted in hours from the current UTC time.
 */
using System;
using System.Collections.Specialized;
using System.Runtime.Caching;

namespace MelteRo
{
    public class DefaultPersistence: IDevicePersistence<string, object, double?>
    {
        private readonly MemoryCache deviceInformationCache;
        private const int DefaultExpirationHours = 24;

        public DefaultPersistence()
        {
            var config = new NameValueCollection() {
                { "physicalMemoryLimitPercentage", "10" },
                { "cacheMemoryLimitMegabytes", "10" }
            };

            this.deviceInformationCache = new MemoryCache("DeviceInformation", config);
        }

        public void Set(string key, object value, double? expirationTime)
        {
            // The expiration is in hours: null means 24 hours and 0.5 means 30 minutes from now.
            DateTimeOffset expiration = !expirationTime.HasValue
                ? DateTimeOffset.UtcNow.AddHours(DefaultExpirationHours)
                : DateTimeOffset.UtcNow.AddHours(expirationTime.Value);

            deviceInformationCache.Set(key, value, expiration);
        }

        public object Get(string key)
        {
            return deviceInformationCache.Get(key);
        }
    }
}
