/*
 * Sets the condition code to true when the version in the previous result is lower than the
 * "compareTo" pipeline parameter. For example, "1.2.3" against "1.10" gives true. The result
 * passes through unchanged.
 */
using System;
using MelteRo.Pipes;

namespace MelteRo.Steps
{
    class PipelineStepCompareVersion : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            Pipeline.Parameters.TryGetValue("compareTo", out var param);

            try
            {
                var version1 = new Version(param?.ToString());
                var version2 = new Version(Pipeline.LastResult?.ToString());

                Pipeline.ConditionCode = version2.CompareTo(version1) < 0;
                Log.Debug($@"PipelineStepCompareVersion: The condition code is {Pipeline.ConditionCode}");
            }
            catch (ArgumentException)
            {
                Log.Error("PipelineStepCompareVersion: version has fewer than two components or more than four components");
                throw;
            }

            stepResult = Pipeline.LastResult;

            return true;
        }
    }
}
