/*
 * Fetches raw data from the URL in the item's url parameter and maps the outcome onto the
 * pipeline's result. Execute validates the parameter, fetches through XmlRest, runs the content
 * through Pipeline.ParsePCConnectedDeviceResponse, and handles a null or missing-license response.
 * Each network exception type has its own handler, which looks at Operand and at text in the
 * message or device error body. Depending on these, a handler sets Result, ResultReason and detail
 * text and returns false, or it rethrows or raises EapItemNotSupportedException.
 * AddForbiddenScenarioDetails holds the error-body parsing shared by the OAuth and not-found
 * handlers.
 */
#region

using System;
using MelteRo.Pipes;
using log4net;
using McoTranslation.Message;
using Newtonsoft.Json.Linq;
using EapNetworkLib;

#endregion

namespace MelteRo.Steps
{
    internal class PipelineStepGetRawDataFromUrl : PipelineStep
    {
        private INetworkManagerXmlRest _xmlRest;

        /// <summary>
        /// Reads fall back to the step's NetworkManager when no client has been assigned through
        /// the setter.
        /// </summary>
        internal INetworkManagerXmlRest XmlRest { private get { return _xmlRest ?? NetworkManager; } set { _xmlRest = value; } }

        protected override bool Execute(out object stepResult)
        {
            // Declared before the try so the handlers can log and return it. It is still null when
            // the fetch or the parse throws, because the assignment never completes.
            string resultReason = null;
            string returnNull = null;
            JToken errorResponse = null;

            object urlobject;
            Pipeline.Parameters.TryGetValue("url", out urlobject);
            var url = (string)urlobject;
            // The url check runs outside the try. A missing or empty url fails the item as
            // InvalidInput on ConfigItemResponse without contacting the device, while a non-string
            // value makes the cast above throw InvalidCastException to the caller.
            if (string.IsNullOrEmpty(url))
            {
                Log.Error(string.Format("address={0} step=GetRawDataFromUrl message=The item definition is missing required parameter 'url'", Pipeline.Access.Address));
                stepResult = string.Empty;
                Pipeline.ConditionCode = false;
                Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                Pipeline.ConfigItemResponse.ResultDetails.Add("ItemDefinitionError", "Missing required parameter 'url'");

                return false;
            }

            object retur;
            // returnNullAs decides how a null parsed response is handled: ItemNotSupported throws,
            // FailedValueNotPresent fails the item, and any other value or none yields an empty
            // string and success.
            Pipeline.Parameters.TryGetValue("returnNullAs", out retur);
            if (retur != null) { returnNull = (string)retur; }

            // Built once before the try because the success path, the Unauthorized and Forbidden
            // handlers, and AddForbiddenScenarioDetails all report it.
            string missingLicenseMessage = String.Format("  PipelineStep #{0} GetRawDataFromUrl message=For {1}, Missing License", Pipeline.ExecuteNextOrderNumber, url);
            try
            {
                resultReason = Pipeline.ParsePCConnectedDeviceResponse(XmlRest.GetRawData(Pipeline, url).Content);
                PipelineStep.Log.Info("Response from device: " +resultReason + " ");
                stepResult = resultReason;

                if (stepResult == null)
                {
                    if (returnNull == "ItemNotSupported")
                    {
                        Log.DebugFormat("  PipelineStep #{0} GetRawDataFromUrl: {1} = {2}-{3}", Pipeline.ExecuteNextOrderNumber, url, Pipeline.Result, Pipeline.ResultReason);
                        // Thrown inside the try, so it passes through this method's own handlers
                        // below before it can reach the caller.
                        throw new EapItemNotSupportedException();
                    }
                    if (returnNull == "FailedValueNotPresent")
                    {
                        Pipeline.Result =  McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.ValueNotPresent;
                        string tempMessage = string.Format("  PipelineStep #{0} step=GetRawDataFromUrl message=For {1}, the requested data was not present on the device.", Pipeline.ExecuteNextOrderNumber, url);
                        Log.Info(tempMessage);
                        AddResultDetails(tempMessage);
                        return false;
                    }

                    // any PipelineStep that relies on the current PipelineStep needs to expect stepResult = string.Empty
                    stepResult = string.Empty;
                }
                // if the response from device had missingLicense in response
                else if (resultReason.Contains("missingLicense"))
                {
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.MissingLicense;
                    AddResultDetails(missingLicenseMessage);
                    PipelineStep.Log.Warn(resultReason);
                    return false;
                }

                return true;
            }
            catch (XmlRestSettingException ex)
            {
                // Ignore the exception when IgnoreExceptions is set.
                if (IgnoreExceptions)
                {
                    // An ignored failure counts as a successful, empty result with ConditionCode
                    // true, so later steps run as if nothing was returned.
                    stepResult = string.Empty;
                    Pipeline.ConditionCode = true;
                    Log.Debug(string.Format("  PipelineStep #{0} GetRawDataFromUrl message=For {1}, ignored exception due to IgnoreExceptions=true.", Pipeline.ExecuteNextOrderNumber, url));
                    return true;
                }
                string message = string.Format("  PipelineStep #{0} GetRawDataFromUrl message={1}", Pipeline.ExecuteNextOrderNumber, ex.InnerException != null ? ex.InnerException.Message : ex.Message);
                stepResult = string.Empty;
                // Without IgnoreExceptions the step fails with ConditionCode false and an empty
                // result, but Result and ResultReason are left as they were.
                Pipeline.ConditionCode = false;
                AddResultDetails(message);
                Log.Error(message);
                return false;
            }
            catch (EapOAuthAccessException eapOAuthEx)
            {
                PipelineStep.Log.DebugFormat(resultReason);
                
                string exceptionDetails = "exception type=" + eapOAuthEx.GetType().Name + ", message=" + eapOAuthEx.Message;

                PipelineStep.Log.Error("The details of the error occured for PipelineStepGetRawDataFromUrl : " + exceptionDetails);

                // Only an inner EapWebProtocolException can carry the device's error body. Any
                // other inner type becomes null, which makes the helper return true.
                EapWebProtocolException eapWebEx = eapOAuthEx.InnerException != null ? eapOAuthEx.InnerException as EapWebProtocolException : null;
                
                // A true return means the helper recorded nothing, so the original exception is
                // rethrown unchanged. False means Result, ResultReason and details are already
                // set, and the step ends with an empty result.
                if (AddForbiddenScenarioDetails(eapWebEx, missingLicenseMessage))
                {
                    throw;
                }

                stepResult = string.Empty;
                return false;
            }
            catch (EapUnauthorizedAccessException eapEx)
            {
                string message = eapEx.Message;
                string exceptionDetails = "exception type=" + eapEx.GetType().Name + ", message=" + eapEx.Message;
                // The inner message is appended so the Unauthorized and Forbidden checks below
                // also see text from the lower-level exception.
                message = eapEx.InnerException != null
                       ? message + " InnerException= " + eapEx.InnerException.Message
                       : message;
                PipelineStep.Log.Info("The details of the error occured for PipelineStepGetRawDataFromUrl : " + exceptionDetails);
                string differentResult = string.Format("  PipelineStep #{0} GetRawDataFromUrl message=Encountered an unhandled operand '{1}'",
                                                              Pipeline.ExecuteNextOrderNumber, Operand);

                // With no Operand, or with remoteFleetOnboarding, the failure is not mapped, and a
                // new EapUnauthorizedAccessException carrying the combined message is thrown
                // instead.
                if (Operand == null || Operand == "remoteFleetOnboarding")
                {
                    throw new EapUnauthorizedAccessException(message);
                }

                // The failure is classified by text in the combined message: Unauthorized is
                // checked first, then Forbidden. Anything else is reported as Unknown together
                // with the message, operand and response.
                if (message.Contains("Unauthorized"))
                {
                    switch (Operand)
                    {
                        // For 4.0FW an Unauthorized response is recorded as a missing license
                        // rather than an access error.
                        case "4.0FW":
                            Pipeline.Result = McoResultCode.Failed;
                            Pipeline.ResultReason = McoResultReason.MissingLicense;
                            AddResultDetails(missingLicenseMessage);
                            break;
                        // These operands rethrow the original exception after recording the admin
                        // user name and the message, and leave Result untouched.
                        case "currentLinkDebugBridgeEnabled":
                        case "linkPlatformVersion":
                        case "newerVersion":
                        case "subscription":
                        case "cacItem":
                            AddResultDetails("user is " + Pipeline.Access.Credentials.AdminUserName.ToString() + "  message: " + message);
                            throw;

                        default:
                            Pipeline.Result = McoResultCode.Failed;
                            Pipeline.ResultReason = McoResultReason.Unknown;
                            AddResultDetails(differentResult);
                            break;
                    }
                }
                else if (message.Contains("Forbidden"))
                {
                    // For these operands a Forbidden response is inspected further. The device's
                    // error body decides between MissingLicense and not supported, and failing
                    // that, the message text decides between HardwareNotPresent and
                    // ResourceAccessError.
                    if (Operand == "lostMessaging" ||
                        Operand == "serviceInvocation" ||
                        Operand == "subscription" ||
                        Operand == "newerVersion" ||
                        Operand == "cacItem")
                    {
                        EapWebProtocolException eapWebEx = eapEx.InnerException != null ? eapEx.InnerException as EapWebProtocolException : null; // it's connected, but missing licences. try to gather correct message from device response.
                        if (eapWebEx != null && !string.IsNullOrEmpty(eapWebEx.Content))
                        {
                            Log.Debug(eapWebEx.Content);
                            errorResponse = ((JProperty)JObject.Parse(eapWebEx.Content)?.SelectToken("errors")?.First?.First)?.Value.ToString();  // find a 'Missing License' label in device response
                            // The first property value of the first entry under errors is compared
                            // with the three listed labels. This list also accepts
                            // missingOrExpiredLicense, which AddForbiddenScenarioDetails does not.
                            if (((JValue)errorResponse).Value.Equals("missingLicense") || ((JValue)errorResponse).Value.Equals("112358") || ((JValue)errorResponse).Value.Equals("missingOrExpiredLicense"))
                            {
                                Pipeline.Result = McoResultCode.Failed;
                                Pipeline.ResultReason = McoResultReason.MissingLicense;
                                AddResultDetails(missingLicenseMessage);
                                stepResult = resultReason;
                                return false;
                            }
                            else if (((JValue)errorResponse).Value.Equals("62863"))
                            {
                                AddResultDetails("The app platform is not supported on this device");
                                stepResult = resultReason;
                                throw new EapItemNotSupportedException();
                            }
                        }

                        // Reached when there is no usable error body, or when its label matched
                        // none of the listed values.
                        if (message.Contains("hardware is not available")) {
                            Pipeline.Result = McoResultCode.McoNotSupported;
                            Pipeline.ResultReason = McoResultReason.HardwareNotPresent;
                            AddResultDetails(message);
                        }
                        else
                        {
                            Pipeline.Result = McoResultCode.Failed;
                            Pipeline.ResultReason = McoResultReason.ResourceAccessError;
                            AddResultDetails("user is " + Pipeline.Access.Credentials.AdminUserName.ToString() + ", message: " + message);
                            Log.Info("user is " + Pipeline.Access.Credentials.AdminUserName.ToString() + ", message: " + message);
                        }

                        PipelineStep.Log.Warn(message);
                        stepResult = resultReason;
                        return false;
                    }

                    // A Forbidden response for any other operand is handled here: the two link
                    // operands become not supported, 4.0FW rethrows the original exception, and
                    // the rest fall through to the shared return as Unknown.
                    switch (Operand)
                    {
                        case "currentLinkDebugBridgeEnabled":
                        case "linkPlatformVersion": // linkPlatformVersion throws an exception when not present
                            throw new EapItemNotSupportedException(message);
                        case "4.0FW":
                            throw;
                        default:
                            Pipeline.Result = McoResultCode.Failed;
                            Pipeline.ResultReason = McoResultReason.Unknown;
                            AddResultDetails(differentResult);
                            break;
                    }
                }
                else
                {
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.Unknown;
                    AddResultDetails(string.Format("  PipelineStep #{0} GetRawDataFromUrl message=Encountered unhandled message '{1}' for operand '{2}' with response {3}",
                                                              Pipeline.ExecuteNextOrderNumber, message, Operand, resultReason));
                }

                stepResult = resultReason; // we want the stepResult to be residual, so that the remaining PipelineSteps don't throw more exceptions.
                return false;
            }
            catch (EapResourceNotFoundException ex)
            {
                PipelineStep.Log.DebugFormat(resultReason);
                
                string exceptionDetails = "exception type=" + ex.GetType().Name + ", message=" + ex.Message;

                PipelineStep.Log.Error("The details of the error occured for PipelineStepGetRawDataFromUrl : " + exceptionDetails);

                // Uses the same helper as the OAuth handler, but a true return is turned into
                // EapItemNotSupportedException instead of a rethrow.
                EapWebProtocolException eapWebEx = ex.InnerException != null ? ex.InnerException as EapWebProtocolException : null;

                if (AddForbiddenScenarioDetails(eapWebEx, missingLicenseMessage))
                {
                    throw new EapItemNotSupportedException();
                }

                stepResult = resultReason; // we want the stepResult to be residual, so that the remaining PipelineSteps don't throw more exceptions.
                return false;
            }
            catch (EapInternalServerErrorException internalEx)
            {

                string exceptionDetails = "The details of exception occured: exception type=" + internalEx.GetType().Name + ", " + "exception message=" + internalEx.Message;

                // Debug log exception details
                Log.Debug(exceptionDetails);

                // add exception details to config item response
                AddResultDetails(String.Format("PipelineStep #{0} GetRawDataFromUrl message=Request to the URL: {1} has encountered {2} and response {3}",
                                               Pipeline.ExecuteNextOrderNumber, url, internalEx.InnerException != null ? internalEx.InnerException.Message : internalEx.Message, resultReason));

                // The details are added before this check, so they stay in the response even when
                // a new EapInternalServerErrorException carrying only the message is thrown for a
                // missing Operand.
                if (Operand == null)
                {
                    throw new EapInternalServerErrorException(internalEx.Message);
                }

                // For remoteFleetOnboarding the item is marked as not supported by the current
                // device configuration, with a hint about RfoConfig. For other operands Result and
                // ResultReason stay as they were and the step just returns false.
                if (Operand == "remoteFleetOnboarding")
                {
                    AddResultDetails("Configure rfoEnabled to true on the device using ConfigItem: RfoConfig to access DiscoveredDevicesList.");
                    
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.ItemNotSupportedByCurrentDeviceConfiguration;
                }

                // we want the stepResult to be residual, so that the remaining PipelineSteps don't throw more exceptions.
                stepResult = resultReason;
                return false;
            }
            catch (Exception ex)
            {
                // Besides network failures, this handler receives any exception thrown inside the
                // try that no earlier handler matches, so such exceptions are recorded here before
                // being rethrown.
                AddingExceptionToResultDetails(ex);

                string exceptionDetails = "The details of exception occured: exception type=" + ex.GetType().Name + ", " + "exception message=" + ex.Message;

                // Debug log exception details
                Log.Debug(exceptionDetails);

                // Only a message containing BadRequest is turned into an InvalidInput failure.
                // Every other exception reaching this handler is rethrown after being recorded and
                // logged.
                if (ex.Message.Contains("BadRequest"))
                {
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.InvalidInput;
                    Log.Error(resultReason);
                    stepResult = resultReason;

                    AddResultDetails(String.Format("  PipelineStep #{0} GetRawDataFromUrl message=Request to {1} contained invalid data.  Encountered exception {2}",
                                                   Pipeline.ExecuteNextOrderNumber, url, ex.InnerException != null ? ex.InnerException.Message : ex.Message));

                    return false; // we want the stepResult to be residual, so that the remaining PipelineSteps don't throw more exceptions.
                }

                // if this is not expected
                throw;
            }
        }

