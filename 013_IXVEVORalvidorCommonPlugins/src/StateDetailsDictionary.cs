/*
 * Wraps a private dictionary from detail names to lists of strings, so one name can collect
 * several values. Every Add overload and the indexer setter merge new values into an existing list
 * rather than replacing it. Reads, removals, counts and enumeration go straight to the inner
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Common.Plugins
{
    /// <summary>
    /// Represents detailed information about the state of an operation.
    /// </summary>
    public class StateDetailsDictionary : IDictionary<string, List<string>>
    {
        private readonly Dictionary<string, List<string>> details = new Dictionary<string, List<string>>();

        public IEnumerator<KeyValuePair<string, List<string>>> GetEnumerator()
        {
            return details.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #region Add

        /// <summary>
        /// Adds detailed information to the result.
        /// </summary>
        /// <param name="name">The name of the information to add. This cannot be null</param>
        /// <param name="value">The value of the information to add. This cannot be null or an empty string.</param>
        public void Add(string name, string value)
        {
            Guard.ArgumentNotNullOrWhiteSpace(name, nameof(name));
            Guard.ArgumentNotNullOrEmpty(value, nameof(value));

            if (details.ContainsKey(name))
            {
                // The list overload can store a null list for a new key, so a fresh list is
                // created here before appending.
                if (details[name] == null)
                {
                    details[name] = new List<string>();
                }

                details[name].Add(value);
                return;
            }

            details.Add(name, new List<string>() {value});
        }

        public void Add(KeyValuePair<string, List<string>> item)
        {
            // A null or empty key is dropped silently, unlike the string overload, which rejects
            // it through Guard.
            if (string.IsNullOrEmpty(item.Key))
            {
                return;
            }
            this.Add(item.Key, item.Value);
        }

        public void Add(string key, List<string> value)
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }

            if (details.ContainsKey(key))
            {
                // Appends to the stored list: existing ["a"] plus ["b","c"] becomes ["a","b","c"].
                details[key].AddRange(value);
                return;
            }

            // Stores the caller's list instance itself, so later changes the caller makes to that
            // list show up here.
            details.Add(key, value);
        }

        public void Add(NameValueCollection items)
        {
            if (items != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    // The values under each key are copied into a new list; a null key from the
                    // collection is then dropped by the list overload.
                    var valueArray = new List<string>(items.GetValues(i));
                    this.Add(items.GetKey(i), valueArray);
                }
            }
        }

        public void Add(StateDetailsDictionary items)
        {
            if (items != null)
            {
                foreach(string key in items.Keys)
                {
                    // For a key that is new here, the other dictionary's list instance is stored,
                    // so both dictionaries share it.
                    this.Add(key, items[key]);
                }
            }
        }

        #endregion Add

        public void Clear()
        {
            details.Clear();
        }

        public bool Contains(KeyValuePair<string, List<string>> item)
        {
            // Only the key is compared; the list in the pair is ignored, and Remove below behaves
            // the same way.
            return details.ContainsKey(item.Key);
        }

        public void CopyTo(KeyValuePair<string, List<string>>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<string, List<string>>>)details).CopyTo(array, arrayIndex);
        }

        public bool Remove(KeyValuePair<string, List<string>> item)
        {
            return details.Remove(item.Key);
        }

        public int Count
        {
            get { return details.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool ContainsKey(string key)
        {
            return details.ContainsKey(key);
        }

        public bool Remove(string key)
        {
            return details.Remove(key);
        }

        public bool TryGetValue(string key, out List<string> value)
        {
            return details.TryGetValue(key, out value);
        }

        public List<string> this[string key]
        {
            get
            {
                return details[key];
            }
            set
            {
                // The setter merges instead of replacing: assigning ["x"] to a key that holds
                // ["a"] leaves ["a","x"].
                Add(key, value);
            }
        }

        public System.Collections.Generic.ICollection<string> Keys
        {
            get { return details.Keys; }
        }

        public System.Collections.Generic.ICollection<List<string>> Values
        {
            get { return details.Values; }
        }
    }
}
