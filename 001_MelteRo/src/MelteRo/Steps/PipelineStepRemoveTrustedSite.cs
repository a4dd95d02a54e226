/*
 * Removes every entry that appears in the requested pipe-separated value from the pipe-separated
 * list in the previous result. The remaining entries are returned joined with "|".
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelteRo.Steps
{
    internal class PipelineStepRemoveTrustedSite : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            try
            {
                String[] list = Pipeline.LastResult.ToString().Split('|');
                List<string> lasresult = new List<string>();
                List<string> removedList = new List<string>();
                object lastRes;
                // If the parameter is missing, lastRes stays null, and its ToString throws into
                // the catch, which logs and rethrows.
                Pipeline.Parameters.TryGetValue("ConfigItemRequestedValue", out lastRes);
                lasresult = lastRes.ToString().Split('|').ToList();
                // Except also removes duplicates and keeps first-seen order. Example: "a|b|a|c"
                // minus "b" gives "a|c".
                removedList = list.Except(lasresult).ToList();
                stepResult = string.Join("|", removedList);
                return true;
            }
            catch (Exception ex)
            {
                string details = string.Format("PipelineStepRemoveTrustedSite failed", ex.Message);

                Log.Error(details);
                throw ex;
            }
        }
    }
}
