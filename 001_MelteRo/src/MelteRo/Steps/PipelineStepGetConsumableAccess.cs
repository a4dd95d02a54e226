/*
 * Converts the device's consumable access JSON, held in the pipeline's last result, into the
 * ConsumableAccessGet shape. It reads the featureEnabled and autoUnlockTiming keys, capitalizes
 * the first letter of each value, and serializes both under capitalized key names. An empty reply
 * raises EapItemNotSupportedException. Unparsable JSON or a missing key fails the step with
 * InvalidJsonFormat and passes the raw reply on.
 */
namespace MelteRo.Steps
{
    using EapNetworkLib;
    using EapXmlRepository;
    using HtmlAgilityPack;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Pipes;
    using System;
    using System.IdentityModel.Tokens.Jwt;
    using System.Linq;
    using System.Net.Http;
    using System.Runtime.Caching;
    using System.Runtime.Serialization.Json;
    /// <summary>
    /// step to support ConsumableAccess
    /// </summary>
    internal class PipelineStepGetConsumableAccess : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            string jsonString = string.Empty;
            // LastResult must be non-null here, since ToString is called on it directly; only an
            // empty string form leads to the unsupported-item exception.
            if (string.IsNullOrEmpty(this.Pipeline.LastResult.ToString()))
            {
                PipelineStep.Log.Warn("The value returned from the consumable access url is null or empty");
                this.AddResultDetails("Response from the ConsumableAccess url is null or empty");
                throw new EapItemNotSupportedException();
            }

            try
            {
                // JObject.Parse also rejects JSON whose top level is not an object, such as an
                // array, by throwing JsonReaderException, which the JsonException handler below
                // catches.
                JToken token = JObject.Parse(this.Pipeline.LastResult.ToString());
                // If either key is absent, SelectToken returns null and the reply is reported as
                // invalid json through the JsonException handler.
                object FeatureEnabled = token.SelectToken("featureEnabled");
                object AutoUnlockTiming = token.SelectToken("autoUnlockTiming");
                if (FeatureEnabled == null || AutoUnlockTiming == null)
                {
                    throw new JsonException("A required key is missing from the device json");
                }

                // Example: {"featureEnabled":"true",...} yields True for FeatureEnabled; the rest
                // of each value keeps its casing.
                FeatureEnabled = MapValue(FeatureEnabled.ToString());
                AutoUnlockTiming = MapValue(AutoUnlockTiming.ToString());
                ConsumableAccessGet jsonObject = new ConsumableAccessGet { FeatureEnabled = Convert.ToString(FeatureEnabled), AutoUnlockTiming = Convert.ToString(AutoUnlockTiming) };
                jsonString = JsonConvert.SerializeObject(jsonObject);
                stepResult = jsonString;
                return true;
            }            
            catch (JsonException ser)
            {
                this.AddResultDetails("Invalid json obtained from the device");
                PipelineStep.Log.Error(string.Format("Error in Json Serialization for PipelineStepConsumableAccess: exception= {0}, ", ser) + string.Format("The value from device is  {0}", this.Pipeline.LastResult));
                this.Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                this.Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidJsonFormat;
                stepResult = this.Pipeline.LastResult;
                return false;
            }
        }

        /// <summary>
        /// Uppercases only the first character, e.g. true becomes True and false becomes False;
        /// null and empty strings are returned unchanged.
        /// </summary>
        private string MapValue(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                value = char.ToUpper(value[0]) + value.Substring(1);
            }

            return value;
        }
    }
}
