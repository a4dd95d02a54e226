/*
 * Keeps a concurrent map from cloud id to expiry time, marking ids that must not be called. Expiry
 * times come from an IDoNotCallExpiration, and expired entries are removed only when they are
 * checked.
 */
using IXVEVO.Ralvidor.Connector.Base;
using System;
using System.Collections.Concurrent;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    public class DoNotCall : IDoNotCall
    {
        private readonly ConcurrentDictionary<string, DateTime> doNotCall;
        private readonly IDoNotCallExpiration doNotCallExpiration;

        public DoNotCall()
        {
            this.doNotCall = new ConcurrentDictionary<string, DateTime>();
            this.doNotCallExpiration = new DoNotCallExpiration();
        }

        /// <summary>
        /// Takes the expiration policy as a parameter instead of creating the default
        /// DoNotCallExpiration.
        /// </summary>
        internal DoNotCall(IDoNotCallExpiration doNotCallExpiration)
        {
            this.doNotCall = new ConcurrentDictionary<string, DateTime>();
            this.doNotCallExpiration = doNotCallExpiration;
        }

        public void Add(string cloudId)
        {
            // Adding an id that is already present replaces its expiry with a fresh one, so each
            // Add restarts the blocked period.
            this.doNotCall.AddOrUpdate(cloudId, this.doNotCallExpiration.CreateExpiration(), (key, oldValue) => this.doNotCallExpiration.CreateExpiration());
        }

        public bool CannotCall(string cloudId)
        {
            var cannotCall = false;
            DateTime storedDateTime;

            if (this.doNotCall.TryGetValue(cloudId, out storedDateTime))
            {
                // An expired entry is removed and the id reported as callable. An id that was
                // never added is also callable.
                if (this.doNotCallExpiration.IsExpired(storedDateTime))
                {
                    DateTime removedValue;
                    this.doNotCall.TryRemove(cloudId, out removedValue);
                }
                else
                {
                    cannotCall = true;
                }
            }

            return cannotCall;
        }
    }
}
