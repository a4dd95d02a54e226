/*
 * A process-wide singleton that caches DeviceInstance objects in CacheManager's shared cache,
 * keyed by normalized model and serial number. Whether caching is on, and how long entries live,
 * is read once from this assembly's config file when the singleton is built. AddCache builds the
 * key from the DeviceInstance's own model and serial, while GetCache builds it from the requested
 * access.Identity, so a lookup hits only when the request names the same device after
 * normalization. Failures in either path are logged and swallowed, so callers see only a stored
 * entry, a cached instance, or null.
 */
using System;
using System.Configuration;
using System.Linq;
using MelteRo.Binding;
using EapNetworkLib;

namespace MelteRo
{
    public sealed class DeviceIdCache
    {
        /// <summary>
        /// Singleton Log logger.
        /// </summary>
        private static readonly IEapLogger Log = EapLog.MelteRoraryLog;

        /// <summary>
        /// Singleton instance.
        /// </summary>
        private static readonly DeviceIdCache instance = new DeviceIdCache();

        /// <summary>
        /// Entry lifetime in minutes, handed to CacheManager as an absolute expiration.
        /// CacheEnabled sets it, and it stays 60 unless the config gives a whole number from 15 to
        /// 120.
        /// </summary>
        private int expirationMinutes = DeviceIdCache.ExpirationMinutesDefault;

        private const int ExpirationMinutesDefault = 60; // hardcode default

        /// <summary>
        /// Fixed at construction, so a config change takes effect only in a new process.
        /// </summary>
        private readonly bool deviceIdCacheEnabled;

        /// <summary>
        /// Prevents a default instance of the DeviceIdCache class.
        /// </summary>
        private DeviceIdCache()
        {
            // Runs during static initialization of the instance field. Log is declared above
            // instance, so it is already set when CacheEnabled logs.
            this.deviceIdCacheEnabled = this.CacheEnabled(); // set once when instance is created rather than by each caller
        }

        /// <summary>
        /// Gets the Device ID Cache instance.
        /// </summary>
        public static DeviceIdCache Instance => instance;

        /// <summary>
        /// Add a DeviceInstance object to the cache.
        /// </summary>
        /// <param name="access"></param>
        /// <param name="deviceInstance"></param>
        public void AddCache(DeviceAccess access, DeviceInstance deviceInstance)
        {
            // When caching is off, nothing is stored and only a verbose line is written.
            if (this.deviceIdCacheEnabled)
            {
                    try
                    {
                        // Both the request identity and the instance's model and serial must be
                        // present before anything is stored; otherwise the call only logs.
                        if (access.Identity != null 
                            && !string.IsNullOrEmpty(deviceInstance.DeviceModel)
                            && !string.IsNullOrEmpty(deviceInstance.SerialNumber))
                        {
                            var key = GenerateKey(deviceInstance.DeviceModel, deviceInstance.SerialNumber);
                            Log.Verbose("src=DeviceIdCache, method=AddCache, message=Adding DeviceInstance to cache, Address=" + access.Address + ", DeviceModel=" + deviceInstance.DeviceModel + ", SerialNumber=" + deviceInstance.SerialNumber);
                            // Overwrites any existing entry under the same key and restarts its
                            // expiration from now.
                            CacheManager.Instance.SetCachedData(key, deviceInstance, this.expirationMinutes);
                            Log.Verbose("src=DeviceIdCache, method=AddCache, message=DeviceInstance added to cache, Address=" + access.Address + ", DeviceModel=" + deviceInstance.DeviceModel + ", SerialNumber=" + deviceInstance.SerialNumber);
                        }
                        else
                        {
                            Log.Verbose("src=DeviceIdCache, method=AddCache, message=Criteria not met to retrieve cached DeviceInstance (DeviceModel and/or SerialNumber not specified in request), Address=" + access.Address + ", DeviceModel=" + access.Identity?.DeviceModel + " SerialNumber=" + access.Identity?.SerialNumber);
                        }
                    }
                    catch (Exception e)
                    {
                        // Any exception while storing is logged as a warning and not rethrown, so
                        // the caller is not told the entry was not cached.
                        Log.Warn("src=DeviceIdCache, method=AddCache, message=SetCachedData failure, Address=" + access.Address + ", DeviceModel=" + deviceInstance.DeviceModel + ", SerialNumber=" + deviceInstance.SerialNumber + ", ExceptionMessage=" + e.Message);
                    }
            }
            else
            {
                Log.Verbose("src=DeviceIdCache, method=AddCache, message=DeviceInstance caching disabled.");
            }
        }

