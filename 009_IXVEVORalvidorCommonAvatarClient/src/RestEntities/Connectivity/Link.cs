namespace IXVEVO.Ralvidor.Common.AvatarClient.RestEntities.Connectivity
{
    using Newtonsoft.Json;

    /// <summary>
    /// A link to one of an entity's connectivity configurations.
    /// </summary>
    public class Link
    {
        /// <summary>
        /// Gets or sets what the link leads to ("self": the configuration itself, "signal": the signal endpoint).
        /// </summary>
        [JsonProperty(PropertyName = "rel")]
        public string Rel { get; set; }

        /// <summary>
        /// Gets or sets the absolute address of the link.
        /// </summary>
        [JsonProperty(PropertyName = "href")]
        public string Href { get; set; }
    }
}
