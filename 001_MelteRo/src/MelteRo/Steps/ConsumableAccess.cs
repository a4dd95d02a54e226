/*
 * Defines the JSON body sent to the device to set consumable access: a version plus the
 * featureEnabled and autoUnlockTiming values, all as strings.
 */
namespace MelteRo.Steps
{
    using Newtonsoft.Json;

    internal class ConsumableAccess
    {
        [JsonProperty(PropertyName = "version")]
        public string Version { get; set; }

        [JsonProperty(PropertyName = "featureEnabled")]
        public string FeatureEnabled { get; set; }

        [JsonProperty(PropertyName = "autoUnlockTiming")]
        public string AutoUnlockTiming { get; set; }
    }
}
