/*
 * Reads real-time event or subscription data from the device over raw HTTP. The config item id
 * chooses the required parameters and URL shape, and Operand can switch real-time events to an
 * event-tracker query. A null body is handled according to returnNullAs.
 * EapItemNotSupportedException is rethrown to the caller. A Forbidden authorization failure
 * becomes MissingLicense, and other exceptions become Failed with a reason taken from the message
 * text.
 */
using System;
using System.Linq;
using EapNetworkLib;
using Newtonsoft.Json;





namespace MelteRo.Steps
{
    class PipelineStepSubscriptionOperations : PipelineStep
    {

        protected override bool Execute(out object stepResult)
        {
            object url;
            object inputValue;
            object sequenceNumber;
            object returnNullAs;
            string inValue = null;
            string sequence = null;
            string result = null;
            string nullassetof = null;
            string CdmEventsConfigItemId = Pipeline.ConfigItemResponse.ConfigItemId;
            Pipeline.Parameters.TryGetValue("url", out url);
            Pipeline.Parameters.TryGetValue("inputValue", out inputValue);
            Pipeline.Parameters.TryGetValue("sequenceNumber", out sequenceNumber);
            Pipeline.Parameters.TryGetValue("returnNullAs", out returnNullAs);

            // temp_url keeps the bare base URL so that the Operand branch can rebuild the address
            // from scratch after strUrl has been extended.
            string strUrl = url.ToString();
            string temp_url = url.ToString();


            inValue = inputValue as string;
            sequence = sequenceNumber as string;
            if (returnNullAs != null)
            {
                nullassetof = (string)returnNullAs;
            }

            try
            {
                if (CdmEventsConfigItemId == "RetrieveRealTimeEvent")
                {
                    // Real-time events need both inputValue and sequenceNumber, and either one
                    // missing fails with ValueNotPresent before any request is made.
                    if (null == sequence || null == inValue)
                    {
                        string msg = "Input value is missing";
                        Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                        Pipeline.ResultReason = McoTranslation.Message.McoResultReason.ValueNotPresent;
                        Log.Error(msg);
                        stepResult = string.Empty;
                        AddResultDetails(msg);
                        return false;
                    }
                    strUrl += "/" + inValue + "/" + sequence;

                    if (null != Operand)
                    {
                        // Example: url ".../subs", inputValue "abc" and sequenceNumber "42" give
                        // ".../subs/abc/42" by default, or
                        // ".../subs/abc/eventTracker?afterSequenceNumber=42&eventTrackerTimeout=0"
                        // under this operand.
                        if (Operand.Equals("RetrieveRealTimeEventCdm"))
                            strUrl = temp_url + "/" + inValue + "/eventTracker?afterSequenceNumber=" + sequence + "&eventTrackerTimeout=0";
                    }

                    var response = NetworkManager.GetRawData(Pipeline, strUrl);
                    result = response.Content;
                    // A 404 answer counts as invalid input; a body that merely holds the text
                    // "404" does not. A null Content reaches the null handling below.
                    if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
                    {
                        Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                        Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                        stepResult = string.Empty;
                        AddResultDetails(String.Format("Failed in PipelineStepSubscriptionOperations : Invalid Input"));
                        return false;
                    }
                }
                else if (CdmEventsConfigItemId == "RetrieveSubscriptionDetails")
                {
                    // Subscription details need only inputValue, and the body is used without any
                    // status-code check.
                    if (null == inValue)
                    {
                        string msg = "Input value is missing";
                        Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                        Pipeline.ResultReason = McoTranslation.Message.McoResultReason.ValueNotPresent;
                        Log.Error(msg);
                        AddResultDetails(msg);
                        stepResult = string.Empty;
                        return false;
                    }
                    strUrl += "/" + inValue;
                    result = NetworkManager.GetRawData(Pipeline, strUrl).Content;


                }
                else
                {
                    // Any other config item id fails as invalid input before a request is made.
                    string msg = "Invalid EapId";
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                    Log.Error(msg);
                    stepResult = string.Empty;
                    AddResultDetails(msg);
                    return false;
                }

                // If result is null
                stepResult = result;
                // With returnNullAs other than the two recognised values, a null body still
                // returns true with a null stepResult.
                if (stepResult == null)
                {
                    //This is the correct way to treat ItemNotSupported values
                    // See if pipeline step wants any other defaults to be set on failure.
                    if (nullassetof == "ItemNotSupported")
                    {
                        PipelineStep.Log.DebugFormat("  PipelineStep #{0} SubscriptionOperations raw: {1} = {2}-{3}", Pipeline.ExecuteNextOrderNumber, strUrl, Pipeline.Result, Pipeline.ResultReason);
                        throw new EapItemNotSupportedException();
                    }

                    else if (nullassetof == "FailedValueNotPresent")
                    {
                        Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                        Pipeline.ResultReason = McoTranslation.Message.McoResultReason.ValueNotPresent;
                        String msg = String.Format("  PipelineStep #{0} SubscriptionOperations raw: {1}  = {2}-{3}", Pipeline.ExecuteNextOrderNumber, strUrl, Pipeline.Result, Pipeline.ResultReason);
                        PipelineStep.Log.DebugFormat(msg);
                        AddResultDetails(msg);
                        return false;
                    }
                }
                return true;
            }
            catch (EapItemNotSupportedException ex)
            {
                // Rethrown so the general catch below cannot turn it into an ordinary failure.
                throw ex;
            }
            catch (EapUnauthorizedAccessException ex)
            {
                string eMsg = ex.Message;
                // Only a message containing "Forbidden" maps to MissingLicense; any other
                // unauthorized error is rethrown as a new exception carrying only the message.
                if (eMsg.Contains("Forbidden"))
                {
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.MissingLicense;
                    stepResult = result;
                    Log.Error(result);
                    AddResultDetails(ex.InnerException != null ? ex.InnerException.Message : ex.Message);
                    return false;
                }
                else
                    throw new EapUnauthorizedAccessException(eMsg);
            }
            catch (Exception ex)
            {
                string eMsg = ex.Message;
                Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                // Only the message text decides the reason: "BadRequest" or "NotFound" give
                // InvalidInput and anything else gives Unknown.
                if (eMsg.Contains("BadRequest") || eMsg.Contains("NotFound"))
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                else
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.Unknown;

            }
            // Reached only from the general catch; result holds the body if the exception came
            // after the read, and is null otherwise.
            stepResult = result;
            Log.Error(result);
            AddResultDetails(String.Format("Failed in pipelinestep {0}", Pipeline.ExecuteNextOrderNumber));
            return false;
        }
    }
}
