/*
 * Request body that Json.NET writes as a "version" string and an "acousticsFeatureEnabled" JSON
 * boolean.
 */
using System;
using Newtonsoft.Json;

namespace MelteRo.Steps
{
    internal class acousticsDetail
    {
        [JsonProperty(PropertyName = "version")]
        public string Version { get; set; }

        [JsonProperty(PropertyName = "acousticsFeatureEnabled")]
        public bool AcousticsFeatureEnabled { get; set; }
    }
}
