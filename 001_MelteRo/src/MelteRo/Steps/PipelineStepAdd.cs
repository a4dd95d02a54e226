/*
 * Two arithmetic steps that read the previous step's result as an integer string, add or subtract
 * the integer given in Operand, and pass the result on as an invariant-culture string, so further
 * arithmetic steps can chain on it.
 */
using System;
using System.Globalization;

namespace MelteRo.Steps
{
    /// <summary>
    /// adds (or removes) a value from a result
    /// operand is string integer value
    /// </summary>
    internal class PipelineStepAdd : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            string errorMessage;
            // Only a non-null string LastResult passes; a boxed int left by another step fails
            // here with ERROR_TYPE_MISMATCH.
            if (!ValidateInput(typeof(string), out errorMessage))
            {
                stepResult = errorMessage;
                return false;
            }

            // Example: LastResult "7" and Operand "-3" give 4, returned as "4"; non-numeric text
            // throws FormatException, which ExecuteStep copies into the response details and
            // rethrows.
            int operand = Convert.ToInt32(Operand, CultureInfo.InvariantCulture);
            int lastResult = Convert.ToInt32(Pipeline.LastResult, CultureInfo.InvariantCulture);
            int result = lastResult + operand;
            Log.DebugFormat("  PipelineStep #{0} Addition: {1} + {2} = {3}",
                Pipeline.ExecuteNextOrderNumber, lastResult, operand, result);

            stepResult = result.ToString(CultureInfo.InvariantCulture);
            return true;
        }
    }

    /// <summary>
    /// subtracts a value from a result
    /// operand is string integer value
    /// </summary>
    internal partial class PipelineStepSubtract : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            string errorMessage;
            if (!ValidateInput(typeof(string), out errorMessage))
            {
                stepResult = errorMessage;
                return false;
            }

            int operand = Convert.ToInt32(Operand, CultureInfo.InvariantCulture);
            int lastResult = Convert.ToInt32(Pipeline.LastResult, CultureInfo.InvariantCulture);
            // Same checks as the addition step; "7" minus "-3" gives 10, returned as "10".
            int result = lastResult - operand;
            Log.DebugFormat("  PipelineStep #{0} Subtraction: {1} - {2} = {3}",
                Pipeline.ExecuteNextOrderNumber, lastResult, operand, result);

            stepResult = result.ToString(CultureInfo.InvariantCulture);
            return true;
        }
    }
}
