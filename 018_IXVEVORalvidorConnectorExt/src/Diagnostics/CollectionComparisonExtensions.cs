namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Extension methods for comparing collections.
    /// </summary>
    public static class CollectionComparisonExtensions
    {
        /// <summary>
        /// Determines if two string to string dictionaries are equivalent.
        /// </summary>
        /// <param name="dictionary">This dictionary</param>
        /// <param name="other">The dictionary to check against</param>
        /// <returns>If both dictionaries are equivalent</returns>
        public static bool StringToStringDictionaryEquals(this Dictionary<string, string> dictionary, IReadOnlyDictionary<string, string> other)
        {
            if (dictionary == null)
            {
                return false;
            }

            if (other == null)
            {
                return false;
            }

            // Equal counts plus a full key intersection means both dictionaries hold the same key
            // set.
            if (dictionary.Count != other.Count)
            {
                return false;
            }

            var keysReadOnlyList = dictionary.Keys.Intersect(other.Keys).ToList();

            if (dictionary.Count != keysReadOnlyList.Count)
            {
                return false;
            }

            // Values are compared per key, so each key must map to the same value in both
            // dictionaries.
            return dictionary.All(kvp => kvp.Value == other[kvp.Key]);
        }

        /// <summary>
        /// Gets a hashcode for the dictionary
        /// </summary>
        /// <typeparam name="T">The dictionary value type</typeparam>
        /// <param name="dictionary">The dictionary</param>
        /// <returns>Hash code of the dictionary</returns>
        public static int GetDictionaryHashCode<T>(this Dictionary<string, T> dictionary)
        {
            // XOR makes the result independent of entry order. An empty dictionary hashes to the
            // seed, and a null value throws on GetHashCode.
            return dictionary.Select(kvp => kvp.Key.GetHashCode() ^ kvp.Value.GetHashCode()).Aggregate(0, (entryHash, nextEntryHash) => entryHash ^ nextEntryHash);
        }

        /// <summary>
        /// Gets a hashcode for the enumerable
        /// </summary>
        /// <typeparam name="T">The enumerable type, must implement GetHashCode</typeparam>
        /// <param name="element">The set</param>
        /// <returns>Hash code of the set</returns>
        public static int GetEnumerableHashCode<T>(this IEnumerable<T> element)
        {
            // XOR is order-insensitive, so {1,2} and {2,1} hash alike and equal elements cancel in
            // pairs. An empty sequence hashes to the seed, and a null element throws.
            return element.Select(e => e.GetHashCode()).Aggregate(0, (e, next) => e ^ next);
        }
    }
}
