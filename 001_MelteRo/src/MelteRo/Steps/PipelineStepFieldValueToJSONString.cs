/*
 * Wraps the previous step's value, lowercased, in a JSON body and sends it through
 * NetworkManager.SetRawData to the path held in the "url" pipeline parameter. The step result is
 * the previous value unchanged, and exceptions reach the caller.
 */
using System;

namespace MelteRo.Steps
{
    class PipelineStepFieldValueToJSONString : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            string msg = string.Empty;
            string res = null;
            object urlItem;
            Pipeline.Parameters.TryGetValue("url", out urlItem);

            var parametrString = urlItem.ToString();
            var fieldvalue = Pipeline.LastResult.ToString();

            try
            {
                // Example: "True" becomes {"smartCloudPrintService":{"serviceEnabled":"true"}};
                // the value is inserted as it stands, without JSON escaping.
                res = "{\"smartCloudPrintService\":{\"serviceEnabled\":\"" + fieldvalue.ToLower() + "\"}}";


                if (string.IsNullOrEmpty(res))
                {
                    stepResult = string.Empty;
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                    AddResultDetails(string.Format("Invalid input in PipelineStepFieldValueToJSONString"));
                    return false;
                }

                var res1 = NetworkManager.SetRawData(Pipeline, parametrString, res).Content;
                

                // The response content is not read, so success only means that SetRawData did not
                // throw.
                stepResult = Pipeline.LastResult.ToString();
                return true;

            }
            catch (Exception ex)
            {

                throw ex;
            }
        }
    }
}
