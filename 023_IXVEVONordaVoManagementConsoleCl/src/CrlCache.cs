/*
 * Keeps one process-wide, thread-safe store of parsed revocation lists keyed by string, each
 * stamped with an expiry computed from the ThresholdValue app setting. Callers reach the single
 * instance through CrlCacheInstance, put lists in with AddCrl and read them with GetCrl. GetCrl
 * hides expired items by returning null rather than removing them. Both methods log and return
 * false or null instead of throwing.
 */
using System;
using System.Collections.Concurrent;
using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;
using System.Configuration;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Common
{
    public sealed class CrlCache : ICrlCache 
    {
        private readonly ConcurrentDictionary<string, CrlCacheItem> keyToCacheItems;
        /// <summary>
        /// Volatile so that a thread which skips the lock in CrlCacheInstance never sees the
        /// reference before construction finishes.
        /// </summary>
        private static volatile CrlCache instance;
        private static object syncRootCrlCacheInstance = new Object();
        
        private CrlCache()
        {
            keyToCacheItems = new ConcurrentDictionary<string, CrlCacheItem>();

        }
        public static CrlCache CrlCacheInstance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance is
                // built, and the inner test stops two racing threads from each creating one.
                if (instance == null)
                {
                    lock (syncRootCrlCacheInstance)
                    {
                        if (instance == null)
                        {
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.HttpHandlerApplication, "Creating CRL Cache Instance");
                            instance = new CrlCache();
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.HttpHandlerApplication, "Created CRL Cache Instance");

                        }
                    }
                }

                return instance;
            }
        }

        public bool AddCrl(string key, X509CertificateRevocationList crl)
        {
            if (!string.IsNullOrEmpty(key) && crl != null)
            {
                try
                {
                    // The setting is a count of hours parsed with the current culture: "12" gives
                    // now plus 12 hours, and "0.5" gives now plus 30 minutes. A missing or
                    // non-numeric value throws, and the catch below turns that into a false
                    // result.
                    var threshold = float.Parse(ConfigurationManager.AppSettings["ThresholdValue"]);
                    var cacheItem = new CrlCacheItem
                    {
                        Expiration = DateTime.UtcNow.AddHours(threshold), Crl = crl
                    };

                    // A new key stores cacheItem, while an existing key keeps its item object and
                    // has its expiry and list overwritten in place.
                    keyToCacheItems.AddOrUpdate(key,
                           s => cacheItem, 
                           (k, t) => { t.Expiration = cacheItem.Expiration; t.Crl = cacheItem.Crl; return t; });
                    
                    return true;
                }
                catch (Exception ex)
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Exception, "Exception::CrlCacheItem:AddCrl():Failed to add CRL to cache:" + ex.Message);
                    return false;
                }
            }

            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Exception, "Exception::CrlCacheItem:AddCrl():Encountered one or more parameters errors in Add");
            return false;
        }

        public X509CertificateRevocationList GetCrl(string key) 
        {
            if (!string.IsNullOrEmpty(key))
            {
                try
                {
                    CrlCacheItem item;
                    if(!keyToCacheItems.TryGetValue(key, out item))
                    {
                        return null;
                    }
                    // Expired items stay in the dictionary and are only filtered out here.
                    return Expired(item) ? null : item.Crl;
                }
                catch (Exception ex)
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Exception, "Exception::CrlCacheItem:GetCrl():Failed to get CRL for  from the crl cache:" + ex.Message);
                    return null;
                }
            }
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Exception, "Exception::CrlCacheItem:AddCrl():In call to Get, parameter 'key' cannot be null or empty");
            return null;
        }

        static bool Expired(CrlCacheItem item)
        {
            // The test is strictly less than, so an item is still served at the exact moment of
            // its expiry.
            return item.Expiration < DateTime.UtcNow;
        }
    } 
}
