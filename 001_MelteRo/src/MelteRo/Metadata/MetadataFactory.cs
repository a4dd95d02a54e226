using System.Collections.Concurrent;

namespace MelteRo.Metadata
{
    /// <summary>
    /// Hands out the metadata of configuration items, one instance per item id.
    /// </summary>
    public static class MetadataFactory
    {
        private static readonly ConcurrentDictionary<string, ConfigItemMetadata> ConfigItemMetadataCache = new ConcurrentDictionary<string, ConfigItemMetadata>();

        /// <summary>
        /// Gets the metadata of a configuration item of BindingItems.xml.
        /// </summary>
        /// <param name="configItemId">The configuration item id.</param>
        /// <returns>The item's metadata; throws an EapException when the id is a package item.</returns>
        public static ConfigItemMetadata GetConfigItemMetadata(string configItemId)
        {
            return ConfigItemMetadataCache.GetOrAdd(configItemId, id => new ConfigItemMetadata(id));
        }
    }
}
