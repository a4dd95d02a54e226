/*
 * Reads registration.signalingConnectionState from the previous step's JSON result and yields
 * "Connected" when it equals "connected", and the disconnected string otherwise. Both outcomes
 * return true, so the step fails only when parsing throws, and in that case the exception is
 * recorded, logged and rethrown.
 */
using System;
using MelteRo.Pipes;
using Newtonsoft.Json.Linq;

namespace MelteRo.Steps
{
    class PipelineStepGetPrinterConnectedToHP : PipelineStep
    {

        protected override bool Execute(out object stepResult)
        {
            string getHPWebServiceData;
            getHPWebServiceData = Pipeline.LastResult.ToString();
            try
            {
                string signalingconnectionstateString = "";
                JObject getServiceDataObject = JObject.Parse(getHPWebServiceData);
                if(getServiceDataObject["registration"]!= null && getServiceDataObject["registration"]["signalingConnectionState"] != null)
                {
                    signalingconnectionstateString = (string)getServiceDataObject["registration"]["signalingConnectionState"];
                }
                // A missing registration object or state leaves the empty string, which counts as
                // disconnected, as does any other spelling or casing.
                if(signalingconnectionstateString.Equals("connected"))
                {
                    stepResult = "Connected";
                    return true;
                }else
                {
                    stepResult = "Disconnected ";
                    return true;
                }

            }
            catch (Exception ex)
            {

                AddingExceptionToResultDetails(ex);
                Log.Error("The details of error occured: exception type=" + ex.GetType().Name + ", exception message=" + ex.Message);
                stepResult = false;
                throw ex;
            }
        }
    }
}
