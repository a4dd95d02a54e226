/*
 * Adds TryGetValue to OrderedDictionary in two forms, by key and by position; each reports whether
 * the entry exists and yields its value, or null when it is absent.
 */
namespace MelteRo.Pipes
{
    using System.Collections.Specialized;

    public static class OrderedDictionaryExtensions
    {
        public static bool TryGetValue(this OrderedDictionary dict, string key, out object value)
        {
            bool contains = dict.Contains(key);
            value = contains ? dict[key] : null;
            return contains;
        }

        public static bool TryGetValue(this OrderedDictionary dict, int index, out object value)
        {
            bool contains = index < dict.Count;
            value = contains ? dict[index] : null;
            return contains;
        }
    }
}
