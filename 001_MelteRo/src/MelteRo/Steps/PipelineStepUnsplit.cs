/*
 * Joins the string array that Split stored under "splitArray", using the operand as separator, and
 * returns the joined string as the step result.
 */
using System;
using System.Linq;
using System.Globalization;
using MelteRo.Reflection;

namespace MelteRo.Steps
{
    [EapPipelineStep("UnSplit")]
    internal class PipelineStepUnSplit : PipelineStep
    {
        protected override Boolean Execute(out object stepResult)
        {
            if (Operand == null)
            {
                stepResult = "ERROR_NULL_OPERAND";
                string message1 = string.Format("PipelineStep Compare operand is null.  An operand to compare against must be provided.  Input Validation failed.");
                PipelineStep.Log.Error(message1);
                AddResultDetails(message1);
                return false;
            }

            object testSplitArray;
            // A Split step must have stored "splitArray" first; otherwise splitArray is null and
            // string.Join throws ArgumentNullException.
            this.Pipeline.Parameters.TryGetValue("splitArray", out testSplitArray);

            var splitArray = (String[])testSplitArray;
            // Example: { "a", "b", "", "c" } with operand "-" gives "a-b--c". The separator is a
            // full string and need not match the character Split used.
            string unSplitString = string.Join(Convert.ToString(Operand, CultureInfo.InvariantCulture), splitArray);
             stepResult = unSplitString;
            PipelineStep.Log.Debug(
             "  PipelineStep #" + this.Pipeline.ExecuteNextOrderNumber.ToString() + " UnSplit: " + String.Join(" | ", splitArray) + " --> " + stepResult);
            return true;
        }
    }
}
