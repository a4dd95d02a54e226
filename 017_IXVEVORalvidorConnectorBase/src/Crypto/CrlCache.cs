namespace IXVEVO.Ralvidor.Connector.Base.Crypto
{
    using System;
    using System.Collections.Concurrent;
    using System.Security.Cryptography.X509Certificates;
    using IXVEVO.Ralvidor.Common.Diagnostic;

    /// <summary>
    /// Internal cache item representation for CRL cache.
    /// </summary>
    public class CrlCacheItem
    {
        /// <summary>
        /// Gets or sets time expiration for this item.
        /// </summary>
        public DateTime Expiration { get; set; }

        /// <summary>
        /// Gets or sets CRL stored in cache.
        /// </summary>
        public X509CertificateRevocationList Crl { get; set; }
    }

    /// <summary>
    /// Cache for CRL data.
    /// When a CRL is added, the timestamp is checked from the connector settings and set accordingly.
    /// The timeout is configured in the settings on connector and is part of cloud proxy settings.
    /// </summary>
    public sealed class CrlCache : ICrlCache
    {
        /// <summary>
        /// The tracer to be used for logging.
        /// </summary>
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(CrlCache));

        /// <summary>
        /// The connector settings.
        /// </summary>
        private readonly ICloudProxyData connectorSettings;

        /// <summary>
        /// Map of string to cached item. keys are mapped to crl cache items.
        /// </summary>
        private readonly ConcurrentDictionary<string, CrlCacheItem> keyToCacheItems = new ConcurrentDictionary<string, CrlCacheItem>();

        /// <summary>
        /// Initializes a new instance of the <see cref="CrlCache"/> class.
        /// </summary>
        /// <param name="connectorSettings">Connector settings.</param>
        public CrlCache(ICloudProxyData connectorSettings)
        {
            // Settings are not null-checked here; a null value would surface as an exception
            // inside AddCrl, which is caught and turned into false.
            this.connectorSettings = connectorSettings;
        }

        /// <summary>
        /// Adds CRL to the cache for a given key.
        /// </summary>
        /// <param name="key">Key for the CRL.</param>
        /// <param name="crl">CRL that will be cached.</param>
        /// <returns>True if the EntryObject is added successfully. False otherwise.</returns>
        public bool AddCrl(string key, X509CertificateRevocationList crl)
        {
            // Check for empty values in parameters.
            if (!string.IsNullOrEmpty(key) && crl != null)
            {
                // If cache already contains the crl, update it. Otherwise add it to the cache.
                try
                {
                    // Expiry is fixed at insert time from the current threshold in UTC; for
                    // example a threshold of 24 at 10:00 UTC expires at 10:00 UTC the next day. A
                    // later change to the setting does not affect entries already cached.
                    var newEntry = new CrlCacheItem() { Expiration = DateTime.UtcNow.AddHours(this.connectorSettings.CrlDownloadThresholdInHours), Crl = crl };

                    // The existing item is changed in place on update, so a reader holding that
                    // item can see the new expiry together with the old CRL for a moment.
                    this.keyToCacheItems.AddOrUpdate(
                        key,
                        (string s) =>
                        {
                            return newEntry;
                        },
                        (string k, CrlCacheItem t) =>
                        {
                            t.Expiration = newEntry.Expiration;
                            t.Crl = newEntry.Crl;
                            return t;
                        });

                    // True means the entry was stored or refreshed; adding twice with one key
                    // replaces the earlier CRL and restarts its expiry.
                    return true;
                }
                catch (Exception e)
                {
                    CrlCache.Tracer.ErrorMsg("Failed to add CRL to cache, exception=" + e.GetType().Name + ", exceptionMessage=" + e.Message);
                    return false;
                }
            }
            else
            {
                CrlCache.Tracer.ErrorMsg("Encountered one or more parameters errors in Add. " + (string.IsNullOrEmpty(key) ? "Parameter 'key' must not be null or empty." : string.Empty) + (crl == null ? "Parameter 'crl' must not be null." : string.Empty));
                return false;
            }
        }

        /// <summary>
        /// Gets CRL for a given key.
        /// </summary>
        /// <param name="key">Key for the CRL.</param>
        /// <returns>CRL if the key exists. Null if the key does not exist.</returns>
        public X509CertificateRevocationList GetCrl(string key)
        {
            // Check for empty values in parameters.
            if (!string.IsNullOrEmpty(key))
            {
                try
                {
                    CrlCacheItem crlFromMap = null;
                    // A missing key and an expired entry both return null, so callers cannot tell
                    // them apart.
                    if (!this.keyToCacheItems.TryGetValue(key, out crlFromMap))
                    {
                        // Check to see if the CRL exists in cache.
                        // If the key doesn't exist, return null.
                        return null;
                    }

                    // If the CRL has expired, return null.
                    return CrlCache.Expired(crlFromMap) == false ? crlFromMap.Crl : null;
                }
                catch (Exception e)
                {
                    CrlCache.Tracer.ErrorMsg("Failed to get CRL for " + key + " from the crl cache, exception=" + e.GetType().Name + ", exceptionMessage=" + e.Message);
                    return null;
                }
            }
            else
            {
                CrlCache.Tracer.ErrorMsg("In call to Get, parameter 'key' cannot be null or empty");

                return null;
            }
        }

        /// <summary>
        /// Checks if a given CRL has expired.
        /// </summary>
        /// <param name="item">CRL.</param>
        /// <returns>True if the crl has expired. False otherwise.</returns>
        private static bool Expired(CrlCacheItem item)
        {
            // The comparison is strict, so an entry is still returned at the exact instant of its
            // expiry.
            return item.Expiration < DateTime.UtcNow;
        }
    }
}
