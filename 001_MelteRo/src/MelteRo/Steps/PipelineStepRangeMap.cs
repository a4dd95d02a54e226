/*
 * Turns the pipeline's last result, a numeric string, into a normal value by finding which raw
 * range it falls in among the RangeMapItem entries supplied as a parameter. If the range list is
 * missing or no range matches, the step sets the mapping-failed result reason on the config item
 * response and returns false.
 */
using System;
using System.Collections.Generic;
using MelteRo.Pipes;
using MelteRo.Metadata;

namespace MelteRo.Steps
{
    class PipelineStepRangeMap : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            // Converts a numeric Device Raw value into a Normal value.
            // This method expects the following parameter:
            //
            // listRangeMapItems: a list of RangeMapItem objects, each mapping the raw range
            //    MinRawValue..MaxRawValue to a NormalValue.

            // Verify input is present and valid.
            string failureMessage;
            if (!ValidateInput(typeof(string), out failureMessage))
            {
                stepResult = failureMessage;
                return false;
            }


            // Retrieve all parameters and their values.
            object tmp;
            Pipeline.Parameters.TryGetValue("listRangeMapItems", out tmp);
            List<RangeMapItem> listRangeMapItems = (List<RangeMapItem>)tmp;
            if (listRangeMapItems == null)
            {
                string err = string.Format("  PipelineStep #{0} RangeMap: cannot find required parameter 'listRangeMapItems'", Pipeline.ExecuteNextOrderNumber);
                Log.Error(err);
                AddResultDetails(err);
                stepResult = "ERROR_MISSING_MAP_INPUT";
                Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.MappingFailed;
                return false;
            }

            string mapValue = null;
            string lastResult = (string)Pipeline.LastResult;
            // Convert.ToInt32 throws FormatException for non-numeric text and OverflowException
            // for values outside Int32, and it turns a null string into 0.
            int val = Convert.ToInt32(lastResult);
            // Both bounds are inclusive, and the loop does not stop at the first match, so when
            // ranges overlap the last matching item wins. For example, 5 with ranges 0..10 → A and
            // 5..9 → B maps to B.
            foreach (RangeMapItem path in listRangeMapItems)
            {
                if (val >= path.MinRawValue && val <= path.MaxRawValue)
                {
                    mapValue = path.NormalValue;
                }
            }
            // Null here means no range matched, which includes the case of an empty range list.
            if (mapValue == null)
            {
                string err = string.Format("  PipelineStep #{0} RangeMap: cannot find mapping value for: '{1}'", Pipeline.ExecuteNextOrderNumber, lastResult);
                Log.Error(err);
                AddResultDetails(err);
                stepResult = "ERROR_MAPPING_FAILED";
                Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.MappingFailed;
                return false;
            }
            stepResult = mapValue;

            Log.DebugFormat("  PipelineStep #{0} RangeMap: {1} --> {2}", Pipeline.ExecuteNextOrderNumber, lastResult, stepResult);
            return true;
        }
    }
}
