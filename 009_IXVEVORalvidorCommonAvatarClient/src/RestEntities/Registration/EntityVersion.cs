namespace IXVEVO.Ralvidor.Common.AvatarClient.RestEntities.Registration
{
    using System;

    using Newtonsoft.Json;

    /// <summary>
    /// The version of a registered entity and when it was set.
    /// </summary>
    public class EntityVersion
    {
        public EntityVersion(string version, DateTime timestamp)
        {
            this.Version = version;
            this.Timestamp = timestamp;
        }

        [JsonProperty(PropertyName = "version")]
        public string Version { get; set; }

        [JsonProperty(PropertyName = "timestamp")]
        public DateTime Timestamp { get; set; }
    }
}
