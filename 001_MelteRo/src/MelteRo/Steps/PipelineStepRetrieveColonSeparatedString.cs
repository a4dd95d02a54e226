/*
 * Turns the pipe-separated previous result into a colon-separated one, for example "a|b|c" into
 * "a:b:c", and always returns true.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelteRo.Steps
{
    internal class PipelineStepRetrieveColonSeparatedString : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            String[] finalValue = Pipeline.LastResult.ToString().Split('|');
            List<string> lastResult = finalValue.ToList();
            stepResult = string.Join(":", lastResult);
            return true;
        }
    }
}
