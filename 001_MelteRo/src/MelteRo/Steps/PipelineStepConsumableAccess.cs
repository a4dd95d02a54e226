/*
 * Sends a consumable access setting to the device. It reads the url, FeatureEnabled and
 * AutoUnlockTiming pipeline parameters, lowercases the two setting values, and serializes them
 * with a fixed version of 1.0.0 into a ConsumableAccess JSON body. The body is written to the url
 * through XmlRest, which uses an injected INetworkManagerXmlRest when one is set and the step's
 * NetworkManager otherwise. A missing or empty FeatureEnabled or AutoUnlockTiming fails the step
 * with InvalidInput before any request is made. Network exceptions are mapped by their message
 * text to pipeline result codes or rethrown, and a not-found reply becomes
 * EapItemNotSupportedException.
 */
namespace MelteRo.Steps
{
    using EapNetworkLib;
    using EapXmlRepository;
    using HtmlAgilityPack;
    using McoTranslation;
    using McoTranslation.Message;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Pipes;
    using System;
    using System.IdentityModel.Tokens.Jwt;
    using System.Linq;
    using System.Net.Http;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using System.Runtime.Caching;
    using System.Runtime.Serialization.Json;
    using System.Security.Cryptography.X509Certificates;
    using System.Web;

    /// <summary>
    /// step to support ConsumableAccess
    /// </summary>
    internal class PipelineStepConsumableAccess : PipelineStep
    {
        /// <summary>
        /// Set only through the XmlRest setter; while it is null, requests go through the step's
        /// NetworkManager.
        /// </summary>
        private INetworkManagerXmlRest xmlRest;      

        /// <summary>
        /// Gets or sets XmlRest, a wrapper around common network pipeline actions
        /// </summary>
        internal INetworkManagerXmlRest XmlRest
        {
            // The getter is private, so only this step reads it; assigning null restores the
            // NetworkManager fallback.
            private get
            {
                if (xmlRest != null)
                {
                    return this.xmlRest;
                }
                else
                {
                    return this.NetworkManager;
                }
            }

            set
            {
                this.xmlRest = value;
            }
        }

