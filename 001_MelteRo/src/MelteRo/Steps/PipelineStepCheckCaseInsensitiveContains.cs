/*
 * Sets the pipeline's condition code by testing whether the previous step's result contains the
 * operand text, ignoring letter case. When no operand is configured, the step fails with an
 * invalid-input result instead.
 */
using MelteRo.Pipes;
using System;
using System.Linq;

namespace MelteRo.Steps
{
    class PipelineStepCheckCaseInsensitiveContains : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            if (Operand == null)
            {
                stepResult = "ERROR_NULL_OPERAND";
                Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                string message = $@"PipelineStep CheckCaseInsensitiveContains operand is null.  An operand to compare against must be provided.  Input Validation failed.";
                Log.Error(message);
                AddResultDetails(message);
                return false;
            }

            // Expects LastResult to be set. The match outcome is reported only through
            // ConditionCode, and the step result stays the input.
            var resultString = Pipeline.LastResult.ToString();

            // Upper-casing both sides makes the test case-blind. For example, LastResult "Printer
            // READY" with operand "ready" sets the condition true.
            if (resultString.ToUpper().Contains(Operand.ToUpper()) || resultString.ToUpper().Contains(Operand.ToUpper()))
            {
                Pipeline.ConditionCode = true;
                stepResult = Pipeline.LastResult;
                return true;
            }

            Pipeline.ConditionCode = false;
            stepResult = Pipeline.LastResult;
            return true;
        }
    }
}
