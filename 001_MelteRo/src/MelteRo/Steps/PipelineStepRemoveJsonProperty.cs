/*
 * Removes the property named by Operand from the JSON object in the pipeline's last result and
 * returns the object as compact single-line JSON. Any failure, such as unparsable input or a
 * property that is not there, is recorded and logged, and the step returns false with the last
 * result unchanged.
 */
using System;
using McoTranslation.Message;
using Newtonsoft.Json.Linq;

namespace MelteRo.Steps
{
    internal class PipelineStepRemoveJsonProperty : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            try
            {
                var item = JObject.Parse(Pipeline.LastResult.ToString());
                if (item == null)
                {
                    AddResultDetails("The response while parsing Json returns null value");
                    stepResult = Pipeline.LastResult;
                    return false;
                }
                item.Property(Operand).Remove();
                stepResult = item.ToString(Newtonsoft.Json.Formatting.None);
                return true;
            }
            catch (Exception ex)
            {
                AddResultDetails(ex.Message);
                Log.Error(ex.Message);
                stepResult = Pipeline.LastResult;
                return false;
            }
            
        }
    }
}
