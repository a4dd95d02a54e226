/*
 * Removes everything from the first '?' in the url parameter and stores the result back; for
 * example, "x/y?a=1" becomes "x/y".
 */
using System;

namespace MelteRo.Steps
{
    class PipelineStepSplitUrl : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            var url = Pipeline.Parameters["url"]?.ToString().Split('?')[0];
            Pipeline.Parameters["url"] = url;
            Log.Info("The required url has been derived " + url);
            stepResult = Pipeline.LastResult;
            return true;
        }
    }
}
