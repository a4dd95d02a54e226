using Newtonsoft.Json;
using System;
using System.Diagnostics.CodeAnalysis;

namespace IXVEVO.Ralvidor.Connector.Ext.PrintQuality
{
    /// <summary>
    /// Wire shape of a print quality work result; property names are fixed by the JsonProperty
    /// attributes, so renaming a C# property does not change the JSON.
    /// </summary>
    public class PrintQualityWorkResponse
    {
        [JsonProperty(PropertyName = "testRunMetadata")]
        public string TestRunMetadata { get; set; }

        [JsonProperty(PropertyName = "method")]
        public string Method { get; set; }

        [JsonProperty(PropertyName = "uri")]
        public Uri Uri { get; set; }

        [JsonProperty(PropertyName = "printData")]
        public PrintData PrintData { get; set; }

        /// <summary>
        /// Typed as object so any JSON shape deserializes here without a schema.
        /// </summary>
        [JsonProperty(PropertyName = "commandResult")]
        public object CommandResult { get; set; }

        //
        // Summary:
        //     Gets the execution failure reason. Non null if PIL execution failed.
        [JsonProperty(PropertyName = "result")]
        public string Result { get; set; }

        //
        // Summary:
        //     Gets the reason why execution failed. Non null if PIL execution failed.
        [JsonProperty(PropertyName = "resultDetails")]
        public object ResultDetails { get; set; }
    }
}