        // Returns whether additional information is required, or whether this case was covered by AddForbiddenScenarioDetails
        private bool AddForbiddenScenarioDetails(EapWebProtocolException eapWebEx, String missingLicenseMessage)
        {
            // Acts only when the inner web exception has content and its Reason contains
            // Forbidden. In every other case it records nothing and returns true.
            bool additionalInformation = false;
            JToken errorResponse = null;
            if (eapWebEx != null && !string.IsNullOrEmpty(eapWebEx.Content) && eapWebEx.Reason.Contains("Forbidden"))
            {
                Log.Debug(eapWebEx.Content);
                // Takes the first property value of the first entry under errors, the same path
                // the Unauthorized handler uses. A body that is not a JSON object makes
                // JObject.Parse throw out of the calling handler.
                errorResponse = ((JProperty)JObject.Parse(eapWebEx.Content)?.SelectToken("errors")?.First?.First)?.Value.ToString();
                if (((JValue)errorResponse).Value.Equals("missingLicense") || ((JValue)errorResponse).Value.Equals("112358"))
                {
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.MissingLicense;
                    AddResultDetails(missingLicenseMessage);
                }
                else if (((JValue)errorResponse).Value.Equals("62863"))
                {
                    AddResultDetails("The app platform is not supported on this device");
                    // This throw escapes AddForbiddenScenarioDetails, so for this label the
                    // caller's rethrow or not-supported branch is never reached.
                    throw new EapItemNotSupportedException();
                }
                else
                {
                    // The hardware check here searches the raw response body, whereas the
                    // Unauthorized handler's check searches the exception message.
                    if (eapWebEx.Content.Contains("hardware is not available"))
                    {
                        Pipeline.Result = McoResultCode.McoNotSupported;
                        Pipeline.ResultReason = McoResultReason.HardwareNotPresent;
                        AddResultDetails(eapWebEx.Content);
                    }
                    else
                    {
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.ResourceAccessError;
                        AddResultDetails("user is " + Pipeline.Access.Credentials.AdminUserName.ToString() + ", message: " + eapWebEx.Content);
                        Log.Info("user is " + Pipeline.Access.Credentials.AdminUserName.ToString() + ", message: " + eapWebEx.Content);
                    }
                }
            }
            else
            {
                additionalInformation = true;
            }

            return additionalInformation;
        }
    }
}
