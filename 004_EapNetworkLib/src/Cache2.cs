using System.Collections.Generic;
using System.Linq;

namespace EapNetworkLib
{
    /// <summary>
    /// Implements a utility class that allows you to create a thread-safe 2-dimensional lookup table over a 2-dimensional hash.
    /// </summary>
    /// <typeparam name="TOuterKey">Specifies the type of the keys in the outer/least restrictive (single) hash table.</typeparam>
    /// <typeparam name="TInnerKey">Specifies the type of the keys in the inner/more restrictive (multiple) hash tables.</typeparam>
    /// <typeparam name="TEntryType">Specifies the type of the values stored in the hash - the cached entry itself.</typeparam>
    public class Cache2<TOuterKey, TInnerKey, TEntryType>
    {
        /// <summary>
        /// Single lock object guarding both dictionary levels.
        /// </summary>
        private object sync;

        private Dictionary<TOuterKey, Dictionary<TInnerKey, TEntryType>> cache;

        /// <summary>
        /// Initializes a new instance of the <see cref="Cache2&lt;TOuterKey, TInnerKey, TEntryType&gt;"/> class.
        /// </summary>
        public Cache2()
        {
            this.sync = new object();
            this.cache = new Dictionary<TOuterKey, Dictionary<TInnerKey, TEntryType>>();
        }

        /// <summary>
        /// Adds an entry to the cache.
        /// </summary>
        /// <param name="outerKey">Holds the key into the outer/least restrictive (single) hash table.</param>
        /// <param name="innerKey">Holds the key into the inner/more restrictive (multiple) hash tables.</param>
        /// <param name="entry">Holds the cached entry itself.</param>
        public void Add(TOuterKey outerKey, TInnerKey innerKey, TEntryType entry)
        {
            lock (this.sync)
            {
                if (!this.cache.ContainsKey(outerKey))
                {
                    // The inner table for a new outer key is created on first add.
                    this.cache.Add(outerKey, new Dictionary<TInnerKey, TEntryType>());
                }

                if (!this.cache[outerKey].ContainsKey(innerKey))
                {
                    this.cache[outerKey].Add(innerKey, entry);
                }
                else
                {
                    // Adding an existing pair overwrites its entry instead of throwing.
                    this.cache[outerKey][innerKey] = entry;
                }
            }
        }

        /// <summary>
        /// Finds and returns a copy of all the entries corresponding to the specified outer key.
        /// </summary>
        /// <param name="outerKey">Holds the key into the outer/least restrictive (single) hash table.</param>
        /// <returns>Returns a copy of the found entries, or null if the key is not found.
        /// </returns>
        public Dictionary<TInnerKey, TEntryType> Find(TOuterKey outerKey)
        {
            Dictionary<TInnerKey, TEntryType> retVal = null;

            lock (this.sync)
            {
                if (this.cache.ContainsKey(outerKey))
                {
                    // A shallow copy: callers may change the returned dictionary without affecting
                    // the cache, but entries that are objects are still shared.
                    retVal = this.cache[outerKey].ToDictionary(entry => entry.Key, entry => entry.Value);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Finds and returns the single entry corresponding to the specified key.
        /// </summary>
        /// <param name="outerKey">Holds the key into the outer/least restrictive (single) hash table.</param>
        /// <param name="innerKey">Holds the key into the inner/more restrictive (multiple) hash tables.</param>
        /// <returns>Returns the found entry, or the default value of the entry type if the key is not found.
        /// </returns>
        public TEntryType Find(TOuterKey outerKey, TInnerKey innerKey)
        {
            // A missing key and a stored default value both give the same result, so callers
            // cannot tell them apart.
            TEntryType retVal = default(TEntryType);

            lock (this.sync)
            {
                if (this.cache.ContainsKey(outerKey) && this.cache[outerKey].ContainsKey(innerKey))
                {
                    retVal = this.cache[outerKey][innerKey];
                }
            }

            return retVal;
        }

        /// <summary>
        /// Gets the number of outer keys in the cache.
        /// </summary>
        public int Count
        {
            get
            {
                // Read without the lock, so the count may be stale while another thread adds or
                // clears.
                return this.cache.Count;
            }
        }

        /// <summary>
        /// Deletes all the entries corresponding to a specified key of the outer table from the cache.
        /// </summary>
        /// <param name="outerKey">Holds the outer key.</param>
        public void Clear(TOuterKey outerKey)
        {
            lock (this.sync)
            {
                if (this.cache.ContainsKey(outerKey))
                {
                    // The inner table is emptied before removal, so any copy obtained earlier is
                    // unaffected because Find hands out copies only.
                    this.cache[outerKey].Clear();
                    this.cache.Remove(outerKey);
                }
            }
        }

        /// <summary>
        /// Deletes all the entries from the cache.
        /// </summary>
        public void Clear()
        {
            lock (this.sync)
            {
                foreach (KeyValuePair<TOuterKey, Dictionary<TInnerKey, TEntryType>> entry in this.cache)
                {
                    entry.Value.Clear();
                }

                this.cache.Clear();
            }
        }
    }
}
