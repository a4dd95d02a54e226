/*
 * Sets the condition code by checking whether the previous step's string result exactly equals one
 * of several pipe-separated alternatives in the operand. A missing input or operand fails the step
 * with an invalid-input result before any comparison. Otherwise the step always succeeds and
 * passes the input through unchanged, so later steps branch on ConditionCode rather than on the
 * step result.
 */
using MelteRo.Pipes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelteRo.Steps
{
    class PipelineStepCompareList : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            if (Pipeline.LastResult == null)
            {
                stepResult = "ERROR_NULL_INPUT";
                Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                string message = $@"pipeline.LastResult is null.  Previous pipeline step probably failed.  Input Validation failed.";
                Log.Error(message);
                AddResultDetails(message);
                return false;
            }
            if (Operand == null)
            {
                stepResult = "ERROR_NULL_OPERAND";
                Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                string message = $@"PipelineStep Compare operand is null.  An operand to compare against must be provided.  Input Validation failed.";
                Log.Error(message);
                AddResultDetails(message);
                return false;
            }

            List<string> list = new List<string>();
            // An operand of "A|B|C" gives three alternatives. A doubled separator such as "A||B"
            // adds an empty alternative, which matches an empty result.
            list.AddRange(Operand.Split('|'));

            // The cast requires LastResult to be a string; any other type throws here rather than
            // being converted.
            string s = (string)Pipeline.LastResult;

            // Matching is exact and case-sensitive, so "b" does not match an operand of "A|B".
            if (list.Contains(s))
            {
                Log.Debug(
                    $@"  PipelineStep #{Pipeline.ExecuteNextOrderNumber} Compare results: {Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(s)} == {Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(Operand)}");
                Pipeline.ConditionCode = true;
            }
            else
            {
                Log.Debug(
                    $@"  PipelineStep #{Pipeline.ExecuteNextOrderNumber} Compare results: {Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(s)} != {Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(Operand)}");
                Pipeline.ConditionCode = false;
            }

            Log.Debug($@"    Compare set pipeline.ConditionCode to: {Pipeline.ConditionCode}");

            stepResult = Pipeline.LastResult;
            return true;
        }
    }
}
