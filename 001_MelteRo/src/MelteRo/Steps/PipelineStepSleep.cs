using System;
using System.Collections.Concurrent;
using System.Globalization;
using MelteRo.Pipes;

namespace MelteRo.Steps
{
    /// <summary>
    /// Pauses the pipeline for a number of whole seconds and passes the previous result through
    /// unchanged.
    /// </summary>
    internal class PipelineStepSleep : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            if (Operand == null)
            {
                stepResult = "ERROR_NULL_OPERAND";
                string message = string.Format("PipelineStep Sleep operand is null.  An operand to define the length of sleep must be provided.  Input Validation failed.");
                Log.Error(message);
                AddResultDetails(message);
                return false;
            }

            string sleepValue;
            // A "$" prefix means the operand names a pipeline parameter; otherwise it is the
            // literal number of seconds.
            string variableName = Operand.Replace("$", string.Empty);
            if (Operand.StartsWith("$"))
            {
                object variableValue;
                Pipeline.Parameters.TryGetValue(variableName, out variableValue);
                // A missing parameter leaves sleepValue null, and Convert.ToInt32(null) yields 0,
                // so the step then does not pause at all.
                sleepValue = variableValue?.ToString();
            }
            else
            {
                sleepValue = Operand;
            }

            // The operand is in seconds and is multiplied by 1000 for milliseconds, e.g. "5"
            // sleeps 5000 ms.
            ThreadManager.Sleep(Convert.ToInt32(sleepValue, CultureInfo.InvariantCulture) * 1000, "phase=item execution or model resolution, step=execute sleep transform");
            Log.Debug(string.Format("  PipelineStep #{0} Sleep: slept for {1} seconds.", Pipeline.ExecuteNextOrderNumber, sleepValue));

            stepResult = Pipeline.LastResult;
            return true;
        }
    }
}
