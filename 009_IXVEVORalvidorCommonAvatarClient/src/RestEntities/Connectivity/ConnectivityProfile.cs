namespace IXVEVO.Ralvidor.Common.AvatarClient.RestEntities.Connectivity
{
    using System.Collections.Generic;

    using Newtonsoft.Json;

    /// <summary>
    /// The connectivity profile that an entity posts to ask the cloud for its connectivity configuration.
    /// </summary>
    public class ConnectivityProfile
    {
        /// <summary>
        /// Gets or sets the version of the profile.
        /// </summary>
        [JsonProperty(PropertyName = "version")]
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the cloud id of the entity.
        /// </summary>
        [JsonProperty(PropertyName = "entity_id")]
        public string EntityId { get; set; }

        /// <summary>
        /// Gets or sets the names of the services that the entity can run when signaled.
        /// </summary>
        [JsonProperty(PropertyName = "services")]
        public IList<string> Services { get; set; }
    }
}
