/*
 * Builds the lost-messaging settings JSON for a device and writes it with a raw REST set. Execute
 * takes the device type from the pipeline's last result, and the url, returnNullAs,
 * lostMessagingEnabled, lostMessages and ageThreshold values from the pipeline parameters.
 * JsonStructure picks the payload shape by device type: DI gets the base properties with the
 * flag's first letter upper-cased, and EN gets the flag as given plus the lostMessages array
 * parsed by LostMessaging. An empty payload fails the step as InvalidInput before any request is
 * sent. After the set, a null response, a "403" in the content or a Forbidden authorization error
 * map to failure codes, and success returns the JSON that was sent.
 */
using MelteRo.Pipes;
using EapNetworkLib;
using McoTranslation.Message;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelteRo.Steps
{
    /// <summary>
    /// Payload sent to DI devices and base of the EN payload; the JsonProperty attributes fix the
    /// lower-camel-case names written on the wire.
    /// </summary>
    internal class LostMessageNotificationProperty
    {
        [JsonProperty(PropertyName = "version")]
        public string Version { get; set; }
        [JsonProperty(PropertyName = "lostMessagingEnabled")]
        public string LostMessagingEnabled { get; set; }
        [JsonProperty(PropertyName = "licenseName")]
        public string LicenseName { get; set; }
        [JsonProperty(PropertyName = "ageThreshold")]
        public string AgeThreshold { get; set; }
    }

    /// <summary>
    /// EN payload: the inherited settings plus a lostMessages array of per-language entries.
    /// </summary>
    internal class LostMessage : LostMessageNotificationProperty
    {
        [JsonProperty(PropertyName = "lostMessages")]
        public List<LostMessages> LostMessages { get; set; }
    }

    /// <summary>
    /// One language-specific entry of the EN payload's lostMessages array.
    /// </summary>
    internal class LostMessages
    {
        [JsonProperty(PropertyName = "languageCode")]
        public string LanguageCode { get; set; }
        [JsonProperty(PropertyName = "message")]
        public string Message { get; set; }
    }
    internal class PipelineStepLostMessageNotification : PipelineStep
    {
        /// <summary>
        /// This static field is shared by every instance. JsonStructure builds into a local of the
        /// same name, so a failed build, or a device type that is neither DI nor EN, returns an
        /// empty string and never the JSON of an earlier or concurrent call.
        /// </summary>
        public static string Jsonformat = string.Empty;
        /// <summary>
        /// Backing field for XmlRest; when it is null the step's NetworkManager is used for the set
        /// request.
        /// </summary>
        private INetworkManagerXmlRest xmlRest;

        /// <summary>
        /// The XmlRestApi to use. This is configured through the pipeline parameters.
        /// </summary>
        internal INetworkManagerXmlRest XmlRest
        {
            private get { return xmlRest ?? NetworkManager; }
            set { xmlRest = value; }
        }

        /// <summary>
        ///   Performs the Json structure for LostMessageNotification.
        /// </summary>
        public string JsonStructure(object lostMessagingEnabled, object lostMessaging,object ageThreshold, string deviceType)
        {
            string Jsonformat = string.Empty;
            try
            {
                // A non-string flag makes this cast throw InvalidCastException. The general catch
                // below logs it and the method returns an empty string, which Execute reports as
                // InvalidInput.
                string msgEnabledFlag = (string)lostMessagingEnabled;
                if (ageThreshold == null)
                {
                    // A missing threshold defaults to "14".
                    ageThreshold = "14";
                }
                //In ID: number is fetched as string from repository for "contentAgeLimit". Hence, we need to pass value of Age Threshold in String format
                if (deviceType.Equals("DI"))
                {
                    // Example: a flag of "true" becomes "True" and "false" becomes "False"; the EN
                    // branch below sends the flag unchanged. Execute replaces a null or empty flag
                    // with "false" first, so First() here has a character to read.
                    Jsonformat = JsonConvert.SerializeObject(new LostMessageNotificationProperty
                    {
                        Version = "1.1.0",
                        LostMessagingEnabled = ((msgEnabledFlag.First().ToString().ToUpperInvariant()) + string.Join(string.Empty, msgEnabledFlag.Skip(1))),
                        LicenseName = "ManagedMessaging",
                        AgeThreshold = (string)ageThreshold
                    });
                }
                else if (deviceType.Equals("EN"))
                {
                    // LostMessaging throws for a null or malformed lostMessages parameter. The
                    // catch blocks turn that into an empty return, so Execute fails the step with
                    // InvalidInput.
                    Jsonformat = JsonConvert.SerializeObject(new LostMessage
                    {
                        Version = "1.1.0",
                        LostMessagingEnabled = msgEnabledFlag,
                        LicenseName = "ManagedMessaging",
                        AgeThreshold = (string)ageThreshold,
                        LostMessages = LostMessaging(lostMessaging)
                    });
                }
            }
            catch (JsonSerializationException jsonSerializationException)
            {
                Log.Error("src=PipelineStepLostMessageNotification, method=JsonStructure, address=" + Pipeline.Access.Address + ",exceptionmessage=" + jsonSerializationException.Message + ", details=, details=Failed to serialize LostMessageNotification to JSON.");

            }
            catch (Exception ex)
            {
                Log.Error("src=PipelineStepLostMessageNotification, method=JsonStructure, address=" + Pipeline.Access.Address +
                          ",exceptiontype=" + ex.GetType() + ", exceptionmessage=" + ex.Message
                          + ", details=Failed to serialize LostMessageNotification to JSON.");
            }
            // When an exception is caught, the value returned is an empty string.
            return Jsonformat;
        }

        /// <summary>
        /// Maps each element of the JSON array text to a LostMessages entry, reading languageCode
        /// and message. A missing key gives a null field, and "[]" gives an empty list.
        /// </summary>
        public List<LostMessages> LostMessaging(object lostMessaging)
        {
            return (from item in JArray.Parse(lostMessaging.ToString())
                    select new LostMessages()
                    {
                        LanguageCode = (string)item["languageCode"],
                        Message = (string)item["message"]
                    }).ToList();
        }

        protected override bool Execute(out Object stepResult)
        {
            string result = null;
            string returnNullAs = null;
            string Jsonformat = null;
            string deviceType = null;
            try
            {
                object url;
                Pipeline.Parameters.TryGetValue("url", out url);
                object returnAs;
                Pipeline.Parameters.TryGetValue("returnNullAs", out returnAs);
                object lostMessagingEnabled;
                Pipeline.Parameters.TryGetValue("lostMessagingEnabled", out lostMessagingEnabled);
                object lostMessaging;
                Pipeline.Parameters.TryGetValue("lostMessages", out lostMessaging);
                object ageThreshold;
                Pipeline.Parameters.TryGetValue("ageThreshold", out ageThreshold);
                // The device type code comes from the previous step's result. Any value other than
                // "DI" or "EN" leaves JsonStructure's payload empty, which leads to the
                // InvalidInput failure below.
                deviceType = Pipeline.LastResult.ToString();
                // A missing or empty flag becomes "false", so the DI branch never upper-cases the
                // first letter of an empty string.
                if (string.IsNullOrEmpty(lostMessagingEnabled?.ToString()))
                {
                    lostMessagingEnabled = "false";
                }
                Jsonformat = JsonStructure(lostMessagingEnabled, lostMessaging, ageThreshold, deviceType);
                if (string.IsNullOrEmpty(Jsonformat))
                {
                    stepResult = string.Empty;
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.InvalidInput;
                    AddResultDetails(string.Format("Parameter lostMessages is invalid or empty.Invalid input on PipelineStepLostMessageNotification"));
                    return false;
                }

                // A missing url parameter is passed on as null instead of failing here.
                string relativeUrl = url != null ? url.ToString() : null;
                if (returnAs != null)
                {
                    returnNullAs = (string)returnAs;
                }
                // An authorization failure raised by this call is handled by the
                // EapUnauthorizedAccessException catch below.
                result = XmlRest.SetRawData(Pipeline, relativeUrl, Jsonformat).Content;

                // With no content, returnNullAs picks the outcome: "ItemNotSupported" throws,
                // "FailedValueNotPresent" fails with ValueNotPresent, and any other value,
                // including none, returns false with only a detail message and leaves Result and
                // ResultReason as they were.
                if (result == null)
                {
                    if (returnNullAs == "ItemNotSupported")
                    {
                        Log.DebugFormat("  PipelineStep #{0} GetJson raw: {1} = {2}-{3}",
                            Pipeline.ExecuteNextOrderNumber, relativeUrl, Pipeline.Result, Pipeline.ResultReason);
                        throw new EapItemNotSupportedException();
                    }

                    if (returnNullAs == "FailedValueNotPresent")
                    {
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.ValueNotPresent;
                        var message = string.Format("  PipelineStep #{0} GetJson raw: {1}  = {2}-{3}",
                            Pipeline.ExecuteNextOrderNumber, relativeUrl, Pipeline.Result, Pipeline.ResultReason);
                        Log.DebugFormat(message);
                        AddResultDetails(message);
                        stepResult = string.Empty;
                        return false;

                    }
                    stepResult = string.Empty;
                    AddResultDetails(string.Format("Response is null in PipelineStep #{0}", Pipeline.ExecuteNextOrderNumber));
                    return false;
                }
                // Content containing the substring "403" is reported as a missing license and is
                // returned as the step result.
                if (result.Contains("403"))
                {
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.MissingLicense;
                    stepResult = result;
                    Log.Error(result);
                    AddResultDetails(string.Format("PipelineStep {0} has missing license failure", Pipeline.ExecuteNextOrderNumber));
                    return false;
                }
            }
            catch (EapUnauthorizedAccessException ex)
            {
                string message = ex.Message;
                // Only a Forbidden message maps to MissingLicense. When the set itself threw,
                // result is still null, so the step result is null. Other authorization failures
                // are rethrown as a new exception that carries only the message.
                if (message.Contains("Forbidden"))
                {
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.MissingLicense;
                    stepResult = result;
                    Log.Error(result);
                    AddResultDetails(string.Format("PipelineStep {0} has missing license failure", Pipeline.ExecuteNextOrderNumber));
                    return false;
                }
                throw new EapUnauthorizedAccessException(message);
            }

            /* 
             * Returning Json structure instead of result.Content to avoid validation check in XRA implementation to  perform set and verify.
             */
            stepResult = Jsonformat;
            return true;
        }
    }
}
