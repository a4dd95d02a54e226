/*
 * Stores the pipeline's last result in Pipeline.GlobalVariables under a key given by the Operand.
 * The key is either the operand as written or, when it has a $ prefix, the value of an existing
 * global variable. The last result passes through unchanged as the step result.
 */
using System;
using MelteRo.Pipes;
using MelteRo.Metadata;
using System.Collections.Generic;
using MelteRo.Binding;

namespace MelteRo.Steps
{
    class PipelineStepSetGlobalVariable : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            string globalVarKey;

            // Default behavior is that the step will return the input value.
            if (Pipeline.LastResult == null)
            {
                stepResult = "ERROR_NULL_INPUT";
                string err = string.Format("pipeline.LastResult is null.  Previous pipeline step probably failed.  Input Validation failed.");
                Log.Error(err);
                AddResultDetails(err);
                return false;
            }
            if (Operand == null)
            {
                stepResult = "ERROR_NULL_OPERAND";
                string err = string.Format("PipelineStep SetParameter operand is null.  An operand to compare against must be provided.  Input Validation failed.");
                Log.Error(err);
                AddResultDetails(err);
                return false;
            }
            if (Operand.StartsWith("$"))
            {
                object val;
                string key = Operand.Replace("$", string.Empty);
                // With Operand "$target" and GlobalVariables["target"] set to "Speed", the value
                // is stored under "Speed". An unset or null target counts as an error rather than
                // falling back to some key.
                if (!Pipeline.GlobalVariables.TryGetValue(key, out val) || val == null)
                {
                    stepResult = "ERROR_UNSET_GLOBAL_VARIABLE";
                    string err = string.Format("Global variable '{0}' named by the operand is not set.  Input Validation failed.", key);
                    Log.Error(err);
                    AddResultDetails(err);
                    return false;
                }
                Operand = val.ToString();
            }

            globalVarKey = Operand;
            // Removing before adding overwrites any earlier value; Add alone would throw on an
            // existing key.
            Pipeline.GlobalVariables.Remove(globalVarKey);
            Pipeline.GlobalVariables.Add(globalVarKey, Pipeline.LastResult);
            stepResult = Pipeline.LastResult;
            Log.DebugFormat("  PipelineStep #{0} SetGlobalVariable: {1} = {2}", Pipeline.ExecuteNextOrderNumber, globalVarKey, Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(stepResult));
            return true;
        }
    }
}
