using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using MelteRo.Pipes;

namespace MelteRo.Steps
{
    //  This class sets the input value using the operand.
    internal class PipelineStepSetJson : PipelineStep
    {
        //  Execute the pipelineStep using the input value and set the json to the target uri using the operand.
        //  The operand is the key and the input value is the value in the set Json.
        protected override bool Execute(out Object stepResult)
        {
            string serializeJson = string.Empty;
            object tempUrl;
            Pipeline.Parameters.TryGetValue("url", out tempUrl);
            // Parameter "url" must exist; a missing one throws NullReferenceException here, before
            // input validation, and no catch handles it.
            var targeturiUrl = tempUrl.ToString();

            // ToString on a non-null object can still return null, which is the third condition
            // checked.
            if (Operand == null || Pipeline.LastResult == null || Pipeline.LastResult.ToString() == null)
            {
                stepResult = string.Empty;
                Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                AddResultDetails(string.Format("Operand or Pipeline.LastResult is null.Input validation failed in PipelineStepSetJson"));
                return false;
            }

            //  Converting into string type.
            string setInputValue = Pipeline.LastResult.ToString();

            // Storing the input value using the operand in the dictionary.
            var savedMapping = new Dictionary<string, string>()
                    { 
                        {Operand, setInputValue }
                    };

            //  Serializing the dictionary and  sending it to the target uri.
            serializeJson = JsonConvert.SerializeObject(savedMapping);
            // The response content is not inspected, so success means only that SetRawData did not
            // throw.
            string setResponse = NetworkManager.SetRawData(Pipeline, targeturiUrl, serializeJson).Content;

            stepResult = Pipeline.LastResult;
            return true;
        }
    }

}
