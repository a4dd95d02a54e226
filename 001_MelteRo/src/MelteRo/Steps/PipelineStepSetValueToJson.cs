/*
 * Replaces one top-level value in the JSON held in Pipeline.LastResult and sends the updated JSON
 * to the "url" parameter. Operand names the property and the PipelineInputValue parameter supplies
 * the new value, always as a JSON string. If the property is missing, EapItemNotSupportedException
 * is thrown; every exception is logged and rethrown, so failures leave the method instead of
 * returning false. On success stepResult is the unchanged LastResult, not the updated JSON.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MelteRo.Pipes;
using EapNetworkLib;


namespace MelteRo.Steps
{
    internal class PipelineStepSetValueToJson: PipelineStep
    {
        protected override bool Execute(out Object stepResult)
        {
            try
            {
                string deserialized = string.Empty;

                Object tempUrl, tempPipelineInputValue = null;
                Pipeline.Parameters.TryGetValue("url", out tempUrl);
                var targeturiUrl = tempUrl.ToString();

                Pipeline.Parameters?.TryGetValue("PipelineInputValue", out tempPipelineInputValue);
                string pipelineInputValue = tempPipelineInputValue.ToString();

                //  Reading the Json Response.
                JObject o = JObject.Parse(Pipeline.LastResult.ToString()); 
                // Example: LastResult {"count":1}, Operand "count" and input "5" give
                // {"count":"5"}, the number turning into a string.
                if (o.TryGetValue(Operand, out _))
                {
                    //  Replacing the value at the given key in the Json String. 
                    o.SelectToken(Operand).Replace(pipelineInputValue);
                    //  Serialize the Json.
                    deserialized = JsonConvert.SerializeObject(o);

                    if (string.IsNullOrEmpty(deserialized))
                    {
                        stepResult = string.Empty;
                        Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                        Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                        AddResultDetails(string.Format("Invalid or empty parameter PipelineInputValue.Invalid input in PipelineStepSetValueToJson"));
                        return false;
                    }

                    var result = NetworkManager.SetRawData(Pipeline, targeturiUrl, deserialized).Content;
                }
                else
                {
                    throw new EapItemNotSupportedException();
                }
            }
            catch (Exception e)
            {
                PipelineStep.Log.Error("src=PipelineStepSetValueToJson" + "exceptionmessage=" + e.Message);
                throw e;
            }
            stepResult = Pipeline.LastResult;
            return true;
        }

    }

}
