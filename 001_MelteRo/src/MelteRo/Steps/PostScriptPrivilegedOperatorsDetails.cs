/*
 * Request body that Json.NET writes as "version" and "postscriptSetParamOperatorsEnabled" keys;
 * both values are strings, not booleans.
 */
using System;
using Newtonsoft.Json;

namespace MelteRo.Steps
{
    internal class PostScriptPrivilegedOperatorsDetails
    {
        [JsonProperty(PropertyName = "version")]
        public string Version { get; set; }

        [JsonProperty(PropertyName = "postscriptSetParamOperatorsEnabled")]
        public string PostscriptSetParamOperatorsEnabled { get; set; }
    }
}
