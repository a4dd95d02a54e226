/*
 * Defines the shape this step returns from a device read: FeatureEnabled and AutoUnlockTiming as
 * strings, under capitalized JSON key names.
 */
namespace MelteRo.Steps
{
    using Newtonsoft.Json;

    internal class ConsumableAccessGet
    {
        [JsonProperty(PropertyName = "FeatureEnabled")]
        public string FeatureEnabled { get; set; }

        [JsonProperty(PropertyName = "AutoUnlockTiming")]
        public string AutoUnlockTiming { get; set; }
    }
}
