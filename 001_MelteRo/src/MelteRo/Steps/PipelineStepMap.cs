using System.Collections.Generic;
using MelteRo.Pipes;
using MelteRo.Metadata;

namespace MelteRo.Steps
{
    /// <summary>
    /// Maps a single Normal value to a Device Raw value, or to a list of raw values from
    /// "mapRawList".
    /// </summary>
    class PipelineStepMap : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            // This is a full featured method to convert Normal values into Device Raw values.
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
                stepResult = "ERROR_MISSING_MAP_INPUT";
                string err = string.Format("  PipelineStep #{0} Map: cannot find required parameter 'mapNormal' {1}", Pipeline.ExecuteNextOrderNumber, stepResult);
                Log.Error(err);
                AddResultDetails(err);
                Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.MappingFailed;
                return false;
            }
            Pipeline.Parameters.TryGetValue("mapRaw", out tmp);
            Dictionary<string, string> mapRaw = (Dictionary<string, string>)tmp;
            if (mapRaw == null)
            {
                stepResult = "ERROR_MISSING_MAP_INPUT";
                string err = string.Format("  PipelineStep #{0} Map: cannot find required parameter 'mapRaw' {1}", Pipeline.ExecuteNextOrderNumber, stepResult);
                Log.Error(err);
                AddResultDetails(err);
                Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.MappingFailed;
                return false;
            }

            Pipeline.Parameters.TryGetValue("mapRawList", out tmp);
            // Unlike the other maps, "mapRawList" has no null check; when it is absent,
            // TryGetValue below throws NullReferenceException.
            Dictionary<string, List<string>> mapRawList = (Dictionary<string, List<string>>)tmp;
                    
            List<string> valueList;
            string mapValue;
            string lastResult = (string)Pipeline.LastResult;
            // A hit in mapRawList returns a List<string>, so the next step must accept a list as
            // well as a string.
            if (!mapRawList.TryGetValue(lastResult, out valueList))
            {
                // Check if the map value exists in mapRaw first.  If so, pass the same value on to the device.
                if (!mapRaw.TryGetValue(lastResult, out mapValue) && !mapNormal.TryGetValue(lastResult, out mapValue))
                {
                    string err = string.Format("  PipelineStep #{0} Map: cannot find mapping value for: '{1}'", Pipeline.ExecuteNextOrderNumber, lastResult);
                    Log.Error(err);
                    AddResultDetails(err);
                    stepResult = "ERROR_MAPPING_FAILED";
                    Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.MappingFailed;
                    return false;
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
