using System;

namespace MelteRo.Steps
{
    /// <summary>
    /// This transformation gets a global variable out of the device's data dictionary in memory
    /// </summary>
    internal class PipelineStepGetGlobalVariable : PipelineStep
    {
        /// <summary>
        /// Returns the global variable named by Operand, or an empty string when that variable is
        /// absent.
        /// </summary>
        protected override bool Execute(out object stepResult)
        {
            object rawGlobalVariable;

            if (Operand == null)
            {
                stepResult = "ERROR_NULL_OPERAND";
                var msg = string.Format("PipelineStep GetGlobalVariable operand is null.  An operand to compare against must be provided.  Input Validation failed.");
                Log.Error(msg);
                AddResultDetails(msg);
                return false;
            }

            // A "$" operand is indirect: the named global holds the key of the global to return.
            // Every "$" is removed.
            if (Operand.StartsWith("$"))
            {
                var globalVariableKey = Operand.Replace("$", string.Empty);
                Pipeline.GlobalVariables.TryGetValue(globalVariableKey, out rawGlobalVariable);
                // A missing indirect global leaves rawGlobalVariable null, and an empty string is returned.
                if (rawGlobalVariable == null)
                {
                    stepResult = string.Empty;
                    return true;
                }
                // Operand is replaced for later use.
                Operand = rawGlobalVariable.ToString();
            }

            var key = Operand;
            Pipeline.GlobalVariables.TryGetValue(key, out rawGlobalVariable);
            if (rawGlobalVariable == null)
            {
                // Absent and null globals both come out as an empty string, so they cannot be told
                // apart.
                rawGlobalVariable = string.Empty;
            }
            stepResult = rawGlobalVariable;
            // The value is masked by the config item before it is logged.
            Log.DebugFormat("  PipelineStep #{0} GetGlobalVariable: {1} = {2}", Pipeline.ExecuteNextOrderNumber, key, Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(stepResult));
            return true;
        }
    }
}