        /// <summary>
        /// Executes the step functionality
        /// </summary>
        /// <param name="stepResult">Null string or Message</param>
        /// <returns>Pipeline step success or failure</returns>
        protected override bool Execute(out object stepResult)
        {
            try
            {
                string jsonString = string.Empty;
                object url = null;
                // Unlike the two setting values, the url is not checked; when the entry is absent,
                // resourceUrl is null.
                this.Pipeline.Parameters.TryGetValue("url", out url);
                String resourceUrl = url != null ? url.ToString() : null;
                object FeatureEnabled = null;
                this.Pipeline.Parameters.TryGetValue("FeatureEnabled", out FeatureEnabled);
                object AutoUnlockTiming = null;
                this.Pipeline.Parameters.TryGetValue("AutoUnlockTiming", out AutoUnlockTiming);
                // Both values must be present and have a non-empty string form; if either is
                // missing, null or empty, the step ends here with InvalidInput and no request is
                // sent.
                if (string.IsNullOrEmpty(FeatureEnabled != null ? FeatureEnabled.ToString() : null) || string.IsNullOrEmpty(AutoUnlockTiming != null ? AutoUnlockTiming.ToString() : null))
                {
                    stepResult = "Parameters for consumable access not supplied.";
                    PipelineStep.Log.Error("Parameters for device ConsumableAccess not supplied. Exiting operation.");
                    // This failure is recorded on ConfigItemResponse, whereas the exception
                    // handlers below set Pipeline.Result and Pipeline.ResultReason.
                    this.Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    this.Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                    this.AddResultDetails(stepResult.ToString());

                    return false;
                }

                PipelineStep.Log.Debug(string.Format("Parameters passed for PipelineStepConsumableAccess, FeatureEnabled:{0}; AutoUnlockTiming:{1};", FeatureEnabled, AutoUnlockTiming));
                //// serialize the parameters into json string
                try
                {
                    // Lowercasing normalizes the casing of the values, e.g. a parameter of True or
                    // TRUE is sent as true.
                    FeatureEnabled = FeatureEnabled.ToString().ToLower();
                    AutoUnlockTiming = AutoUnlockTiming.ToString().ToLower();
                    // Version is fixed at 1.0.0; with the JsonProperty names, the body takes the
                    // form {"version":"1.0.0","featureEnabled":"true","autoUnlockTiming":...},
                    // with every value as a string.
                    ConsumableAccess jsonObject = new ConsumableAccess { Version = "1.0.0", FeatureEnabled = Convert.ToString(FeatureEnabled), AutoUnlockTiming = Convert.ToString(AutoUnlockTiming) };
                    jsonString = JsonConvert.SerializeObject(jsonObject);
                    PipelineStep.Log.Debug("PipelineStepConsumableAccess payload:" + jsonString);
                }
                catch (JsonSerializationException ser)
                {
                    // Serialization errors are only logged at debug level; jsonString then keeps
                    // its initial empty value and execution continues to the request below.
                    PipelineStep.Log.Debug(string.Format("Error in Json Serialization for PipelineStepConsumableAccess: exception= {0}", ser));
                }
                catch (Exception jsonEx)
                {
                    PipelineStep.Log.Debug(string.Format("Unable to parse jsonObject for PipelineStepConsumableAccess: exception= {0}", jsonEx));
                }

                // Network failures raised by SetRawData are sorted by the catch blocks below,
                // according to exception type.
                string value = XmlRest.SetRawData(Pipeline, resourceUrl, jsonString).Content;
                // The step passes on the pipeline's previous result, not the device reply, so
                // later steps see the same value they would have seen without this step.
                stepResult = this.Pipeline.LastResult;
                return true;
            }
            catch (EapUnauthorizedAccessException ex)
            {
                string error = "exception type=" + ex.GetType().Name + ", message=" + ex.Message;
                // The inner exception's message is appended only when there is one, e.g.
                // "exception type=A, message=B InnerException= C".
                error = ex.InnerException == null ? error : error + " InnerException= " + ex.InnerException.Message;
                PipelineStep.Log.Error("The details of the error occured for PipelineStepConsumableAccess : exception type=" + ex.GetType().Name + ", exception message=" + ex.Message);
                this.AddResultDetails(error);
                // The message text decides the outcome: Forbidden maps to MissingLicense and
                // Unauthorized maps to HttpAuthorizationFailed. Forbidden is tested first, so a
                // message containing both words counts as MissingLicense.
                if (ex.Message.Contains("Forbidden"))
                {
                    this.Pipeline.Result = McoResultCode.Failed;
                    this.Pipeline.ResultReason = McoResultReason.MissingLicense;
                }
                else if (ex.Message.Contains("Unauthorized"))
                {
                    this.Pipeline.Result = McoResultCode.Failed;
                    this.Pipeline.ResultReason = McoResultReason.HttpAuthorizationFailed;
                }
                else
                {
                    // Any other unauthorized-access message propagates with its details already
                    // added. It does not reach the general Exception handler below, because a
                    // throw from one catch block leaves the whole try statement.
                    throw;

                }

                // A handled authorization failure ends the step with false and an empty result.
                stepResult = string.Empty;
                return false;
            }
            catch (EapResourceNotFoundException ex)
            {
                string error = "exception type=" + ex.GetType().Name + ", message=" + ex.Message;
                error = ex.InnerException == null ? error : error + " InnerException= " + ex.InnerException.Message;
                PipelineStep.Log.Warn("The details of the exception occured for PipelineStepConsumableAccess : exception type=" + ex.GetType().Name + ", exception message=" + ex.Message);
                this.AddResultDetails(error);
                // A not-found reply is reported to the caller as an unsupported item, after its
                // details are recorded.
                throw new EapItemNotSupportedException();
            }
            catch (EapNetworkException ex)
            {
                string error = "exception type=" + ex.GetType().Name + ", message=" + ex.Message;
                error = ex.InnerException == null ? error : error + " InnerException= " + ex.InnerException.Message;
                PipelineStep.Log.Error("The details of the error occured for PipelineStepConsumableAccess : exception type=" + ex.GetType().Name + ", exception message=" + ex.Message);
                this.AddResultDetails(ex.Message);
                // Only a message containing BadRequest is handled here, as InvalidInput. The raw
                // message was already added above, so two detail entries are recorded.
                if (ex.Message.Contains("BadRequest"))
                {
                    this.AddResultDetails("Invalid or missing data in request");
                    this.Pipeline.Result = McoResultCode.Failed;
                    this.Pipeline.ResultReason = McoResultReason.InvalidInput;
                    stepResult = string.Empty;
                    return false;
                }
                else
                {
                    // Other network errors are rethrown, with their message already in the result
                    // details.
                    throw;
                }
            }
            catch (Exception ex)
            {
                // Catches errors not covered above, including any raised while reading parameters;
                // the exception is added to the result details and then rethrown.
                PipelineStep.Log.Error("src=PipelineStepConsumableAccessexceptionmessage=" + ex.Message);
                this.AddingExceptionToResultDetails(ex);
                throw;
            }
        }
    }
}
