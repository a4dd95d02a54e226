using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace MelteRo.Steps
{
    /// <summary>
    /// Picks the configured message whose language equals the language code returned by the
    /// previous step.
    /// </summary>
    internal class PipelineStepServiceInvocationForOldFW : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            var pipelineStepService = new PipelineStepServiceInvocation();
            object value = null;
            string language;

            try
            {
                object messaging;
                Pipeline.Parameters.TryGetValue("serviceCalledMessaging", out messaging);                                                           //fetching value stored in xml variable 
                language = (Pipeline.LastResult).ToString();                                                                                        //fetching language code from xra
                (from item in JArray.Parse(messaging.ToString())
                 select new { language = (string)item["language"], message = (string)item["message"] }).ToList().ForEach((x) =>                   //to extract the messsage when it is equal to language code returned by xra   
                 {
                     if (x.language.Equals(language))
                     {
                         value = x.message;
                     }

                 });

                // When no language matches, the step returns an empty string instead of failing.
                if (value == null)                                            //if none of the language code in xml file is equal to code returned by xra enabling gracefull return
                {
                    value = string.Empty;
                }
            }
            catch (Exception ex)
            {
                stepResult = ex.Message;
                Log.Debug(
                    string.Format(
                     "Pipeline step ServiceInvocationForOldFW threw an exception: exception= {0}", ex));
                AddResultDetails(string.Format("PipelineStep {0} : {1}", Pipeline.ExecuteNextOrderNumber, ex.InnerException != null ? ex.InnerException.Message : ex.Message));
                return false;
            }
            stepResult = value;
            return true;
        }
    }
}
