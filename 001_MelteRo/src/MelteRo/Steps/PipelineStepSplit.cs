/*
 * Splits the previous step's string result on the operand character and stores the pieces in the
 * pipeline parameters under "splitArray", where UnSplit later reads them. The step result passes
 * LastResult through unchanged.
 */
using System;
using System.Globalization;
using MelteRo.Reflection;

namespace MelteRo.Steps
{
    [EapPipelineStep("Split")]
    internal class PipelineStepSplit : PipelineStep
    {
        protected override Boolean Execute(out object stepResult)
        {

            // A null input and a null operand are checked before ValidateInput, and each gives its
            // own error result.
            if (Pipeline.LastResult == null)
            {
                stepResult = "ERROR_NULL_INPUT";
                string message1 = string.Format("pipeline.LastResult is null.  Previous pipeline step probably failed.  Input Validation failed.");
                PipelineStep.Log.Error(message1);
                AddResultDetails(message1);
                return false;
            }

            if (Operand == null)
            {
                stepResult = "ERROR_NULL_OPERAND";
                string message1 = string.Format("PipelineStep Compare operand is null.  An operand to compare against must be provided.  Input Validation failed.");
                PipelineStep.Log.Error(message1);
                AddResultDetails(message1);
                return false;
            }

            String message = null;
            // ValidateInput must accept LastResult as a String before the cast below.
            if (!this.ValidateInput(typeof(String), out message))
            {
                stepResult = message;
                return false;
            }

            Char splitChar = Convert.ToChar(Operand, CultureInfo.InvariantCulture);
            String lastResult = (String)Pipeline.LastResult;
            // Example: "a,b,,c" with operand "," gives { "a", "b", "", "c" }; an empty piece
            // between two adjacent separators is kept.
            String[] SplitArray = lastResult.Split(splitChar);

            // UnSplit reads the pieces back from this fixed "splitArray" key.
            Pipeline.Parameters.Add("splitArray", SplitArray);
            stepResult = Pipeline.LastResult;
            PipelineStep.Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber.ToString() + " Split: " + lastResult + " --> " + String.Join(" | ", SplitArray));
            return true;
        }
    }
}
