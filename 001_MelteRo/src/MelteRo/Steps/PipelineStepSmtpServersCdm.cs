/*
 * Collects the server addresses that jsonPath selects in the previous step's JSON into a
 * dictionary keyed "0", "1", ... in selection order, and returns it converted to a string. Each
 * address, and then the whole dictionary, passes through TypeConverter with the value type named
 * by dictionaryItemType. An empty last result or no matches fail as value not present. Every
 * handled error ends the step with false instead of propagating.
 */
using MelteRo.Binding;
using MelteRo.Metadata;
using MelteRo.Pipes;
using log4net;
using McoTranslation.Message;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelteRo.Steps
{
    /**
     * <summary>Create a list of email server list.</summary>
     */
    internal class PipelineStepSmtpServersCdm : PipelineStep
    {
        /// <summary>
        /// Falls back to NetworkManager unless a value is assigned; Execute itself makes no network
        /// call.
        /// </summary>
        internal INetworkManagerJsonRest JsonRest
        {
            private get { return jsonRest ?? NetworkManager; }
            set { jsonRest = value; }
        }
        private INetworkManagerJsonRest jsonRest;
        /// <summary>Create a list of email server addresses.</summary>
        /// <param name="stepResult"></param>
        /// <returns></returns>
        protected override bool Execute(out object stepResult)
        {
            var listDict = new Dictionary<string, object>();
            var counter = 0;
            string value = null;

            try
            {
                Pipeline.Parameters.TryGetValue("dictionaryItemType", out object dictionaryItemType);

                string stringValue;
                // A null LastResult throws here and is handled by the general catch, which fails
                // the step with an unknown reason.
                string lastResult = Pipeline.LastResult.ToString();
                Pipeline.Parameters.TryGetValue("jsonPath", out object jsonPath);
                // A jsonPath that is not a string fails this cast and ends the same way.
                string jpath = (string)jsonPath;

                // The (string) conversion needs each selected token to be a scalar value; an
                // object or array token throws, and the general handler catches it.
                List<string> addressList = lastResult.Equals(string.Empty) ? null : ((JObject)JObject.Parse(lastResult)).SelectTokens(jpath)?.Select(t => (string)t).ToList();

                if (addressList == null || addressList.Count == 0)
                {
                    var noValueLog = string.Format(" PipelineStep #{0} SmtpServersCdm Failed. Value not present.",
                                                   Pipeline.ExecuteNextOrderNumber);
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.ValueNotPresent;
                    Log.Error(noValueLog);
                    stepResult = string.Empty;
                    AddResultDetails(noValueLog);

                    return false;
                }

                // Parsed case-insensitively; a missing or unknown type name is caught by the
                // general handler.
                var valueType =
                    (ValueTypeType)Enum.Parse(typeof(ValueTypeType), (string)dictionaryItemType, true);

                foreach (string address in addressList)
                {
                    // Each address is converted on its own before the dictionary is converted as a
                    // whole.
                    stringValue = TypeConverter.TypedValueToStringValue(address, valueType);
                    listDict.Add(counter.ToString(), stringValue);
                    counter++;
                }

                value = TypeConverter.TypedDictionaryToStringDictionary(listDict, valueType);
            }
            catch (JsonSerializationException jsonEx)
            {
                // Kept ahead of the JsonException handler because JsonSerializationException
                // derives from JsonException.
                Log.Debug($"Error in Json Serialization: exception {jsonEx}");
                stepResult = string.Empty;
                Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                AddResultDetails(jsonEx.Message);

                return false;
            }
            catch (JsonException jsonEx)
            {
                // Malformed JSON is reported as invalid input on ConfigItemResponse.
                stepResult = string.Empty;

                Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                Log.Error($"Invalid JsonFormat Input: exception {jsonEx}");
                AddResultDetails(jsonEx.Message);

                return false;
            }
            catch (Exception ex)
            {
                // All other errors set an unknown failure on the pipeline itself and return false.
                Log.Debug($"Exception:" + ex.Message);
                Pipeline.Result = McoResultCode.Failed;
                Pipeline.ResultReason = McoResultReason.Unknown;

                stepResult = string.Empty;
                AddResultDetails(ex.InnerException != null ? ex.InnerException.Message : ex.Message);
                return false;
            }

            stepResult = value;

            return true;
        }
    }
}
