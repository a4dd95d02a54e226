/*
 * Reads one element of the "splitArray" pipeline parameter, at the integer index given by the
 * operand, and returns it as the step result. The array is put there by other steps, such as the
 * set-split-value step, which overwrites elements of the same array in place. A null operand, a
 * missing array or an index at or past the array's end fails the step. An array whose first
 * element is empty returns "NotSupported" instead, unless the request is CertCreateCSR.
 */
using System;
using System.Globalization;

namespace MelteRo.Steps
{
    class PipelineStepGetSplitValue : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            if (Operand == null)
            {
                stepResult = "ERROR_NULL_OPERAND";
                string reason = string.Format("PipelineStep Compare operand is null.  An operand to compare against must be provided.  Input Validation failed.");

                Log.Error(reason);
                AddResultDetails(reason);
                return false;
            }

            string configItemId = Pipeline.ConfigItemRequest.ConfigItemId;

            object splitArrayObject;
            Pipeline.Parameters.TryGetValue("splitArray", out splitArrayObject);

            string[] splitArray = (string[])splitArrayObject;
            int index = Convert.ToInt32(Operand, CultureInfo.InvariantCulture);

            if (splitArray == null || index >= splitArray.Length)
            {
                string reason = "GetSplitValue: requested index not present.";
                Log.Error(reason);
                stepResult = "";
                AddResultDetails(reason);
                return false;
            }
            // for certifications this will be unsupported -- checks for this specific page at 0th element of splitArray to help with backwards compatibility
            if (splitArray[0].Equals(""))
            {
                // Only CertCreateCSR goes on to the normal lookup; every other config item gets a
                // successful "NotSupported" result rather than an error.
                if(configItemId != "CertCreateCSR")
                {
                    stepResult = "NotSupported";
                    return true;
                }
            }

            string returnValue = splitArray[index];
            stepResult = returnValue;

            Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber + " GetSplitValue: " + string.Join(" | ", splitArray) + "[" + index + "] --> " + returnValue);
            return true;
        }
    }
}
