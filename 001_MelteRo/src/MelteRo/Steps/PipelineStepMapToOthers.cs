using System.Collections.Generic;
using MelteRo.Pipes;
using MelteRo.Metadata;

namespace MelteRo.Steps
{
    /// <summary>
    /// Works like Map, except that an unmapped value gives "Others" and success rather than a
    /// failure.
    /// </summary>
    class PipelineStepMapToOthers : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            // This is a full featured method to convert Normal values into Device Raw values.
            // A value without a mapping is returned as "Others". 
            //
            // This method expects the following parameters:
            //
            // mapNormal: XML <MapNormal> parsed as a Dictionary, where Key = Normal value (Examples: "true", "Letter", "White")
            // mapRaw:    XML <MapRaw> parsed as a Dictionary, where Key = Normal value (Examples: "true", "Letter", "White")

            // Verify input is present and valid.
            string failureMessage;
            if (!ValidateInput(typeof(string), out failureMessage))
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
                string err = string.Format("  PipelineStep #{0} Map: cannot find required parameter 'mapNormal'", Pipeline.ExecuteNextOrderNumber);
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
                string err = string.Format("  PipelineStep #{0} Map: cannot find required parameter 'mapRaw'", Pipeline.ExecuteNextOrderNumber);
                Log.Error(err);
                AddResultDetails(err);
                stepResult = "ERROR_MISSING_MAP_INPUT";
                Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.MappingFailed;
                return false;
            }

            Pipeline.Parameters.TryGetValue("mapRawList", out tmp);
            // Like Map, this step throws if "mapRawList" is absent, because it is not checked for
            // null.
            Dictionary<string, List<string>> mapRawList = (Dictionary<string, List<string>>)tmp;

            List<string> valueList;
            string mapValue;
            string lastResult = (string)Pipeline.LastResult;
            if (!mapRawList.TryGetValue(lastResult, out valueList))
            {
                // Check if the map value exists in mapRaw first.  If so, pass the same value on to the device.
                if (!mapRaw.TryGetValue(lastResult, out mapValue) && !mapNormal.TryGetValue(lastResult, out mapValue))
                {
                    string err = string.Format("PipelineStep #{0} Map: cannot find mapping value for: '{1}'", Pipeline.ExecuteNextOrderNumber, lastResult);
                    Log.Error(err);
                    // No result details and no MappingFailed reason are set here, so the pipeline
                    // still counts the step as a success.
                    stepResult = "Others";
                    return true;
                }
                stepResult = mapValue;
            }
            else
            {
                stepResult = valueList;
            }

            Log.DebugFormat("  PipelineStep #{0} Map: {1} --> {2}", Pipeline.ExecuteNextOrderNumber, lastResult, stepResult);
            return true;
        }
    }
}
