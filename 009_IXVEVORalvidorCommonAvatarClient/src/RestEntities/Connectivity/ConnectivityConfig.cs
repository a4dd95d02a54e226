namespace IXVEVO.Ralvidor.Common.AvatarClient.RestEntities.Connectivity
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Newtonsoft.Json;

    /// <summary>
    /// The connectivity configuration that the cloud gives an entity for its signal loop.
    /// </summary>
    public class ConnectivityConfig
    {
        /// <summary>
        /// Gets or sets the version of the configuration.
        /// </summary>
        [JsonProperty(PropertyName = "version")]
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the device descriptor: the cloud's number for this configuration, sent back with each signal request.
        /// </summary>
        [JsonProperty(PropertyName = "descriptor")]
        public int Descriptor { get; set; }

        /// <summary>
        /// Gets or sets the id of the signal collection the entity belongs to (at most 4 characters).
        /// </summary>
        [JsonProperty(PropertyName = "collection_id")]
        public string CollectionId { get; set; }

        /// <summary>
        /// Gets or sets the seconds between two signal requests.
        /// </summary>
        [JsonProperty(PropertyName = "signal_interval")]
        public int SignalInterval { get; set; }

        /// <summary>
        /// Gets or sets the services the cloud can signal; the position of a name is its bit in the signal bitmap.
        /// </summary>
        [JsonProperty(PropertyName = "services")]
        public IList<string> Services { get; set; }

        /// <summary>
        /// Gets or sets the links of the configuration ("self", "signal").
        /// </summary>
        [JsonProperty(PropertyName = "links")]
        public IList<Link> Links { get; set; }

        /// <summary>
        /// Gets the address of the link with the given relation, or null when there is none.
        /// </summary>
        /// <param name="rel">The relation of the link.</param>
        /// <returns>The link's address.</returns>
        public Uri GetLink(string rel)
        {
            var link = (this.Links ?? Enumerable.Empty<Link>()).FirstOrDefault(l => string.Equals(l.Rel, rel, StringComparison.OrdinalIgnoreCase));
            return link == null || string.IsNullOrEmpty(link.Href) ? null : new Uri(link.Href);
        }
    }
}
