using System.Collections.Generic;
using MelteRo.Pipes;
using MelteRo.Metadata;

namespace MelteRo.Steps
{
    /// <summary>
    /// Maps each value of a dictionary through mapRaw, then mapNormal, and keeps the keys
    /// unchanged.
    /// </summary>
    class PipelineStepMapDictionary : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            // This is a full featured method to convert the Normal values of a dictionary into Device Raw values.
            // This method expects the following parameters:
            //
            // mapNormal: XML <MapNormal> parsed as a Dictionary, where Key = Normal value (Examples: "true", "Letter", "White")
            // mapRaw:    XML <MapRaw> parsed as a Dictionary, where Key = Normal value (Examples: "true", "Letter", "White")

            // Verify input is present and valid.
            string failureMessage;
            if (!ValidateInput(typeof(Dictionary<string, object>), out failureMessage))
            {
                stepResult = failureMessage;
                return false;
            }


            // Retrieve all parameters and their values.
            object tmp;
            Pipeline.Parameters.TryGetValue("mapNormal", out tmp);
            Dictionary<string, string> mapNormal = (Dictionary<string, string>)tmp;
            if (mapNormal == null)
            {
                string err = string.Format("  PipelineStep #{0} MapDictionary: cannot find required parameter 'mapNormal'", Pipeline.ExecuteNextOrderNumber);
                Log.Error(err);
                AddResultDetails(err);
                stepResult = "ERROR_MISSING_MAP_INPUT";
                Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.MappingFailed;
                return false;
            }
            Pipeline.Parameters.TryGetValue("mapRaw", out tmp);
            Dictionary<string, string> mapRaw = (Dictionary<string, string>)tmp;
            if (mapRaw == null)
            {
                string err = string.Format("  PipelineStep #{0} MapDictionary: cannot find required parameter 'mapRaw'", Pipeline.ExecuteNextOrderNumber);
                Log.Error(err);
                AddResultDetails(err);
                stepResult = "ERROR_MISSING_MAP_INPUT";
                Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.MappingFailed;
                return false;
            }

            string mapValue;
            int index = 0;
            Dictionary<string, object> lastResult = (Dictionary<string, object>)Pipeline.LastResult;
            Dictionary<string, object> mappedResult = new Dictionary<string, object>();
            // Fails as a whole on the first value it cannot map, so no partial result is returned.
            foreach (KeyValuePair<string, object> entry in lastResult)
            {
                string entryValue = (string)entry.Value;
                if (!mapRaw.TryGetValue(entryValue, out mapValue) && !mapNormal.TryGetValue(entryValue, out mapValue))
                {
                    string err = string.Format("  PipelineStep #{0} MapDictionary: cannot find mapping value for: '{1}' at index {2}", Pipeline.ExecuteNextOrderNumber, entryValue, index);
                    Log.Error(err);
                    AddResultDetails(err);
                    stepResult = "ERROR_MAPPING_FAILED";
                    Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.MappingFailed;
                    return false;
                }
                Log.DebugFormat("  PipelineStep #{0} MapDictionary[{1}]: {2} --> {3}", Pipeline.ExecuteNextOrderNumber, index++, entryValue, mapValue);
                mappedResult.Add(entry.Key, mapValue);
            }

            stepResult = mappedResult;
            return true;
        }
    }
}
