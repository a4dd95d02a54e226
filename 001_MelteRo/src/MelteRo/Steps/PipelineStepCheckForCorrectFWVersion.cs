/*
 * Sets the condition code to whether the number before the first underscore of the previous result
 * lies strictly between two bounds. The result itself passes through unchanged.
 */
using MelteRo.Pipes;
using System;

namespace MelteRo.Steps
{
    class PipelineStepCheckForCorrectFWVersion : PipelineStep
    {
        const int startFW = 2507010;
        const int finalFW = 2553998;

        protected override bool Execute(out object stepResult)
        {
            var responseString = Pipeline.LastResult?.ToString();
            try
            {
                if (!string.IsNullOrEmpty(responseString))
                {
                    // For example, "2510000_01" yields 2510000, which lies inside the bounds. An
                    // empty result or a parse failure leaves ConditionCode as it was.
                    var fwNumber = Convert.ToInt32(responseString.Split('_').GetValue(0));
                    Pipeline.ConditionCode = startFW < fwNumber && fwNumber < finalFW;
                }
            }
            catch(Exception e)
            {
                AddingExceptionToResultDetails(e);
            }
            stepResult = Pipeline.LastResult;
            return true;
        }
    }
}
