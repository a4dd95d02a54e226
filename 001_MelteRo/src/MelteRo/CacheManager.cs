namespace MelteRo
{
    using System.Runtime.Caching;

    using EapNetworkLib;

    /// <summary>
    /// This class manages caching general things within the Eap Device Library
    /// </summary>
    public sealed class CacheManager
    {
        /// <summary>
        /// The cache policy expiration interval
        /// </summary>
        public const int PolicyExpiration = 15;

        /// <summary>
        /// The data cache used by the device capability data
        /// </summary>
        private readonly MemoryCache deviceCache = new MemoryCache("DeviceCache");

        /// <summary>
        /// Singleton Log logger.
        /// </summary>
        private static readonly IEapLogger Log = EapLog.MelteRoraryLog;

        /// <summary>
        /// Singleton instance.
        /// </summary>
        private static readonly CacheManager instance = new CacheManager();

        /// <summary>
        /// Prevents a default instance of the CacheManager class.
        /// </summary>
        /// <remarks>Immediately cache capabilities on instantiation</remarks>
        private CacheManager()
        {
            // Runs once, when the static singleton field is first initialized, so the cache
            // settings are logged a single time per process.
            CacheCapabilities();
        }

        /// <summary>
        /// Gets the Cache Manager instance.
        /// </summary>
        public static CacheManager Instance => instance;

        /// <summary>
        /// Log the default Cache capabilities when instanciated
        /// </summary>
        public void CacheCapabilities()
        {
            Log.Verbose("Cache Name = " + deviceCache.Name);
            Log.Verbose("Cache Memory Limit = " + deviceCache.CacheMemoryLimit);
            Log.Verbose("Cache Physical Memory Limit = " + deviceCache.PhysicalMemoryLimit);
            Log.Verbose("Cache Polling Interval = " + deviceCache.PollingInterval);
            Log.Verbose("Cache Default Capabilities = " + deviceCache.DefaultCacheCapabilities);
        }

        /// <summary>
        /// Get a count of the amount of cached data
        /// </summary>
        /// <returns>number of cached items</returns>
        public long CachedItemsCount()
        {
            // The count can include entries that have expired but not yet been removed by the
            // cache's polling.
            return deviceCache.GetCount();
        }

        /// <summary>
        /// Get some data from the cache
        /// </summary>
        /// <typeparam name="T">Type to be cached</typeparam>
        /// <param name="cacheKey">Key to lookup in the cache</param>
        /// <returns>Cached data or null if key not in cache (or cast to T fails)</returns>
        public T GetCachedData<T>(string cacheKey)
            where T : class
        {
            // A missing key, an expired entry, or an entry stored under a different type all
            // return null, so callers cannot tell these cases apart.
            return deviceCache.Get(cacheKey) as T;
        }

        /// <summary>
        /// Put some data in the cache. Data is inserted with default policy of 15 minutes
        /// </summary>
        /// <typeparam name="T">Type to be cached</typeparam>
        /// <param name="cacheKey">Cachekey</param>
        /// <param name="dataToCache">Data to cache</param>
        /// <param name="expirationMinutes">Minutes until the data expires</param>
        public void SetCachedData<T>(string cacheKey, T dataToCache, int expirationMinutes = PolicyExpiration)
            where T : class
        {
            // Expiry is absolute from the moment of insertion and is not extended by reads; 15
            // minutes from 10:00 local time expires at 10:15 no matter how often the item is
            // fetched.
            var policy = new CacheItemPolicy { AbsoluteExpiration = new System.DateTimeOffset(System.DateTime.Now.AddMinutes(expirationMinutes)) };
            // Set replaces any existing entry under the same key, so re-adding a device restarts
            // its expiry.
            deviceCache.Set(cacheKey, dataToCache, policy);
        }
    }
}
