/*
 * Merges the pipe-separated list requested for the config item into the pipe-separated list from
 * the previous step. It drops blanks and duplicates and returns the joined union. A request that
 * would grow the list past 50 entries fails with InvalidInput.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
namespace MelteRo.Steps
{
    internal class PipelineStepAppendWithExistingValue : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            try
            {
                stepResult = Pipeline.LastResult;

                List<string> existingValue = Pipeline.LastResult.ToString().Split('|').ToList();

                object valueRequested;
                Pipeline.Parameters.TryGetValue("ConfigItemRequestedValue", out valueRequested);

                List<string> valueToSet = valueRequested.ToString().Split('|').ToList();
                // Union keeps the existing entries first, then adds new ones in request order.
                // Example: "a|b" plus "b|c|" gives "a|b|c".
                List<string> unionList =  existingValue.Union(valueToSet).Where(s => !string.IsNullOrWhiteSpace(s)).ToList().Distinct().ToList();

                //The array is created with size 50, so, the maximum length should not exceed from 50.
                //If the exceeded data are sent to device, a exception will be triggered saying array out-of-bound.
                if (unionList.Count() > 50)
                {
                    // When the list is too long, stepResult is still the unchanged LastResult, and
                    // the failure is reported on ConfigItemResponse rather than on the pipeline.
                    Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                    return false;
                }
                stepResult = string.Join("|", unionList);
                return true;
            }
            catch (Exception ex)
            {
                string details = string.Format("PipelineStepAppendTrustedSite failed", ex.Message);

                Log.Error(details);
                throw ex;
            }
        }
    }


    }
