using System.Collections.Generic;
using MelteRo.Pipes;
using MelteRo.Metadata;

namespace MelteRo.Steps
{
    /// <summary>
    /// Maps each value in a List&lt;object&gt; through mapRaw, then mapNormal, and fails on the
    /// first value it cannot map.
    /// </summary>
    class PipelineStepMapList : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            // This is a full featured method to convert Normal value lists into Device Raw value lists.
            // This method expects the following parameters:
            //
            // mapNormal: XML <MapNormal> parsed as a Dictionary, where Key = Normal value (Examples: "true", "Letter", "White")
            // mapRaw:    XML <MapRaw> parsed as a Dictionary, where Key = Normal value (Examples: "true", "Letter", "White")

            // Verify input is present and valid.
            string failureMessage;
            if (!ValidateInput(typeof(List<object>), out failureMessage))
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
                string err = string.Format("  PipelineStep #{0} MapList: cannot find required parameter 'mapNormal'", Pipeline.ExecuteNextOrderNumber);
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
                string err = string.Format("  PipelineStep #{0} MapList: cannot find required parameter 'mapRaw'", Pipeline.ExecuteNextOrderNumber);
                Log.Error(err);
                AddResultDetails(err);
                stepResult = "ERROR_MISSING_MAP_INPUT";
                Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.MappingFailed;
                return false;
            }

            string mapValue;
            int index = 0;
            List<object> lastResult = (List<object>)Pipeline.LastResult;
            List<object> mappedResult = new List<object>();
            // The foreach casts each item to string and throws if any item is not a string.
            foreach (string value in lastResult)
            {
                if (!mapRaw.TryGetValue(value, out mapValue) && !mapNormal.TryGetValue(value, out mapValue))
                {
                    // The message names MapDictionary although it is raised from this step.
                    string err = string.Format("  PipelineStep #{0} MapDictionary: cannot find mapping value for: '{1}' at index {2}", Pipeline.ExecuteNextOrderNumber, value, index);
                    Log.Error(err);
                    AddResultDetails(err);
                    stepResult = "ERROR_MAPPING_FAILED";
                    Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.MappingFailed;
                    return false;
                }
                // index advances only after a successful map, so the error message reports the
                // 0-based position of the failing item.
                Log.DebugFormat("  PipelineStep #{0} MapList[{1}]: {2} --> {3}", Pipeline.ExecuteNextOrderNumber, index++, value, mapValue);
                mappedResult.Add(mapValue);
            }
            
            stepResult = mappedResult;
            return true;
        }
    }
}