        /// <summary>
        /// Get a DeviceInstance from the cache.
        /// </summary>
        /// <param name="access"></param>
        public DeviceInstance GetCache(DeviceAccess access)
        {
            if (this.deviceIdCacheEnabled)
            {
                try
                {
                    // A lookup needs an identity carrying both model and serial, since the key
                    // cannot be built otherwise.
                    if (access.Identity != null 
                        && !string.IsNullOrEmpty(access.Identity.DeviceModel) 
                        && !string.IsNullOrEmpty(access.Identity.SerialNumber))
                    {
                        Log.Verbose("src=DeviceIdCache, method=GetCache, message=Checking cache for DeviceInstance, Address=" + access.Address + ", DeviceModel=" + access.Identity?.DeviceModel + ", SerialNumber=" + access.Identity?.SerialNumber);

                        var key = GenerateKey(access.Identity.DeviceModel, access.Identity.SerialNumber);
                        // Null comes back both for a missing or expired key and for an entry that
                        // is not a DeviceInstance.
                        var deviceInstance = CacheManager.Instance.GetCachedData<DeviceInstance>(key);

                        if (deviceInstance != null)
                        {
                            Log.Verbose("src=DeviceIdCache, method=GetCache, message=Using cached DeviceInstance, Address=" + access.Address + ", DeviceModel=" + access.Identity?.DeviceModel + ", SerialNumber=" + access.Identity?.SerialNumber);
                        }

                        return deviceInstance;
                    }
                    // Reached only when the identity criteria fail; execution then falls through
                    // to return null.
                    Log.Verbose("src=DeviceIdCache, method=GetCache, message=Criteria not met to retrieve cached DeviceInstance (DeviceModel and/or SerialNumber not specified in request).  Address=" + access.Address + ", DeviceModel=" + access.Identity?.DeviceModel + " SerialNumber=" + access.Identity?.SerialNumber);
                }
                catch (Exception e)
                {
                    Log.Warn("src=DeviceIdCache, method=GetCache, message=GetCachedData failure, Address=" + access.Address + ", DeviceModel=" + access.Identity?.DeviceModel + ", SerialNumber=" + access.Identity?.SerialNumber + ", ExceptionMessage=" + e.Message);
                }
            }
            else
            {
                Log.Verbose("src=DeviceIdCache, method=AddCache, message=DeviceInstance caching disabled.");
            }

            // Null covers disabled caching, unmet criteria and lookup exceptions alike.
            return null;
        }

        /// <summary>
        /// Returns true only when the deviceIdCacheEnabled setting equals "true" exactly, which is
        /// case-sensitive. A missing setting makes the Value access throw; the outer catch logs it
        /// and caching stays off.
        /// </summary>
        private bool CacheEnabled()
        {
            var useCache = false;
            this.expirationMinutes = DeviceIdCache.ExpirationMinutesDefault;

            try
            {
                // Opens the configuration file that belongs to this assembly's file location, not
                // the host application's config.
                var appSettings = ConfigurationManager.OpenExeConfiguration(this.GetType().Assembly.Location).AppSettings;

                if (appSettings.Settings["deviceIdCacheEnabled"].Value.Equals("true"))
                {
                    useCache = true;
                    try
                    {
                        // The expiration must parse as an int. A missing or non-numeric value goes
                        // to the inner catch and becomes 60, while caching stays enabled.
                        var expiration = appSettings.Settings["deviceIdCacheExpirationMinutes"].Value;
                        this.expirationMinutes = int.Parse(expiration);
                        // Bounds are inclusive: 15 and 120 are kept, while 10 or 121 fall back to
                        // 60 with a warning.
                        if (this.expirationMinutes < 15 || this.expirationMinutes > 120)
                        {
                            this.expirationMinutes = DeviceIdCache.ExpirationMinutesDefault;
                            Log.Warn($"src=DeviceIdCache, method=AddCache, message=DeviceInstance cache expiration {expiration} is out of range (legal range is 15 to 120 minutes) - defaulting to {DeviceIdCache.ExpirationMinutesDefault} minutes");
                        }
                    }
                    catch (System.Exception er)
                    {
                        Log.Error($"src=DeviceIdCache, method=AddCache, message=Error processing expirationMinutes from MelteRo.dll.config file - defaulting to {DeviceIdCache.ExpirationMinutesDefault} minutes, exceptionMessage={er.Message}");
                        this.expirationMinutes = DeviceIdCache.ExpirationMinutesDefault;
                    }
                }
            }
            catch (System.Exception ex)
            {
                Log.Error("src=DeviceIdCache, method=AddCache, message=Exception encountered processing MelteRo.dll.config, ExceptionMessage=" + ex.Message);
            }

            return useCache;
        }

        private static string GenerateKey(string modelName, string serialNumber)
        {
            // The model is upper-cased and all spaces are removed, while the serial is only
            // upper-cased and trimmed. For example, model "Ab 12" with serial " x9 " gives
            // "AB12X9".
            return modelName.ToUpperInvariant().Replace(" ", "").Trim() + serialNumber.ToUpperInvariant().Trim();
        }
    }
}
