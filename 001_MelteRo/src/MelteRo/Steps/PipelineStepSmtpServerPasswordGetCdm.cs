/*
 * Turns the credential objects that jsonPath selects in the previous step's JSON into a dictionary
 * of password states, keyed "0", "1", ... in selection order. Each entry is SET or NOT_SET
 * depending on its isPasswordSet field, so only the presence of a password is reported.
 * TypeConverter turns the dictionary into a string using the value type named in
 * dictionaryItemType. An empty last result or no matches fail the step as value not present.
 */
using MelteRo.Binding;
using MelteRo.Metadata;
using McoTranslation.Message;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelteRo.Steps
{
    /**
      * <summary>Create a list of email server passwords.</summary>
      */
    internal class PipelineStepSmtpServerPasswordGetCdm : PipelineStep
    {
        internal const string SET = "SET_UnknownMatch";
        internal const string NOT_SET = "NOT_SET";

        /// <summary>Create a list of email server password states.</summary>
        /// <param name="stepResult"></param>
        /// <returns></returns>
        protected override bool Execute(out object stepResult)
        {
            string value = null;
            var counter = 0;
            var listDict = new Dictionary<string, object>();
            string lastResult = Pipeline.LastResult?.ToString();

            try
            {
                Pipeline.Parameters.TryGetValue("dictionaryItemType", out object dictionaryItemType);

                Pipeline.Parameters.TryGetValue("jsonPath", out object jsonPath);
                string jpath = jsonPath?.ToString();

                // A null last result throws at Equals and ends in the general handler; malformed
                // JSON, or JSON whose root is not an object, raises a JsonException.
                List<JToken> serverPasswordList = lastResult.Equals(string.Empty) ? null : ((JObject)JObject.Parse(lastResult)).SelectTokens(jpath).ToList();

                if (serverPasswordList == null || serverPasswordList.Count == 0)
                {
                    var noValueLog = string.Format(" PipelineStep #{0} SmtpServerPasswordGetCdm Failed. Value not present on device.",
                                                   Pipeline.ExecuteNextOrderNumber);
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.ValueNotPresent;
                    Log.Error(noValueLog);

                    stepResult = string.Empty;
                    AddResultDetails(noValueLog);

                    return false;
                }

                // Parsed case-insensitively; a missing or unknown type name throws and is rethrown
                // by the general handler.
                var valueType =
                    (ValueTypeType)Enum.Parse(typeof(ValueTypeType), (string)dictionaryItemType, true);

                foreach (JToken userCredential in serverPasswordList)
                {
                    string isPasswordSet = userCredential.SelectToken("isPasswordSet")?.ToString();

                    // Only the text "true", in any letter case, counts as set; a missing or any other
                    // value gives NOT_SET.
                    if (!string.IsNullOrEmpty(isPasswordSet) && isPasswordSet.Equals("true", StringComparison.OrdinalIgnoreCase))
                    {
                        listDict.Add(counter.ToString(), SET);
                    }
                    else
                        listDict.Add(counter.ToString(), NOT_SET);

                    counter++;
                }

                // The dictionary holds only the SET and NOT_SET markers, never a password value.
                value = TypeConverter.TypedDictionaryToStringDictionary(listDict, valueType);

            }
            catch (JsonException jsonEx)
            {
                stepResult = string.Empty;

                // Malformed JSON fails the step as invalid input and returns false instead of
                // rethrowing.
                Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                Log.Error($"Invalid JsonFormat in PipelineStepSmtpServerPasswordGetCdm: exception {jsonEx}");
                AddResultDetails(jsonEx.Message);

                return false;

            }
            catch (Exception ex)
            {
                // Other errors are logged, recorded with the inner message when present, and
                // rethrown.
                Log.Debug($"Exception:" + ex.Message);

                stepResult = string.Empty;
                AddResultDetails(ex.InnerException != null ? ex.InnerException.Message : ex.Message);
                throw ex;
            }

            stepResult = value;

            return true;
        }
    }
}
