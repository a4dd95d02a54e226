/*
 * Polls a device's remote print diagnostic status for the client id in the 'guid' parameter. Once
 * lastResult reports success, it downloads the archive named by the status document's 'results'
 * link and returns it as a base64 string. The 'timeout' parameter, in seconds, is split across up
 * to ten delays between polls, and ShouldRetry reads the 'state' field to decide whether to poll
 * again. Control panel messages gathered before each poll and before the download are written into
 * the response details. Failure states and device exceptions are mapped onto Pipeline.Result and
 * ResultReason, while some authorization errors and all OAuth errors are thrown on to the caller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using MelteRo.Pipes;
using EapNetworkLib;
using McoTranslation.Message;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MelteRo.Steps
{
    /// <summary>
    /// The PipelineStep that polls the remote print diagnostic status of a client id
    /// and downloads the resulting archive once the operation has succeeded.
    /// </summary>
    internal class PipelineStepInlineScanBarClientInstanceIdStatus : PipelineStepInlineScanBarPrintDataStatus
    {

        /// <summary>
        /// Null unless assigned; XmlRest then falls back to the step's NetworkManager.
        /// </summary>
        private INetworkManagerXmlRest xmlRest;

        /// <summary>
        /// Base status path; the guid text is appended to it directly, with no separator or
        /// encoding.
        /// </summary>
        const string clientInstanceUrl = "/hp/device/cdm/common/remotePrintDiagnostic/v1/status/clientId/";

        /// <summary>
        /// Number of delays the timeout is divided into. ShouldRetry allows up to retryCount + 1
        /// polls in total.
        /// </summary>
        const int retryCount = 10;

        internal INetworkManagerXmlRest XmlRest
        {
            private get { return xmlRest ?? this.NetworkManager; }
            set { xmlRest = value; }
        }

        /// <summary>
        /// Polls the status of the client id until it is no longer in progress and,
        /// on success, downloads the result from the href url as a base64 string.
        /// </summary>
        ///
        /// <param name="stepResult">The output parameter that will hold the result of this operation.</param>
        /// <returns> bool.</returns>
        /// 
        protected override bool Execute(out object stepResult)
        {
            string resultContent = "";
            string resultValue = "";
            bool validData = true;


            object guidObject;
            Pipeline.Parameters.TryGetValue("guid", out guidObject);
            object timeOutObject;
            Pipeline.Parameters.TryGetValue("timeout", out timeOutObject);
            // Both parameters are required. For a missing one, the value returned by
            // ReturnInvalidInput becomes the validity flag checked below.
            bool validGuid = guidObject == null || guidObject.ToString() == null ? ReturnInvalidInput("guid") : true;
            validData = timeOutObject == null || timeOutObject.ToString() == null ? ReturnInvalidInput("timeout") : true;

            if (validGuid == false || validData == false)
            {
                stepResult = null;
                return false;
            }

            // Example: timeout 60 gives 60 * 1000 / 10 = 6000 ms between polls. A non-numeric
            // timeout makes Convert.ToInt32 throw before the try block.
            int delayInMillis = (Convert.ToInt32(timeOutObject)) * 1000 / retryCount;

            Log.Debug(string.Format("The passed parameter guid value is  {0} and timeout value is {1}", guidObject,timeOutObject));

            Stopwatch downloadTimer = new Stopwatch();
            string actualResult = string.Empty;
            string result = string.Empty;

            try
            {
                var count = 0;
                JToken parsedResponseJson = null;
                List<string> operationCPMessages = new List<string>(); 
                do
                {
                    string clientIDUrl = $"{clientInstanceUrl}{(guidObject != null ? guidObject.ToString() : null)}";
           
                    // One control panel message is gathered per poll; all of them are joined with
                    // '|' after the loop.
                    string payLoadCPMessage = GetControlPanelMessage(this.Pipeline, "PreCheckOperationStatus");
                    operationCPMessages.Add(payLoadCPMessage);
                    //To positively identify on the device that CP is with HTTPS
                    Pipeline.Parameters["port"] = "443";
                    resultContent = XmlRest.GetRawData(Pipeline, clientIDUrl).Content;
                    // An empty body ends polling at once as a device error instead of being
                    // retried.
                    if (string.IsNullOrEmpty(resultContent))
                    {
                        stepResult = "Failed";
                        Log.Error("The response is null or empty");
                        AddResultDetails(stepResult.ToString());
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.DeviceError;
                        return false;
                    }

                    parsedResponseJson = JToken.Parse(resultContent);

                    // lastResult carries the outcome and state carries the progress. Either may be
                    // absent, which gives null.
                    actualResult = parsedResponseJson.SelectToken("lastResult")?.ToString();
                    result = parsedResponseJson.SelectToken("state")?.ToString();
                    count++;
                } while (ShouldRetry(result, count, delayInMillis));

                Pipeline.ConfigItemResponse.ResultDetails.Add("OperationControlPanelMessages", string.Join("|", operationCPMessages));

                // A missing lastResult after the loop is not a failure, for example when retries
                // ran out while still in progress. The step succeeds with the current state as its
                // result.
                if (string.IsNullOrEmpty(actualResult))
                {
                    stepResult = result;
                    AddResultDetails("RemotePrintDiagnosticService operation timedout. Current status on device is : " + result);
                    Log.Debug("The lastResult field is null, so fetching the node state");                  
                    return true;
                }

                // Only the exact, case-sensitive text 'success' leads to the download. Any other
                // value falls through to the failure handling below.
                if (actualResult.ToString().Equals("success"))
                {
                    Log.Debug("The lastResult field is success, so fetching the result from href url");

                    //fetch the href value
                    var hrefValue = parsedResponseJson.SelectToken("links[?(@.rel == 'results')].href");

                    if (!string.IsNullOrEmpty(resultContent))
                    {
                        downloadTimer.Start();
                        //trigger the preObtainImageArchive control panel message, which is specifically added to trigger the download operation of image archive file                       
                        string payLoadCPMessage = GetControlPanelMessage(this.Pipeline, "PreObtainImageArchive");
                        Pipeline.ConfigItemResponse.ResultDetails.Add("OperationControlPanelMessages", payLoadCPMessage);
                        //To positively identify on the device that CP is with HTTPS
                        Pipeline.Parameters["port"] = "443";
                        // The raw bytes are base64-encoded so the archive can travel as a string
                        // step result.
                        resultValue = Convert.ToBase64String(XmlRest.GetRawDataByte(Pipeline, hrefValue.ToString()).Content);
                        downloadTimer.Stop();
                        // The download time in milliseconds is recorded in the details as well as
                        // in the info log.
                        Pipeline.ConfigItemResponse.ResultDetails.Add("ElapsedTime", downloadTimer.Elapsed.TotalMilliseconds.ToString());
                        String performancePrint = $"Time taken to download the tarfile : {downloadTimer.Elapsed:m\\:ss\\.fff}, for guid: {guidObject} ,result: {result}";
                        Log.Info("InlineScanBarClientInstanceIdStatus : " + performancePrint);
                    }
                    else
                    {
                        resultValue = string.Empty;
                    }
                    stepResult = resultValue;
                    return true;
                }
                Log.Debug("The lastResult field is failed, so fetching the nodes failureReason, errorPayload and httpStatusCode");
                //fetch as node value if value is not success or failed and make decision
                JToken failureReasonToken = parsedResponseJson.SelectToken("failureReason");
                JToken errorPayloadToken = parsedResponseJson.SelectToken("errorPayload");
                JToken httpstatusCodeToken = parsedResponseJson.SelectToken("httpStatusCode");
                string failureReason = "Failure reason is " + failureReasonToken + ", error payload is " + errorPayloadToken;
                Log.Info(failureReason);
               
                // errorPayload is serialized back to JSON text for the details; a missing payload
                // yields the text "null".
                var serializedValue = JsonConvert.SerializeObject(errorPayloadToken);
                AddResultDetails(serializedValue);
                // The step fails with lastResult as its result, without changing Pipeline.Result.
                stepResult = actualResult;               
                return false;
                
            }
            catch (EapUnauthorizedAccessException eapAuthEx)
            {
                string details = "exception type=" + eapAuthEx.GetType().Name + ", message=" + eapAuthEx.Message;
                details = eapAuthEx.InnerException != null ? details + " InnerException= " + eapAuthEx.InnerException.Message : details;

                Log.Info("The details of the error occured for InlineScanBarClientInstanceIdStatus : " + details);

                // Handled here only when the authorization error wraps a web protocol exception;
                // any other case is rethrown after its details are recorded.
                var ewpEx = eapAuthEx.InnerException as EapWebProtocolException;

                if (ewpEx != null)
                {
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.HttpAuthorizationFailed;
                    AddResultDetails("InlineScanBarClientInstanceIdStatus failed with exception type=" + eapAuthEx.GetType().Name +
                                            " and HttpStatusCode : " + ewpEx.Status.ToString());
                }
                else
                {
                    AddResultDetails(details);
                    throw;
                }
                stepResult = Pipeline.LastResult;
                return false;
            }
            catch (EapResourceNotFoundException notFound)
            {
                string details = "exception type=" + notFound.GetType().Name + ", message=" + notFound.Message;
                details = notFound.InnerException != null ? details + " InnerException= " + notFound.InnerException.Message : details;

                Log.Info("The details of the error occured for InlineScanBarClientInstanceIdStatus : " + details);

                var ewpEx = notFound.InnerException as EapWebProtocolException;
                if (ewpEx != null && ewpEx.Status == HttpStatusCode.NotFound)
                {
                    AddResultDetails(ewpEx.Content);
                    Log.Error(ewpEx.Content);
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.InvalidInput;
                    //Not throwing the EapItemNotSupportedException as there are platforms [FIBE-1577,FIBE-2039 ] where device is busy with scan and scan inturn is returning in retry loop and later other scan functions are being called.
                    stepResult = Pipeline.LastResult;
                    return false;
                }
                // Other not-found errors report the wrapped web exception's user message when
                // there is one, else the outer message, and are marked as a device error.
                var usrMessage = notFound.InnerException is EapWebException ? ((EapWebException)notFound.InnerException)?.UserMessage : notFound.Message;

                AddResultDetails(usrMessage);
                Pipeline.Result = McoResultCode.Failed;
                Pipeline.ResultReason = McoResultReason.DeviceError;

                stepResult = Pipeline.LastResult;
                return false;
            }
            catch (EapOAuthAccessException ex)
            {
                string details = "exception type=" + ex.GetType().Name + ", message=" + ex.Message;
                details = ex.InnerException != null ? details + " InnerException= " + ex.InnerException.Message : details;

                Log.Error("The details of the error occured for InlineScanBarClientInstanceIdStatus : " + details);
                // This error is relevant in case of platforms where OAuth token is acquired from identity end point
                // this can be handled only at API layer. Changes for it are out of scope. Hence throwing back to API layer.
                AddResultDetails($"InlineScanBarClientInstanceIdStatus failed: {(ex.InnerException != null ? ex.InnerException.Message : ex.Message)}");

                throw ex;

            }
            catch (EapNetworkException ex)
            {
                string details = "exception type=" + ex.GetType().Name + ", message=" + ex.Message;
                details = ex.InnerException != null ? details + " InnerException= " + ex.InnerException.Message : details;

                Log.Info("The details of the error occured for InlineScanBarClientInstanceIdStatus : " + details);

                var ewpEx = ex.InnerException as EapWebProtocolException;             
                
                stepResult = Pipeline.LastResult;
 
                // Only a 400 response marks the pipeline InvalidInput. Any other network error
                // still fails the step but leaves Pipeline.Result unchanged.
                if (ewpEx != null && ewpEx.Status == HttpStatusCode.BadRequest)
                {
                    AddResultDetails(ewpEx.Content);
                    Log.Error(ewpEx.Content);
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.InvalidInput;
                }
                //No need to  throw exception for bad request only input is invalid hence pipeline.result has been set as failed with invalid input as status
                return false;
            }
        }

        /// <summary>
        /// Sleeps and returns true while the state is in retryReasonsList and count is at most
        /// retryCount. Any other state, including null, stops polling.
        /// </summary>
        private bool ShouldRetry(string result, int count, int delayInMillis)
        {
            if (retryReasonsList.Contains(result) && count < retryCount + 1)
            {
                Log.Debug(string.Format("Delaying {0} millis", delayInMillis));
                Thread.Sleep(delayInMillis);
                return true;
            }
            return false;
        }

        /// <summary>
        /// States meaning the device has not finished yet; matched case-sensitively.
        /// </summary>
        private List<string> retryReasonsList = new List<string> { "jobInProgress", "readyForPrintData" };
    }
}
