/*
 * Overwrites one element of the "splitArray" pipeline parameter with the previous step's result,
 * at the integer index given by the operand, then stores the array back under the same key. It
 * pairs with the get-split-value step, which reads elements of the same array. The previous result
 * and the operand must both be non-null, and the index must be below the array length; otherwise
 * the step fails and its result holds the reason text.
 */
using System;
using System.Globalization;

namespace MelteRo.Steps
{
    class PipelineStepSetSplitValue : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            if (Pipeline.LastResult == null)
            {
                stepResult = "ERROR_NULL_INPUT";
                string reason = string.Format("pipeline.LastResult is null.  Previous pipeline step probably failed.  Input Validation failed.");

                Log.Error(reason);
                AddResultDetails(reason);
                return false;
            }

            if (Operand == null)
            {
                stepResult = "ERROR_NULL_OPERAND";
                string reason = string.Format("PipelineStep Compare operand is null.  An operand to compare against must be provided.  Input Validation failed.");

                Log.Error(reason);
                AddResultDetails(reason);
                return false;
            }

            object splitArrayObject;
            Pipeline.Parameters.TryGetValue("splitArray", out splitArrayObject);
            string[] splitArray = (string[])splitArrayObject;
            // The joined text is taken before the write, so the debug log shows the array before
            // and after the change; with index 1 it shows "a | b" and then "a | x".
            string splitArrayString = splitArray == null ? string.Empty : string.Join(" | ", splitArray);
            int index = Convert.ToInt32(Operand, CultureInfo.InvariantCulture);

            if (splitArray == null || index >= splitArray.Length)
            {
                string reason = "SetSplitValue: requested index not present.";
                Log.Error(reason);
                stepResult = reason;
                AddResultDetails(reason);
                return false;
            }

            string valueToPlace = (string)Pipeline.LastResult;
            splitArray[index] = valueToPlace;

            // remove and add updated array back to the context
            Pipeline.Parameters.Remove("splitArray");
            Pipeline.Parameters.Add("splitArray", splitArray);

            stepResult = Pipeline.LastResult;

            Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber + " SetSplitValue: " + splitArrayString + "[" + index + "] --> " + string.Join(" | ", splitArray));
            return true;
        }
    }
}
