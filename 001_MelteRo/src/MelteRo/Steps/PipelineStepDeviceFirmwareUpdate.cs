/*
 * Runs the firmware-update steps of a pipeline against a device's REST endpoints. Execute reads
 * the step's Operand and hands control to one method per operation. Each method reads its inputs
 * from Pipeline.Parameters, calls XmlRest to GET or send JSON, and reshapes the device's JSON into
 * one of the nested data classes, which it serializes into stepResult. Write calls choose their
 * HTTP verb through the shared "setOperation" parameter, which each method sets just before
 * SetRawData. Operations without a suffix use fixed directedUpdate and autoUpdate paths; the
 * CDM-suffixed ones take their paths from the "url", "historyUrl" and "capabilityValue"
 * parameters. Failures are recorded through AddResultDetails and the pipeline result codes, and
 * unexpected exceptions are rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using MelteRo.Pipes;
using EapNetworkLib;
using EapXmlRepository;
using log4net;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using McoTranslation.Message;

namespace MelteRo.Steps
{
    /// <summary>
    /// Pipeline step whose operations share the Pipeline state (Parameters, ConfigItemRequest,
    /// ConfigItemResponse, Result) instead of taking arguments. A caller chooses the operation by
    /// setting Operand and supplies its inputs by filling the parameter dictionary before Execute
    /// runs. Methods that start a directed update write the new operation id into
    /// ConfigItemRequest.Value. The status and install methods take an "operationId" parameter,
    /// which they put into the path or compare with the device's record.
    /// </summary>
    class PipelineStepDeviceFirmwareUpdate : PipelineStepRegisterAuthenticationAgent

    {
         /// <summary>
         /// Capability record returned by GetFirmwareUpdatePullCapability. Its JSON names are
         /// capitalized, while the device sends lower-case keys, so the step output never equals
         /// the raw device document even when every value is present.
         /// </summary>
         internal class DeviceFirmwareUpgradeCapability
        {
            /// <summary>
            /// Filled from the device's "version" key through Convert.ToString, so a missing key
            /// gives an empty string, not null.
            /// </summary>
            [JsonProperty(PropertyName = "Version")]
            public string Version { get; set;}

            /// <summary>
            /// Holds the device's boolean flag as text, because Convert.ToString flattens the JSON
            /// token before it is stored.
            /// </summary>
            [JsonProperty(PropertyName = "PauseAfterDownloadSupported")]
            public string PauseAfterDownloadSupported { get; set; }

            /// <summary>
            /// Typed object rather than string, so the device's array of reset modes is assigned as
            /// the original token and serialized back as a JSON array instead of being flattened to
            /// text.
            /// </summary>
            [JsonProperty(PropertyName = "ResetDataModesSupported")]
            public object ResetDataModesSupported { get; set; }
           
        }
        /// <summary>
        /// Common result shape filled by GetFirmwareUpgradeKick, GetFirmwareUpgradeKickCdm and
        /// GetFirmwareUpdateKickPullStatusCdm. Each method fills a different subset. String members
        /// a method leaves unassigned are written as JSON null, except FailureReason, which is
        /// dropped when null.
        /// </summary>
        internal class DeviceFirmwareUpgradeGet
        {
            /// <summary>
            /// Holds the device's operationId in the fixed-path read, the CDM clientInstanceId in
            /// the CDM read, and the caller's requested id in the CDM status read.
            /// </summary>
            [JsonProperty(PropertyName = "OperationId")]
            public string OperationId { get; set; }

             [JsonProperty(PropertyName = "DownloadUrl")]
            public string DownloadUrl { get; set; }

             [JsonProperty(PropertyName = "PauseAfterDownload")]
            public string PauseAfterDownload { get; set; }

             [JsonProperty(PropertyName = "UpdateFirmwareVersion")]
            public string UpdateFirmwareVersion { get; set; }
            
             [JsonProperty(PropertyName = "DownloadStartTime")]
            public string DownloadStartTime { get; set; }

             [JsonProperty(PropertyName = "DownloadCompleteTime")]
            public string DownloadCompleteTime { get; set; }

             [JsonProperty(PropertyName = "DownloadProgressPercent")]
            public string DownloadProgressPercent { get; set; }

             [JsonProperty(PropertyName = "Status")]
            public string Status { get; set; }

            [JsonProperty(PropertyName = "ResetDataMode")]
            public string ResetDataMode { get; set; }

            /// <summary>
            /// Lower-case JSON name, unlike its capitalized siblings, and skipped when null.
            /// Convert.ToString never returns null, so once a method assigns it, even from a
            /// missing token, the key appears holding an empty string.
            /// </summary>
            [JsonProperty(PropertyName = "failureReason", NullValueHandling = NullValueHandling.Ignore)]
            public string FailureReason { get; set; }           
           
        }
         /// <summary>
         /// Mirrors the CDM directed-update record under the device's own camelCase names: state,
         /// serviceUrl, pause and reset options, updateVersion and the download progress fields.
         /// </summary>
         internal class DeviceFirmwareUpgradeGetCdm
        {
            [JsonProperty(PropertyName = "state")]
            public string State { get; set; }

             [JsonProperty(PropertyName = "serviceUrl")]
            public string ServiceUrl { get; set; }

             [JsonProperty(PropertyName = "pauseAfterDownload")]
            public string PauseAfterDownload { get; set; }

             [JsonProperty(PropertyName = "resetDataMode")]
            public string ResetDataMode { get; set; }

             [JsonProperty(PropertyName = "updateVersion")]
            public string UpdateVersion { get; set; }
            
             [JsonProperty(PropertyName = "downloadProgressPercent")]
            public string DownloadProgressPercent { get; set; }

             [JsonProperty(PropertyName = "downloadStartTime")]
            public string DownloadStartTime { get; set; }

             [JsonProperty(PropertyName = "downloadCompleteTime")]
            public string DownloadCompleteTime { get; set; }
                            
            
        }

        /// <summary>
        /// Result shape of GetFirmwareUpdateKickPullStatus. Every member is assigned through
        /// Convert.ToString, so fields missing from the device JSON come out as empty strings
        /// rather than null, and all seven keys are always written.
        /// </summary>
        internal class DeviceFirmwareUpgradeStatus
        {
            [JsonProperty(PropertyName = "OperationId")]
            public string OperationId { get; set; }

            [JsonProperty(PropertyName = "DownloadStartTime")]
            public string DownloadStartTime { get; set; }

            [JsonProperty(PropertyName = "DownloadCompleteTime")]
            public string DownloadCompleteTime { get; set; }

            [JsonProperty(PropertyName = "DownloadProgressPercent")]
            public string DownloadProgressPercent { get; set; }

            /// <summary>
            /// Spelled "Updated…", matching the "updatedFirmwareVersion" key read from the
            /// per-operation status response; DeviceFirmwareUpgradeGet uses UpdateFirmwareVersion
            /// instead.
            /// </summary>
            [JsonProperty(PropertyName = "UpdatedFirmwareVersion")]
            public string UpdatedFirmwareVersion { get; set; }

            [JsonProperty(PropertyName = "Status")]
            public string Status { get; set; }

            /// <summary>
            /// Has no NullValueHandling setting, unlike FailureReason in DeviceFirmwareUpgradeGet,
            /// but the status method always assigns a string, so the key is present either way.
            /// </summary>
            [JsonProperty(PropertyName = "FailureReason")]
            public string FailureReason { get; set; }
            
        }

        /// <summary>
        /// Request body for the fixed-path directed-update POST. PostFirmwareUpgradeKick converts
        /// all four values to strings, so a boolean pauseAfterDownload is sent as text, not as a
        /// JSON boolean.
        /// </summary>
        internal class DeviceFirmwareUpgrade
        {
            [JsonProperty(PropertyName = "version")]
            public string Version { get; set; }

            [JsonProperty(PropertyName = "downloadUrl")]
            public string DownloadUrl { get; set; }

            [JsonProperty(PropertyName = "pauseAfterDownload")]
            public string PauseAfterDownload { get; set; }

            [JsonProperty(PropertyName = "resetDataMode")]
            public string ResetDataMode { get; set; }
           
        }
         /// <summary>
         /// Request body for the CDM directed-update PATCH. pauseAfterDownload and resetDataMode
         /// are left out when null; PatchFirmwareUpdateKickPull relies on this to drop a pause
         /// option the device does not support.
         /// </summary>
         internal class DeviceFirmwareUpgradeCdm
        {
            [JsonProperty(PropertyName = "version")]
            public string Version { get; set; }

            [JsonProperty(PropertyName = "updateType")]
            public string UpdateType { get; set; }

            [JsonProperty(PropertyName = "serviceUrl")]
            public string ServiceUrl { get; set; }

            /// <summary>
            /// Kept as object so the caller's parameter value passes through with its own JSON
            /// type, for example a boolean stays a boolean, instead of being turned into text.
            /// </summary>
            [JsonProperty(PropertyName = "pauseAfterDownload", NullValueHandling = NullValueHandling.Ignore)]
            public object PauseAfterDownload { get; set; }

            [JsonProperty(PropertyName = "resetDataMode", NullValueHandling = NullValueHandling.Ignore)]
            public string ResetDataMode { get; set; }

            /// <summary>
            /// Always set to the downloadPending constant by PatchFirmwareUpdateKickPull, so every
            /// CDM directed update is requested in that initial state.
            /// </summary>
            [JsonProperty(PropertyName = "state")]
            public string State { get; set; }

            /// <summary>
            /// Set to a freshly generated GUID. The CDM status read later compares its requested
            /// operationId with the device's clientInstanceId, so this value is what ties the two
            /// steps together.
            /// </summary>
            [JsonProperty(PropertyName = "clientInstanceId")]
            public string ClientInstanceId { get; set; }
           
        }
        /// <summary>
        /// Body for the CDM install PATCH. It has no NullValueHandling, so a missing updateType is
        /// still written as "updateType": null.
        /// </summary>
        internal class InitiateInstallCdm
        {
            [JsonProperty(PropertyName = "state")]
            public string State { get; set; }

            [JsonProperty(PropertyName = "updateType")]
            public string UpdateType { get; set; }

           
        }
        /// <summary>
        /// Body for the fixed-path install or cancel PATCH. The operation id is not in the body; it
        /// travels in the request path built by PatchFirmwareUpgradeKick.
        /// </summary>
        internal class InitiateInstall
        {
            [JsonProperty(PropertyName = "version")]
            public string Version { get; set; }

            [JsonProperty(PropertyName = "status")]
            public string Status { get; set; }
           
        }
        /// <summary>
        /// Top level of the auto-update configuration body. No member ignores nulls, so every unset
        /// value is first written as JSON null; PutAutoUpdateConfigurationKickPull then removes
        /// those keys from the parsed JObject before sending.
        /// </summary>
        internal class DeviceFirmwareAutoUpdateConfigurationPut
        {
            /// <summary>
            /// Receives the lowercased text "true" or "false", so it is serialized as a JSON string
            /// rather than a boolean.
            /// </summary>
            [JsonProperty(PropertyName = "scheduleEnabled")]
            public object ScheduleEnabled { get; set; }

            [JsonProperty(PropertyName = "installSchedule")]
            public DeviceAutoUpdateConfigurationPutInstallSchedule InstallSchedule { get; set; }
        }
        /// <summary>
        /// The installSchedule block. time, recurrence and days are each optional, and the put
        /// method removes the ones that were not supplied.
        /// </summary>
        internal class DeviceAutoUpdateConfigurationPutInstallSchedule
        {
            [JsonProperty(PropertyName = "time")]
            public string Time { get; set; }

            [JsonProperty(PropertyName = "recurrence")]
            public DeviceFirmwareAutoUpdatePutRecurrence Recurrence { get; set; }

            /// <summary>
            /// Assigned only from a parameter that is already a string array; the put method casts
            /// it directly, without splitting or converting.
            /// </summary>
            [JsonProperty(PropertyName = "days")]
            public string[] Days { get; set; }
        }
        /// <summary>
        /// The recurrence block. Frequency keeps whatever type the parameter held, so a string "2"
        /// serializes as "2" with quotes while an integer 2 serializes as 2.
        /// </summary>
        internal class DeviceFirmwareAutoUpdatePutRecurrence
        {
            [JsonProperty(PropertyName = "frequency")]
            public object Frequency { get; set; }

            [JsonProperty(PropertyName = "unit")]
            public string Unit { get; set; }
        }


        /// <summary>
        /// Optional replacement for the REST client; while it is null, device calls go to
        /// NetworkManager.
        /// </summary>
        INetworkManagerXmlRest xmlRest;
        /// <summary>
        /// Every device call in this step goes through this property. The getter returns the
        /// assigned client or, while none is assigned, NetworkManager, so assigning null restores
        /// that default. The getter is private, so only this class reads it; the setter is
        /// internal.
        /// </summary>
        internal INetworkManagerXmlRest XmlRest
        {
            private get
            {
                return xmlRest ?? NetworkManager;
            }
            set
            {
                xmlRest = value;
            }
        }

        /// <summary>
        /// Operand values matched by Execute. The CDM-suffixed operations take their device paths
        /// from pipeline parameters instead of the path constants below.
        /// </summary>
        internal const string FirmwareUpdatePullCapabilityCdm = "FirmwareUpdatePullCapabilityCdm";
        internal const string GetFirmwareUpdateKickPullCdm = "GetFirmwareUpdateKickPullCdm";
        internal const string SetFirmwareUpdateKickPullCdm = "SetFirmwareUpdateKickPullCdm";

        /// <summary>
        /// Operand values for the fixed-path operations; Execute sends each to exactly one method.
        /// </summary>
        internal const string FirmwareUpdatePullCapability = "FirmwareUpdatePullCapability";
        internal const string GetFirmwareUpdateKickPull = "GetFirmwareUpdateKickPull";
        internal const string SetFirmwareUpdateKickPull = "SetFirmwareUpdateKickPull";
        internal const string FirmwareUpdateKickPullStatus = "FirmwareUpdateKickPullStatus";
        internal const string FirmwareUpdateKickPull = "FirmwareUpdateKickPull";
        internal const string AutoUpdateKickPull = "AutoUpdateKickPull";
        internal const string GetAutoUpdateConfigurationKick = "GetAutoUpdateConfigurationKick";
        internal const string SetAutoUpdateConfigurationKick = "SetAutoUpdateConfigurationKick";
                        
         //Constants
        internal const string Scheme = "https://";
        /// <summary>
        /// Fixed device paths for the operations without a suffix, passed unchanged to XmlRest. The
        /// status and install-patch methods repeat the directedUpdate path as a literal and append
        /// "/" plus the operation id to it.
        /// </summary>
        internal const string FirmwarePullCapabilityUrl = "/hp/device/cdm/common/firmwareUpdate/v1/capabilities";
        internal const string FirmwareUpdateKickUrl = "/hp/device/cdm/common/firmwareUpdate/v1/directedUpdate";
        internal const string AutoUpdateKickUrl = "/hp/device/cdm/common/firmwareUpdate/v1/autoUpdate";
        internal const string AutoUpdateConfigurationKickUrl = "/hp/device/cdm/common/firmwareUpdate/v1/autoUpdate/configuration";
        /// <summary>
        /// Values written into the CDM directed-update body, giving the update type and the initial
        /// state. downloadPendingState is also the default state in PatchFirmwareUpgradeKickCdm
        /// when no status parameter is given.
        /// </summary>
        private const string directedUpdate = "directedUpdate";
        private const string downloadPendingState = "downloadPending";


        /// <summary>
        /// Two more CDM operands, dispatched the same way as the others.
        /// </summary>
        internal const string InstallFirmwareUpdateKickPullCdm = "InstallFirmwareUpdateKickPullCdm";
        internal const string FirmwareUpdateKickPullStatusCdm = "FirmwareUpdateKickPullStatusCdm";
       

         /// <summary>
         /// Dispatches on Operand to one operation method and returns that method's success flag.
         /// The method's stepResult is passed out unchanged. An Operand that matches no case leaves
         /// stepResult empty and returns false without any device call and without touching result
         /// codes.
         /// </summary>
         protected override bool Execute(out object stepResult)
        {

        // Logged before dispatch, so every run of the step leaves this entry even when the Operand
        // matches no case.
        Log.Debug("Started executing PipelineStepFirmwareUpdateKickpull");

        // Step Result that will be mapped to ConfigItemResponse result.
        string setResult = string.Empty;

        //Last Result from stepresult sent from device
        var lastResult = Pipeline.LastResult;

        //Last result from previous step.
        
        if ((null != lastResult))
        {
            setResult = lastResult.ToString();
            
        }
        // Assigned before the switch because an out parameter must be set on every path, including
        // an Operand that matches no case.
        stepResult = string.Empty;
        bool returnValue = false;
        // The operation name. GetFirmwareUpdatePullCapability reads Operand again itself to choose
        // its path.
        var method = Operand;

        switch (method)
        {
            // Each case passes stepResult straight through; the called method sets result codes
            // and details itself.
            case FirmwareUpdatePullCapability:
            returnValue = GetFirmwareUpdatePullCapability(out stepResult);
            break;

            case GetFirmwareUpdateKickPull:
            returnValue = GetFirmwareUpgradeKick(out stepResult);
            break;

            // The Set operand without a suffix maps to a POST on the fixed directedUpdate path,
            // while its CDM counterpart further down maps to a PATCH.
            case SetFirmwareUpdateKickPull:
            returnValue = PostFirmwareUpgradeKick(out stepResult);
            break;

            case FirmwareUpdateKickPullStatus:
            returnValue = GetFirmwareUpdateKickPullStatus(out stepResult);
            break;
                                            
            // Despite the name, this operand starts the install or cancel PATCH for an existing
            // operation, not a new download.
            case FirmwareUpdateKickPull:
            returnValue = PatchFirmwareUpgradeKick(out stepResult);
            break;

            case AutoUpdateKickPull:
            returnValue = PostAutoUpdateKick(out stepResult);
            break;

            case GetAutoUpdateConfigurationKick:  
            returnValue = GetAutoUpdateConfigurationKickPull(out stepResult);
            break;

            case SetAutoUpdateConfigurationKick:
            returnValue = PutAutoUpdateConfigurationKickPull(out stepResult);                  
            break;

            // Both capability operands reach the same method, which looks at Operand to pick
            // either the fixed path or the "url" parameter.
            case FirmwareUpdatePullCapabilityCdm:
            returnValue = GetFirmwareUpdatePullCapability(out stepResult);
            break;

            // CDM counterparts that read, start, poll and install a directed update through paths
            // supplied by the caller.
            case GetFirmwareUpdateKickPullCdm:
            returnValue = GetFirmwareUpgradeKickCdm(out stepResult);
            break;

            case SetFirmwareUpdateKickPullCdm:
            returnValue = PatchFirmwareUpdateKickPull(out stepResult);
            break;

            case FirmwareUpdateKickPullStatusCdm:
            returnValue = GetFirmwareUpdateKickPullStatusCdm(out stepResult);
            break;

            case InstallFirmwareUpdateKickPullCdm:
            returnValue = PatchFirmwareUpgradeKickCdm(out stepResult);
            break;
                                 
         }
        // True means the operation completed. Handled device failures come back as false with
        // result codes already set; unhandled ones arrive as exceptions from the called method.
        return returnValue;
        }

        /// <summary>
        /// This method gets the device firmware upgrade capability from device.
        /// </summary>
        /// <param name="stepResult">
        /// Passes the device resonse back to ConfigItemResponse.Value
        /// </param>
        /// <remarks>
        ///  DeviceFirmwareUpgradeCapability structure is
        ///    Example of data being parsed:
        ///    {
        ///         "version": "1.0.0",
        ///         "pauseAfterDownloadSupported": true,
        ///         "resetDataModesSupported": [
        ///                                     "none",
        ///                                     "deviceSecurity,userSecuritySettings,sanitizeEncryptedDrives"
        ///                                    ]
        ///     }
        /// </remarks>
        /// <returns>
        /// true: If the operation succeeds
        /// false: If the operation fails.
        /// </returns>
        public bool GetFirmwareUpdatePullCapability(out object stepResult)
        {
            // Becomes true only after the reshaped JSON is serialized into stepResult; every
            // handled failure returns it as false.
            var returnValue = false;
            stepResult = string.Empty;

            string deviceResponse = string.Empty;
            JObject resultInfo = null; 
           
            string serializedData = string.Empty;
           

            // Read before the try on every call but used only for the CDM operand. A missing key
            // leaves url null, and casting null to string is allowed.
            object url;  //Url of the device firmware capabilities
            Pipeline.Parameters.TryGetValue("url", out url);
            var deviceUrl = (string)url;

            try
            {
                //CDM functions
                if (Operand != null && Operand == FirmwareUpdatePullCapabilityCdm)
                {
                    // CDM operand: fetches the capability document from the path the caller
                    // supplied in "url".
                    deviceResponse = XmlRest.GetRawData(Pipeline, deviceUrl).Content;
                }
                else
                {
                // Operand without a suffix: fetches from the fixed capabilities path.
                deviceResponse = XmlRest.GetRawData(Pipeline, FirmwarePullCapabilityUrl).Content;
                }
               
                // A body that is not a JSON object, including empty text or the literal null,
                // fails here. It is reported as DeviceError on ConfigItemResponse, and the method
                // returns false instead of throwing.
                try
                {
                    resultInfo = JObject.Parse(deviceResponse);

                }
                catch (Exception ex)
                {
                    // Builds a Base64 copy for the log only when resultInfo has text; the raw
                    // response body is logged in either case.
                    var encodedResponse = string.Empty;
                    if (!string.IsNullOrEmpty(resultInfo != null ? resultInfo.ToString() : null))
                    {
                         encodedResponse = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(resultInfo != null ? resultInfo.ToString() : null));
                    }
                    Log.Info("Failed to parse device response " + (deviceResponse != null ? deviceResponse.ToString() : null) + " Encoded response is " + encodedResponse);
                    AddResultDetails("Failed to parse device response");
                    // Parse failures are recorded on ConfigItemResponse, while the HTTP failures
                    // in the catch blocks below set Pipeline.Result and Pipeline.ResultReason.
                    Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoResultReason.DeviceError;
                    return returnValue;

                }                     


            // Missing keys give null tokens. Version and PauseAfterDownloadSupported then become
            // empty strings through Convert.ToString, while a missing resetDataModesSupported
            // stays null and is serialized as null.
            var version = resultInfo?.SelectToken("version");
            var pauseAfterDownloadSupported = resultInfo?.SelectToken("pauseAfterDownloadSupported");
            var resetDataModesSupported = resultInfo?.SelectToken("resetDataModesSupported");

              // Worked example: for the sample in the remarks, the step result carries Version
              // "1.0.0", the pause flag as text, and ResetDataModesSupported as a two-entry array.
              // The second entry stays one comma-joined string, not three separate modes.
              var DeviceFirmwareUpgradeResult = new DeviceFirmwareUpgradeCapability()
                {
                    Version = Convert.ToString(version),
                    PauseAfterDownloadSupported = Convert.ToString(pauseAfterDownloadSupported),
                    ResetDataModesSupported = resetDataModesSupported
                    
                };

                serializedData = JsonConvert.SerializeObject(DeviceFirmwareUpgradeResult);            
                stepResult = serializedData;
                returnValue = true;
            
            }
            catch (EapUnauthorizedAccessException e)
            {
                // Authorization failure. When the inner exception is an HTTP protocol error, the
                // step fails with HttpAuthorizationFailed and returns false. Any other cause is
                // added to the details and rethrown, so the pipeline sees the exception.
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                Log.Info("The details of the error occured for GetFirmwareUpgradePullCapability : " + message);
                // ewpe is the inner exception when it is an EapWebProtocolException, otherwise
                // null. Its Status supplies the HTTP code written into the details text.
                EapWebProtocolException ewpe = (e.InnerException != null && e.InnerException is EapWebProtocolException) ? (EapWebProtocolException)e.InnerException : null;
                if (ewpe != null) 
                { 
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.HttpAuthorizationFailed;
                    AddResultDetails("GetFirmwareUpdatePullCapability failed with exception type=" + e.GetType().Name + " and HttpStatusCode : " + ewpe.Status);   
                    
                }
                else
                {            
                    AddResultDetails(message);
                    throw;
                }
            }
            
            catch (EapResourceNotFoundException e)
            {
                // Not-found is always absorbed here. The details come from the HTTP status when a
                // protocol error is inside, or else from the user message, and the step fails with
                // DeviceError without rethrowing.
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                Log.Info("The details of the error occured for GetFirmwareUpgradePullCapability : " + message);
                EapWebProtocolException ewpe = (e.InnerException != null && e.InnerException is EapWebProtocolException) ? (EapWebProtocolException)e.InnerException : null;
                // Prefers the UserMessage of an inner EapWebException and falls back to the outer
                // exception's message.
                string userfriendlymsg = (e.InnerException is EapWebException) ? (((EapWebException)e.InnerException) != null ? ((EapWebException)e.InnerException).UserMessage : "An error occured") : e.Message; 

                if (ewpe != null)            
                {
                    AddResultDetails("GetFirmwareUpdatePullCapability failed with exception type=" + e.GetType().Name + " and HttpStatusCode : " + ewpe.Status); 
                    
                }
                else
                {
                    
                    AddResultDetails(userfriendlymsg);            
                }
               // Set after the if/else, so both branches end with the same DeviceError result.
               Pipeline.Result = McoResultCode.Failed;
               Pipeline.ResultReason = McoResultReason.DeviceError;

            }
            catch (Exception e)
            {
                    // Any other exception is recorded and rethrown, including one that escapes the
                    // inner try blocks. This catch comes last, so the more specific handlers above
                    // always take precedence.
                    string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                    message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                    AddResultDetails(message);
                    Log.Info("The details of the error occured for GetFirmwareUpgradePullCapability : " + message);                  
                    throw;
                

            }

            // Reached with true after success, or with false after a not-found or a handled
            // authorization failure.
            return returnValue;
        }

        /// <summary>
        /// This method gets the device firmware upgrade kick pull.
        /// </summary>
        /// <param name="stepResult">
        /// Passes the device resonse back to ConfigItemResponse.Value
        /// </param>
        /// <remarks>
        ///  DeviceFirmwareUpgradeGet structure is
        ///    Example of data being parsed:
        ///   {
        ///       "operationId": "2e0002c2-2f74-4137-a958-340fc063a4a6",
        ///       "ticket": {
        ///           "pauseAfterDownload": true,
        ///           "resetDataMode": "userSecuritySettings",
        ///           "downloadUrl": "..."
        ///       },
        ///       "updateFirmwareVersion": "2.0.0",
        ///       "downloadStartTime": "2015-03-01T14:03:25-08:00",
        ///       "downloadCompleteTime": "2015-03-01T14:03:27-08:00",
        ///       "downloadProgressPercent": "100",
        ///       "status": "readyToBeInstalled",
        ///       "resetDataMode": "deviceSecurity"
        ///    }
        /// </remarks>
        /// <returns>
        /// true: If the operation succeeds
        /// false: If the operation fails.
        /// </returns>
        public bool GetFirmwareUpgradeKick(out object stepResult)
        {
            // Starts false; only the full parse-and-serialize path sets it to true.
            var returnValue = false;
            stepResult = string.Empty;
            var serializedData = string.Empty;            

            string deviceResponse = string.Empty;
            JObject resultInfo = null;
            JObject ticket = null;

           
            //strings for parsing.
            object pauseAfterDownload = null;
            // Declared as object so each can hold either the JToken that SelectToken returns or
            // null until Convert.ToString flattens it.
            object downloadUrl = null;
            object downloadStartTime = null;
            object downloadCompleteTime = null;
            object downloadProgressPercent = null;
            object updateFirmwareVersion = null;
            object deviceStatus = null;
            object updatedResetDataMode = null;
            object ticketDeviceResponse = null;

            try
            {
                // Reads the current directed update from the fixed path; no operation id is needed
                // for this read.
                deviceResponse = XmlRest.GetRawData(Pipeline, FirmwareUpdateKickUrl).Content;
                
                try
                {

                    // A body that is the literal "null" or empty leaves resultInfo null. The
                    // method still succeeds and returns a record whose assigned fields are all
                    // empty strings, with FailureReason left out.
                    if (!deviceResponse.Equals("null"))
                    {
                        if (!string.IsNullOrEmpty(deviceResponse != null ? deviceResponse.ToString() : null))
                        {
                            resultInfo = JObject.Parse(deviceResponse.ToString());
                        }
                    }
                   
                }
                catch (Exception ex)
                {
                    var encodedResponse = string.Empty;
                    if (!string.IsNullOrEmpty(resultInfo != null ? resultInfo.ToString() : null))
                    {
                         encodedResponse = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(resultInfo != null ? resultInfo.ToString() : null));
                    }
                    Log.Info("Failed to parse device response " + (deviceResponse != null ? deviceResponse.ToString() : null) + " Encoded response is " + encodedResponse);
                    AddResultDetails("Failed to parse device response");
                    Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoResultReason.DeviceError;
                    
                    return returnValue;
                }

            // Top-level fields are read directly, while pauseAfterDownload and downloadUrl live
            // inside the nested ticket object.
            var operationId = resultInfo?.SelectToken("operationId");
            var ticketResponse = resultInfo?.SelectToken("ticket");
             updateFirmwareVersion = resultInfo?.SelectToken("updateFirmwareVersion");
             downloadStartTime = resultInfo?.SelectToken("downloadStartTime");
             downloadCompleteTime = resultInfo?.SelectToken("downloadCompleteTime");
             downloadProgressPercent = resultInfo?.SelectToken("downloadProgressPercent");
             deviceStatus = resultInfo?.SelectToken("status");
             updatedResetDataMode = resultInfo?.SelectToken("resetDataMode");

             try
             {
                 // The ticket token is parsed again from its text to get a JObject. A ticket that
                 // is not an object, such as a string or an array, fails parsing and returns false
                 // with DeviceError.
                 ticket = ticketResponse != null ? JObject.Parse(ticketResponse.ToString()) : null;
             }
             catch (Exception ex)
             {
                 var encodedResponse = string.Empty;
                 if (!string.IsNullOrEmpty(ticket !=null ? ticket.ToString() : null))
                 {
                      encodedResponse = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(ticket != null ? ticket.ToString() : null));
                 }
                 Log.Info("Failed to parse ticket info in device response " + (ticketResponse != null ? ticketResponse.ToString() : null) + " Encoded response is " + encodedResponse);
                 AddResultDetails("Failed to parse ticket info in device response");
                 Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                 Pipeline.ConfigItemResponse.ResultReason = McoResultReason.DeviceError;
                    return returnValue;

             }

             // Without a ticket, PauseAfterDownload and DownloadUrl stay null and become empty
             // strings in the result.
             if (ticket != null)
             {
                pauseAfterDownload = ticket?.SelectToken("pauseAfterDownload");
                downloadUrl = ticket?.SelectToken("downloadUrl");
             }


              //parse result and map them to JSON names. Send back an object
              var DeviceFirmwareUpgradeResult = new DeviceFirmwareUpgradeGet()
                {
                    OperationId = Convert.ToString(operationId),
                    PauseAfterDownload = Convert.ToString(pauseAfterDownload),
                    DownloadUrl = Convert.ToString(downloadUrl),
                    UpdateFirmwareVersion = Convert.ToString(updateFirmwareVersion),
                    DownloadStartTime = Convert.ToString(downloadStartTime),
                    DownloadCompleteTime = Convert.ToString(downloadCompleteTime),
                    DownloadProgressPercent = Convert.ToString(downloadProgressPercent),
                    Status = Convert.ToString(deviceStatus),
                    ResetDataMode = Convert.ToString(updatedResetDataMode)
                    
                };


                // Worked example from the remarks: OperationId is the device's operationId,
                // PauseAfterDownload comes from ticket.pauseAfterDownload, Status is
                // "readyToBeInstalled", and ResetDataMode is the top-level "deviceSecurity", not
                // the ticket's "userSecuritySettings".
                serializedData = JsonConvert.SerializeObject(DeviceFirmwareUpgradeResult);            
                stepResult = serializedData;
                returnValue = true;
            
            }
            catch (EapUnauthorizedAccessException e)
            {
                // Same authorization handling as the capability read: a protocol error inside
                // gives HttpAuthorizationFailed and false, anything else is rethrown.
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                Log.Info("The details of the error occured for GetFirmwareUpgradeKick : " + message);
                EapWebProtocolException ewpe = (e.InnerException != null && e.InnerException is EapWebProtocolException) ? (EapWebProtocolException)e.InnerException : null;
                if (ewpe != null) 
                { 
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.HttpAuthorizationFailed;
                     AddResultDetails("GetFirmwareUpgradeKick failed with exception type=" + e.GetType().Name + " and HttpStatusCode : " + ewpe.Status);   
                    
                }
                else
                {            
                    AddResultDetails(message);
                    throw;
                }
            }
            
            catch (EapResourceNotFoundException e)
            {
                // Not-found on the directed-update read is not rethrown; it becomes DeviceError
                // with either the HTTP status or the user message as detail.
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                Log.Info("The details of the error occured for GetFirmwareUpgradeKick : " + message);
                EapWebProtocolException ewpe = (e.InnerException != null && e.InnerException is EapWebProtocolException) ? (EapWebProtocolException)e.InnerException : null;
                string userfriendlymsg = (e.InnerException is EapWebException) ? (((EapWebException)e.InnerException) != null ? ((EapWebException)e.InnerException).UserMessage : "An error occured") : e.Message; 

                 if (ewpe != null) 
                 {
                    AddResultDetails("GetFirmwareUpgradeKick failed with exception type=" + e.GetType().Name + " and HttpStatusCode : " + ewpe.Status); 
                    
                }
                else
                {
                    
                    AddResultDetails(userfriendlymsg);            
                }
              Pipeline.Result = McoResultCode.Failed;
               Pipeline.ResultReason = McoResultReason.DeviceError;

            }
            catch (Exception e)
            {

                // Last-resort handler: the exception text, with any inner message appended, goes
                // into the details before the exception is rethrown.
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                AddResultDetails(message);
                Log.Info("The details of the error occured for GetFirmwareUpgradeKick : " + message);
                throw;
                

            }

            return returnValue;
        }


        /// <summary>
        /// This method posts firmwareupgrade in device
        /// </summary>
        /// <param name="stepResult">
        /// Passes the device resonse back to ConfigItemResponse.Value
        /// </param>
        /// <remarks>
        /// DeviceFirmwareUpgrade structure is
        ///    Example of data being parsed:
        ///    {
        ///        "version": "2.0.0",
        ///         "downloadUrl": "...",
        ///        "pauseAfterDownload": "false",
        ///        "resetDataMode": "userSecuritySettings"
        ///     }
        /// </remarks>
        /// <returns>
        /// true: If the operation succeeds.
        /// false: If the operation fails.
        /// </returns>
        private bool PostFirmwareUpgradeKick(out object stepResult)
        {
            // Stays empty unless the device returns an operation id or input checking fails, in
            // which case it holds the error text.
            stepResult = string.Empty;
            var returnValue = false;
            var operationId = string.Empty;
            string serializedData = string.Empty;            
            string deviceResponse = string.Empty;

            
           
            try
            {
                // All inputs come from Pipeline.Parameters. version and resetDataMode have
                // defaults; downloadUrl and pauseAfterDownload do not.
                object urlVersion;  
                Pipeline.Parameters.TryGetValue("version", out urlVersion);
           
                object urldownloadUrl;  
                Pipeline.Parameters.TryGetValue("downloadUrl", out urldownloadUrl);
            
                object urlpauseAfterDownload;  
                Pipeline.Parameters.TryGetValue("pauseAfterDownload", out urlpauseAfterDownload);

                object urlresetDataMode;  
                Pipeline.Parameters.TryGetValue("resetDataMode", out urlresetDataMode);

                // Defaults are "1.0.0" for version and "none" for resetDataMode when the keys are
                // missing. A key that is present with a null value counts as missing, because
                // TryGetValue then also yields null.
                if (urlVersion == null)
                 {
                     urlVersion = "1.0.0";
                 }
                 if (urlresetDataMode == null)
                 {
                     urlresetDataMode = "none";
                 }
                 // A missing download URL or pause flag fails with InvalidInput before any device
                 // call, and the message also becomes the step result.
                 if ((urldownloadUrl == null) || (urlpauseAfterDownload == null))
                {
                    stepResult = "Parameters for device firmware upgrade not supplied.";
                    Log.Error("Parameters for device firmware upgrade not supplied. Exiting operation.");
                    Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                    AddResultDetails(stepResult.ToString());
                    return returnValue;                
                }

                // Logs all four values after the defaults are applied, so the log shows what will
                // actually be sent.
                Log.Debug(string.Format("Parameters passed for method PostFirmwareUpgradeKick, version:{0}; downloadUrl:{1}; pauseAfterDownload:{2}; resetDataMode:{3}", urlVersion, urldownloadUrl, urlpauseAfterDownload, urlresetDataMode));
                

                try{
                 // Worked example: downloadUrl "u" and a boolean pauseAfterDownload false, with
                 // the other two absent, give
                 // {"version":"1.0.0","downloadUrl":"u","pauseAfterDownload":"False","resetDataMode":"none"};
                 // every value is sent as a string.
                 var DeviceFirmwareUpgradeCommand = new DeviceFirmwareUpgrade()
                {
                    Version = Convert.ToString(urlVersion),
                    DownloadUrl = Convert.ToString(urldownloadUrl),
                    PauseAfterDownload = Convert.ToString(urlpauseAfterDownload),
                    ResetDataMode = Convert.ToString(urlresetDataMode)
                };

                serializedData = JsonConvert.SerializeObject(DeviceFirmwareUpgradeCommand);   
                Log.Debug("PostFirmwareUpgradeKick kickpull payload:" + serializedData);

            }
            catch(Exception ex)
            {
               // Any exception while building the body fails the step with InvalidInput and
               // returns false, before anything is sent.
               Log.Debug(string.Format("Unable to parse jsonObject for PostFirmwareUpgradeKick kickpull: exception= {0}", ex));
               AddResultDetails("Unable to parse jsonObject for PostFirmwareUpgradeKick kickpull");
               Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
               Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
            return false;

            }
           
           
               // The HTTP verb reaches SetRawData through the shared Parameters dictionary, so it
               // is written right before the call. This method does not remove the entry
               // afterwards.
               Pipeline.Parameters["setOperation"] = "HttpPost";
                
               deviceResponse = XmlRest.SetRawData(Pipeline, FirmwareUpdateKickUrl, serializedData).Content;
              // An empty reply counts as a device error, because the operation id cannot be read
              // from it.
              if (string.IsNullOrEmpty(deviceResponse))
                {
                    Log.Error("Failed retrieving the upgrade status from device using header for DeviceFirmwareUpgrade kickpull");
                    AddResultDetails("Failed to retrieve response from device during installation");
                    Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoResultReason.DeviceError;
                    return returnValue;
                    
                }

                Log.Debug("Response from device for PostFirmwareUpgradeKick kickpull: " + deviceResponse.ToString());
               
                try
                {            
                // The reply must be a JSON object with an operationId. If the key is missing, the
                // indexer returns null and ToString throws, which leads to the catch below.
                operationId = JObject.Parse(deviceResponse)["operationId"].ToString();           
                }
                catch(Exception ex)
                {
                     var encodedResponse = string.Empty;
                    if (!string.IsNullOrEmpty(operationId != null ? operationId.ToString() : null))
                    {
                         encodedResponse = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(operationId != null ? operationId.ToString() : null));
                    }
                    Log.Info("Failed to retrieve operationId from response for PostFirmwareUpgradeKick kickpull : " + (deviceResponse != null ? deviceResponse.ToString() : null) + " Encoded response is :" + encodedResponse);
                    AddResultDetails("Failed to retrieve operationId from response");
                    Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoResultReason.DeviceError;
                return returnValue;
            }

              // The id becomes the step result and is also written to ConfigItemRequest.Value,
              // where later status or install steps can find it for their operationId parameter.
              stepResult = operationId;
              Pipeline.ConfigItemRequest.Value = operationId;
              returnValue = true;
            
            }
            catch (EapUnauthorizedAccessException e)
            {
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                Log.Info("The details of the error occured for PostFirmwareUpgradeKick : " + message);
                EapWebProtocolException ewpe = (e.InnerException != null && e.InnerException is EapWebProtocolException) ? (EapWebProtocolException)e.InnerException : null;
                if (ewpe != null) 
                { 
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.HttpAuthorizationFailed;
                    AddResultDetails("PostFirmwareUpgradeKick failed with exception type=" + e.GetType().Name + " and HttpStatusCode : " + ewpe.Status);   
                    
                }
                else
                {            
                    AddResultDetails(message);
                    throw;
                }
            }
            
            catch (EapResourceNotFoundException e)
            {
                // Not-found on the POST is handled like the reads: details plus DeviceError, no
                // rethrow.
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                Log.Info("The details of the error occured for PostFirmwareUpgradeKick : " + message);
                EapWebProtocolException ewpe = (e.InnerException != null && e.InnerException is EapWebProtocolException) ? (EapWebProtocolException)e.InnerException : null;
                string userfriendlymsg = (e.InnerException is EapWebException) ? (((EapWebException)e.InnerException) != null ? ((EapWebException)e.InnerException).UserMessage : "An error occured") : e.Message; 

                 if (ewpe != null) 
                 {
                    AddResultDetails("PostFirmwareUpgradeKick failed with exception type=" + e.GetType().Name + " and HttpStatusCode : " + ewpe.Status); 
                    
                }
                else
                {
                    
                    AddResultDetails(userfriendlymsg);            
                }
              Pipeline.Result = McoResultCode.Failed;
               Pipeline.ResultReason = McoResultReason.DeviceError;

            }
            catch (EapNetworkException e)
            {
                // Network errors are never rethrown here. With an inner protocol error, 400 and
                // 409 map to InvalidInput with their own messages and any other status maps to
                // DeviceError; the device's error body is logged. Without an inner protocol error,
                // the user message is recorded.
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                Log.Info("The details of the error occured for PostFirmwareUpgradeKick : " + message);
                EapWebProtocolException ewpe = (e.InnerException != null && e.InnerException is EapWebProtocolException) ? (EapWebProtocolException)e.InnerException : null;
                string userfriendlymsg = (e.InnerException is EapWebException) ? (((EapWebException)e.InnerException) != null ? ((EapWebException)e.InnerException).UserMessage : "An error occured") : e.Message; 

                 if (ewpe != null) 
                 {

                    // Only 400 and 409 add a details entry; other statuses set DeviceError without
                    // adding one in this branch.
                    if (ewpe.Status == HttpStatusCode.BadRequest)
                    {
                        AddResultDetails("InvalidData, Input is not in valid format");
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.InvalidInput;
                    }
                    else if (ewpe.Status == HttpStatusCode.Conflict)
                    {
                        AddResultDetails("Conflict in proceeding with the requested operation");
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.InvalidInput;
                    }
                    else
                    {
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.DeviceError;
                    }

                    // The device's error body goes only to the log, not to the result details.
                    if (!string.IsNullOrEmpty(ewpe.Content))
                    {
                        Log.Info(ewpe.Content);
                    }
                    
                }
                else
                {
                    
                    AddResultDetails(userfriendlymsg);      
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.DeviceError;
                }

            }
            catch (Exception e)
            {
                // Any remaining exception type is recorded and rethrown to the pipeline.
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                    message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                    AddResultDetails(message);
                    Log.Info("The details of the error occured for PostFirmwareUpgradeKick : " + message);
                    throw;
                

            }

            return returnValue;
        }


        /// <summary>
        /// This method gets the firmware update kick pull
        /// </summary>
        /// <param name="stepResult">
        /// Passes the device resonse back to ConfigItemResponse.Value
        /// </param>
        /// <remarks>
        ///  DeviceFirmwareUpgradeStatus structure is
        ///    Example of data being parsed:
        ///    {
        ///         "operationId": "2e0002c2-2f74-4137-a958-340fc063a4a6",
        ///         "downloadStartTime": "2015-03-01T14:03:25-08:00",
        ///         "downloadCompleteTime": "2015-03-01T14:03:27-08:00",
        ///         "downloadProgressPercent": "100",
        ///         "updatedFirmwareVersion": "2.0.0",
        ///         "status": "readyToBeInstalled",
        ///         "failureReason": null
        ///    }
        /// </remarks>
        /// <returns>
        /// true: If the operation succeeds
        /// false: If the operation fails.
        /// </returns>
        private bool GetFirmwareUpdateKickPullStatus(out object stepResult)
        {
            // Becomes true only after the status record is serialized; the missing-id check and
            // the handled failures return false.
            var returnValue = false;
            string deviceResponse = string.Empty;
            stepResult = string.Empty;
            var serializedData = string.Empty;

            JObject resultInfo = null;

            string deviceUrl = string.Empty;

            object updatedDownloadStartTime = null;
            object updatedDownloadCompleteTime = null;
            object updatedDownloadProgressPercent = null;
            object updatedUpdatedFirmwareVersion = null;
            object updatedDeviceStatus = null;
            object failureReason = null;
            object opId = null;



            try
            {
             

            // operationId is required. The cast expects a string value, and a null or empty id
            // fails with InvalidInput before any device call.
            object url;  //Url of the device firmware kick pull 
            Pipeline.Parameters.TryGetValue("operationId", out url);
            var operationId = url;

             if (string.IsNullOrEmpty((string)operationId))
                {
                    stepResult = "Input parameter operationId is missing.";
                    Log.Error("Input parameter operationId is missing. Exiting operation.");
                    Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                    AddResultDetails(stepResult.ToString());
                    return returnValue;                
                }

                Log.Debug(string.Format("GetFirmwareUpdateKickPullStatus operationId:{0}", operationId));
              
              // Builds the per-operation path from the directedUpdate path plus "/" and the id;
              // for id "abc" the request goes to …/directedUpdate/abc.
              deviceUrl = "/hp/device/cdm/common/firmwareUpdate/v1/directedUpdate/"+ operationId; 
               
                deviceResponse = XmlRest.GetRawData(Pipeline, deviceUrl).Content;

                try
                {

                    // As in the directed-update read, a "null" or empty body leaves resultInfo
                    // null, and the method then returns a record of empty strings.
                    if (!deviceResponse.Equals("null"))
                    {
                        if (!string.IsNullOrEmpty(deviceResponse != null ? deviceResponse.ToString() : null))
                        {
                            resultInfo = JObject.Parse(deviceResponse.ToString());
                        }
                    }
                   
                }
                catch (Exception ex)
                {
                    var encodedResponse = string.Empty;
                    if (!string.IsNullOrEmpty(resultInfo != null ? resultInfo.ToString() : null))
                    {
                         encodedResponse = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(resultInfo != null ? resultInfo.ToString() : null));
                    }
                    Log.Info("Failed to parse device response " + (deviceResponse != null ? deviceResponse.ToString() : null) + " Encoded response is " + encodedResponse);
                    AddResultDetails("Failed to parse device response");
                    Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoResultReason.DeviceError;
                    return returnValue;
                }

                // Logs the raw reply after a successful parse, before any field is read.
                Log.Debug("Response from device for GetFirmwareUpdateKickPullStatus: " + deviceResponse.ToString());


            
             // Reads the flat status record. There is no ticket object here, and the version key
             // is updatedFirmwareVersion.
             opId = resultInfo?.SelectToken("operationId");
             updatedDownloadStartTime = resultInfo?.SelectToken("downloadStartTime");
             updatedDownloadCompleteTime = resultInfo?.SelectToken("downloadCompleteTime");
             updatedDownloadProgressPercent = resultInfo?.SelectToken("downloadProgressPercent");
             updatedUpdatedFirmwareVersion = resultInfo?.SelectToken("updatedFirmwareVersion");
             updatedDeviceStatus = resultInfo?.SelectToken("status");
             failureReason = resultInfo?.SelectToken("failureReason");

                //parse result and map them to JSON names. Send back an object

                var DeviceFirmwareUpgradeResult = new DeviceFirmwareUpgradeStatus()
                {
                    OperationId = Convert.ToString(opId),
                    DownloadStartTime = Convert.ToString(updatedDownloadStartTime),
                    DownloadCompleteTime = Convert.ToString(updatedDownloadCompleteTime),
                    DownloadProgressPercent = Convert.ToString(updatedDownloadProgressPercent),
                    UpdatedFirmwareVersion = Convert.ToString(updatedUpdatedFirmwareVersion),
                    Status = Convert.ToString(updatedDeviceStatus),
                    FailureReason = Convert.ToString(failureReason)
                    
                };


                // All seven fields pass through Convert.ToString, so a null failureReason in the
                // device JSON comes back as an empty string.
                serializedData = JsonConvert.SerializeObject(DeviceFirmwareUpgradeResult);            
                stepResult = serializedData;
                returnValue = true;
            
            }
            catch (EapUnauthorizedAccessException e)
            {
                // Authorization failures follow the same rule as in the other methods:
                // HttpAuthorizationFailed when an HTTP status is available, rethrow otherwise.
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                Log.Info("The details of the error occured for GetFirmwareUpdateKickPullStatus : " + message);
                EapWebProtocolException ewpe = (e.InnerException != null && e.InnerException is EapWebProtocolException) ? (EapWebProtocolException)e.InnerException : null;
                if (ewpe != null) 
                { 
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.HttpAuthorizationFailed;
                    AddResultDetails("GetFirmwareUpdateKickPullStatus failed with exception type=" + e.GetType().Name + " and HttpStatusCode : " + ewpe.Status);   
                    
                }
                else
                {            
                    AddResultDetails(message);
                    throw;
                }
            }
            
            catch (EapResourceNotFoundException e)
            {
                // Not-found here can mean the id is unknown. The device's error body is inspected,
                // and an operationNotExists code produces ValueNotPresent with its own message
                // instead of the generic DeviceError.
                bool operationNotExists = false;
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                Log.Info("The details of the error occured for GetFirmwareUpdateKickPullStatus : " + message);
                EapWebProtocolException ewpe = (e.InnerException != null && e.InnerException is EapWebProtocolException) ? (EapWebProtocolException)e.InnerException : null;

                 if (ewpe != null) 
                 {
                    try
                    {
                        if (!string.IsNullOrEmpty(ewpe.Content))
                        {
                            Log.Debug(ewpe.Content);
                            // Reads the first property of the first entry under "errors"; for
                            // {"errors":[{"code":"operationNotExists"}]} that value is
                            // "operationNotExists". Only the first property is examined, so the
                            // code has to be the first member of the entry.
                            var jsonResult = ((JProperty)JObject.Parse(ewpe.Content).SelectToken("errors")?.First?.First)?.Value.ToString();
                            if (((Newtonsoft.Json.Linq.JValue)jsonResult).Value.Equals("operationNotExists"))
                            {
                            operationNotExists = true;
                            }
                        }
                        
                    }
                    catch (Exception ex)
                    {                        
                        // Any parse failure, missing errors array or missing value is swallowed
                        // here, leaving operationNotExists false so the generic not-found handling
                        // runs.
                        Log.Info("Caught exception while parsing the error response");
                    }

                  if (operationNotExists)
                  {
                    
                    AddResultDetails("OperationId Not Exists");
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.ValueNotPresent;
                    // Returns early so the DeviceError assignment after the if/else cannot
                    // overwrite ValueNotPresent.
                    return returnValue;
                  }

                  
                    // Reached for any other not-found reply that carries an HTTP status; the
                    // status code goes into the details.
                    AddResultDetails("GetFirmwareUpdateKickPullStatus failed with exception type=" + e.GetType().Name + " and HttpStatusCode : " + ewpe.Status); 
                    
                }
                else
                {
                    string userfriendlymsg1 = (e.InnerException is EapWebException) ? (((EapWebException)e.InnerException) != null ? ((EapWebException)e.InnerException).UserMessage : "An error occured") : e.Message; 
                    AddResultDetails(userfriendlymsg1);            
                }
              Pipeline.Result = McoResultCode.Failed;
               Pipeline.ResultReason = McoResultReason.DeviceError;

            }

            catch (EapNetworkException e)
            {
                // Network failure on the status read. Unlike the POST, 409 is not singled out;
                // with an inner protocol error the method returns at once, and only a 400 adds a
                // details entry.
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                Log.Info("The details of the error occured for GetFirmwareUpdateKickPullStatus : " + message);
                EapWebProtocolException ewpe = (e.InnerException != null && e.InnerException is EapWebProtocolException) ? (EapWebProtocolException)e.InnerException : null;
                string userfriendlymsg = (e.InnerException is EapWebException) ? (((EapWebException)e.InnerException) != null ? ((EapWebException)e.InnerException).UserMessage : "An error occured") : e.Message; 

                 if (ewpe != null) 
                 {

                    if (ewpe.Status == HttpStatusCode.BadRequest)
                    {
                        AddResultDetails("InvalidData, Input is not in valid format");
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.InvalidInput;
                    }
                    else
                    {
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.DeviceError;
                    }

                    if (!string.IsNullOrEmpty(ewpe.Content))
                    {
                        Log.Info(ewpe.Content);
                    }

                    // Returns from inside the catch; the other branch falls through to the final
                    // return with the same false.
                    return returnValue;                   
                    
                }
                else
                {
                   
                    AddResultDetails(userfriendlymsg);      
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.DeviceError;
                }

            }
            catch (Exception e)
            {
                    // Unlisted exception types are recorded and rethrown.
                    string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                    message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                    AddResultDetails(message);
                    Log.Info("The details of the error occured for GetFirmwareUpdateKickPullStatus : " + message);
                    throw;
                

            }
            return returnValue; 
        }

        /// <summary>
        /// This method posts the FirmwareUpdateKickPull for initiateinstall or pendingcancel
        /// </summary>
        /// <param name="stepResult">
        /// Passes the device resonse back to ConfigItemResponse.Value
        /// </param>
        /// <remarks>
        /// DeviceFirmwareUpgrade structure is
        ///    Example of data being parsed:
        ///    {
        ///        "version": "1.0.0",
        ///        "operationId":"123e4567-e89b-12d3-a456-426655440000",
        ///        "status": "initiateInstall"
        ///     }
        /// </remarks>
        /// <returns>
        /// true: If the operation succeeds.
        /// false: If the operation fails.
        /// </returns>
        private bool PatchFirmwareUpgradeKick(out object stepResult)
        {
            // Becomes "Success" only after the PATCH call returns without an exception.
            stepResult = string.Empty;
            var returnValue = false;
            string serializedData = string.Empty;
            
           
            try
            {
                // Inputs: version defaults to "1.0.0"; status and operationId are required.
                object urlVersion;  
                Pipeline.Parameters.TryGetValue("version", out urlVersion);
           
                object urloperationId;  
                Pipeline.Parameters.TryGetValue("operationId", out urloperationId);
            
                object urlstatus;  
                Pipeline.Parameters.TryGetValue("status", out urlstatus);


                if (urlVersion == null)
                 {
                     urlVersion = "1.0.0";
                 }               
                 // Missing status or operation id fails with InvalidInput before any device call.
                 if ((urlstatus == null) || (urloperationId == null))
                {
                    stepResult = "Parameters for device firmware upgrade not supplied.";
                    Log.Error("Parameters for device firmware upgrade not supplied. Exiting operation.");
                    Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                    AddResultDetails(stepResult.ToString());
                    return returnValue;                
                }
               // The operation id goes into the path, the same per-operation path the status read
               // uses.
               string devicedownloadFirmwareUpgrade = "/hp/device/cdm/common/firmwareUpdate/v1/directedUpdate/"+ urloperationId;

                // Caller status words are translated to device states: "InitiateInstall" becomes
                // "installProcessing" and "CancelInstall" becomes "cancelProcessing". The
                // comparison is exact and case-sensitive, and any other value is sent unchanged.
                if (urlstatus.Equals("InitiateInstall"))
               {
                   urlstatus = "installProcessing";
               }
                if (urlstatus.Equals("CancelInstall"))
               {
                   urlstatus = "cancelProcessing";
               }
               

                // Logs the status after translation, so the log shows the device state being
                // requested.
                Log.Debug(string.Format("Parameters passed for method PatchFirmwareUpgradeKick, version:{0}; OperationId:{1}; Status: {2}", urlVersion, urloperationId, urlstatus));
                

                try
                    {           
                        // The body holds only version and status; an InitiateInstall request
                        // without a version gives
                        // {"version":"1.0.0","status":"installProcessing"}.
                        var DeviceFirmwareUpgradeCommand = new InitiateInstall()
                    {

                    Version = Convert.ToString(urlVersion),
                    Status = Convert.ToString(urlstatus)
                    };

                    serializedData = JsonConvert.SerializeObject(DeviceFirmwareUpgradeCommand);   
                Log.Debug("PatchFirmwareUpgradeKick kickpull payload:" + serializedData);

                    }
                    catch(Exception ex)
                    {
                        // Any exception while building the body fails with InvalidInput before
                        // anything is sent.
                        Log.Debug(string.Format("Unable to parse jsonObject for PatchFirmwareUpgradeKick: exception= {0}", ex));
                        AddResultDetails("Unable to parse jsonObject for PatchFirmwareUpgradeKick");
                        Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                        Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                    return false;
                    }

           
                // Sent as PATCH. The reply text is logged but not inspected, so any reply without
                // an exception counts as success.
                Pipeline.Parameters["setOperation"] = "HttpPatch";                
                EapHttpResponseMessage<String> setresult = XmlRest.SetRawData(Pipeline,devicedownloadFirmwareUpgrade, serializedData);
                Log.Debug("Response from device for PatchFirmwareUpgradeKick: " + setresult.Content.ToString());

                stepResult = "Success";
                returnValue = true;            
            }
            catch (EapUnauthorizedAccessException e)
            {
                // An authorization failure without an HTTP status is rethrown; one with a status
                // fails the step softly.
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                Log.Info("The details of the error occured for PatchFirmwareUpgradeKick : " + message);
                EapWebProtocolException ewpe = (e.InnerException != null && e.InnerException is EapWebProtocolException) ? (EapWebProtocolException)e.InnerException : null;
                if (ewpe != null) 
                { 
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.HttpAuthorizationFailed;
                    AddResultDetails("PatchFirmwareUpgradeKick failed with exception type=" + e.GetType().Name + " and HttpStatusCode : " + ewpe.Status);   
                    
                }
                else
                {            
                    AddResultDetails(message);
                    throw;
                }
            }
            
            catch (EapResourceNotFoundException e)
            {
                // Same operationNotExists check as the status read, but here a match maps to
                // InvalidInput rather than ValueNotPresent.
                bool operationNotExists = false;
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                Log.Info("The details of the error occured for PatchFirmwareUpgradeKick : " + message);
                EapWebProtocolException ewpe = (e.InnerException != null && e.InnerException is EapWebProtocolException) ? (EapWebProtocolException)e.InnerException : null;

                 if (ewpe != null) 
                 {
                    try
                    {
                        if (!string.IsNullOrEmpty(ewpe.Content))
                        {
                            Log.Debug(ewpe.Content);
                            // Same lookup of the first property of the first errors entry as in
                            // the status read.
                            var jsonResult = ((JProperty)JObject.Parse(ewpe.Content).SelectToken("errors")?.First?.First)?.Value.ToString();
                            if (((Newtonsoft.Json.Linq.JValue)jsonResult).Value.Equals("operationNotExists"))
                            {
                            operationNotExists = true;
                            }
                        }
                        
                    }
                    catch (Exception ex)
                    {
                        Log.Info("Caught exception while parsing the error response");
                    }

                  if (operationNotExists)
                  {
                    
                    AddResultDetails("OperationId Not Exists");
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.InvalidInput;
                    // The early return keeps InvalidInput from being replaced by the DeviceError
                    // set after the if/else.
                    return returnValue;
                  }

                  
                    AddResultDetails("PatchFirmwareUpgradeKick failed with exception type=" + e.GetType().Name + " and HttpStatusCode : " + ewpe.Status); 
                    
                }
                else
                {
                    // Without an inner protocol error, the details carry the user-facing message
                    // when one exists.
                    string erroruserfriendlymsg = (e.InnerException is EapWebException) ? (((EapWebException)e.InnerException) != null ? ((EapWebException)e.InnerException).UserMessage : "An error occured") : e.Message; 
                    AddResultDetails(erroruserfriendlymsg);            
                }
              Pipeline.Result = McoResultCode.Failed;
               Pipeline.ResultReason = McoResultReason.DeviceError;

            }
            catch (EapNetworkException e)
            {
                // Network errors on the install PATCH: 400 and 409 become InvalidInput, other
                // statuses DeviceError, and nothing is rethrown.
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                Log.Info("The details of the error occured for PatchFirmwareUpgradeKick : " + message);
                EapWebProtocolException ewpe = (e.InnerException != null && e.InnerException is EapWebProtocolException) ? (EapWebProtocolException)e.InnerException : null;
                string userfriendlymsg = (e.InnerException is EapWebException) ? (((EapWebException)e.InnerException) != null ? ((EapWebException)e.InnerException).UserMessage : "An error occured") : e.Message; 

                 if (ewpe != null) 
                 {

                    if (ewpe.Status == HttpStatusCode.BadRequest)
                    {
                        AddResultDetails("InvalidData, Input is not in valid format");
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.InvalidInput;
                    }
                    else if (ewpe.Status == HttpStatusCode.Conflict)
                    {
                          AddResultDetails("Conflict in proceeding with the requested operation");
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.InvalidInput;
                    }
                    else
                    {
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.DeviceError;
                    }

                    if (!string.IsNullOrEmpty(ewpe.Content))
                    {
                        Log.Info(ewpe.Content);
                    }
                    
                }
                else
                {
                    
                    AddResultDetails(userfriendlymsg);      
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.DeviceError;
                }

            }
            catch (Exception e)
            {
                // Remaining exceptions are recorded and rethrown.
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                    message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                    AddResultDetails(message);
                    Log.Info("The details of the error occured for PatchFirmwareUpgradeKick : " + message);
                    throw;
                

            }

            return returnValue;
        }

        /// <summary>
        /// This method posts the autoupdatekickpull
        /// </summary>
        /// <param name="stepResult">
        /// Passes the device resonse back to ConfigItemResponse.Value
        /// </param>
        /// <remarks>
        ///   Example of data being parsed:
        ///    no response
        /// </remarks>
        /// <returns>
        /// true: If the operation succeeds.
        /// false: If the operation fails.
        /// </returns>
        private bool PostAutoUpdateKick(out object stepResult)
        {
            // Never assigned after this point, so this operation always returns an empty step
            // result.
            stepResult = string.Empty;
            var returnValue = false;
            string serializedData = string.Empty;
           
            try
            {                 

            // Sends a POST with an empty body to the autoUpdate path. The reply is not read, so
            // success means only that no exception was raised.
            Pipeline.Parameters["setOperation"] = "HttpPost";
            string devicedownloadAutoUpdateKick = AutoUpdateKickUrl;
            // The assignment inside the argument list sets serializedData to the empty string and
            // passes that same empty string as the body.
            XmlRest.SetRawData(Pipeline,devicedownloadAutoUpdateKick, serializedData = string.Empty);
                returnValue = true;
            }
            
            catch (EapUnauthorizedAccessException e)
            {
                // Authorization handling matches the other writes: a protocol error fails softly,
                // other causes are rethrown.
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                Log.Info("The details of the error occured for PostAutoUpdateKick : " + message);
                EapWebProtocolException ewpe = (e.InnerException != null && e.InnerException is EapWebProtocolException) ? (EapWebProtocolException)e.InnerException : null;
                if (ewpe != null) 
                { 
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.HttpAuthorizationFailed;
                    AddResultDetails("PostAutoUpdateKick failed with exception type=" + e.GetType().Name + " and HttpStatusCode : " + ewpe.Status);   
                    
                }
                else
                {            
                    AddResultDetails(message);
                    throw;
                }
            }
            
            catch (EapResourceNotFoundException e)
            {
                // An operationNotExists error from this POST is reported as no download existing,
                // with ValueNotPresent.
                bool OperationNotExists = false;
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                Log.Info("The details of the error occured for PostAutoUpdateKick : " + message);
                EapWebProtocolException ewpe = (e.InnerException != null && e.InnerException is EapWebProtocolException) ? (EapWebProtocolException)e.InnerException : null;
                string userfriendlymsg = (e.InnerException is EapWebException) ? (((EapWebException)e.InnerException) != null ? ((EapWebException)e.InnerException).UserMessage : "An error occured") : e.Message; 

                 if (ewpe != null) 
                 {
                    try
                    {
                        if (!string.IsNullOrEmpty(ewpe.Content))
                        {
                            Log.Debug(ewpe.Content);
                            // Same first-property lookup under "errors" as in the status read.
                            var jsonResult = ((JProperty)JObject.Parse(ewpe.Content).SelectToken("errors")?.First?.First)?.Value.ToString();
                            if (((Newtonsoft.Json.Linq.JValue)jsonResult).Value.Equals("operationNotExists"))
                            {
                            OperationNotExists = true;
                            }
                        }
                        
                    }
                    catch (Exception ex)
                    {
                        Log.Info("Caught exception while parsing the error response");
                    }

                  if (OperationNotExists)
                  {
                    
                     AddResultDetails("Installation could not be processed. No download exists");
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.ValueNotPresent;
                    // The early return keeps ValueNotPresent from being replaced by the
                    // DeviceError set below.
                    return returnValue;
                  }

                  
                    AddResultDetails("PostAutoUpdateKick failed with exception type=" + e.GetType().Name + " and HttpStatusCode : " + ewpe.Status); 
                    
                }
                else
                {
                    

                    AddResultDetails(userfriendlymsg);            
                }
              Pipeline.Result = McoResultCode.Failed;
               Pipeline.ResultReason = McoResultReason.DeviceError;

            }
            catch (EapNetworkException e)
            {
                // Network errors on the auto-update POST map 400 and 409 to InvalidInput and every
                // other status to DeviceError, without rethrowing.
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                Log.Info("The details of the error occured for PostAutoUpdateKick : " + message);
                EapWebProtocolException ewpe = (e.InnerException != null && e.InnerException is EapWebProtocolException) ? (EapWebProtocolException)e.InnerException : null;
                string userfriendlymsg = (e.InnerException is EapWebException) ? (((EapWebException)e.InnerException) != null ? ((EapWebException)e.InnerException).UserMessage : "An error occured") : e.Message; 

                 if (ewpe != null) 
                 {

                    if (ewpe.Status == HttpStatusCode.BadRequest)
                    {
                        AddResultDetails("InvalidData, Input is not in valid format");
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.InvalidInput;
                    }
                    else if (ewpe.Status == HttpStatusCode.Conflict)
                    {
                        AddResultDetails("Conflict in proceeding with the requested operation");
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.InvalidInput;
                    }
                    else
                    {
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.DeviceError;
                    }

                    if (!string.IsNullOrEmpty(ewpe.Content))
                    {
                        Log.Info(ewpe.Content);
                    }
                    
                }
                else
                {
                    AddResultDetails(userfriendlymsg);      
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.DeviceError;
                }

            }
            catch (Exception e)
            {
                // Any other exception is recorded and rethrown.
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                    message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                    AddResultDetails(message);
                    Log.Info("The details of the error occured for PostAutoUpdateKick : " + message);
                    throw;
                

            }

            return returnValue;
        }


        /// <summary>
        /// This method gets autoupdateconfigurationkickpull
        /// </summary>
        /// <param name="stepResult">
        /// Passes the device resonse back to ConfigItemResponse.Value
        /// </param>
        /// <remarks>
        /// structure is
        ///    Example of data being parsed:
        ///    {
        ///     "minimumSchedulePeriodDuration": {
        ///        "days": 6
        ///       },
        ///       "scheduleEnabled": false,
        ///       "downloadPreference": "auto",
        ///       "installSchedule": {
        ///       "time": "T01:00-08:00",
        ///        "recurrence": {
        ///         "frequency": 3,
        ///         "unit": "month",
        ///          "week": 1,
        ///           "day": 2
        ///          }
        ///       },
        ///       "installNow": false
        ///    }
        /// </remarks>
        /// <returns>
        /// true: If the operation succeeds.
        /// false: If the operation fails.
        /// </returns>
        public bool GetAutoUpdateConfigurationKickPull(out object stepResult)
        {
            // Becomes true once the configuration document has been serialized, even when that
            // document is empty.
            var returnValue = false;
            stepResult = string.Empty;
            var serializedData = string.Empty;
            string deviceResponse = string.Empty;
            JObject resultInfo = null;            
           

            try
            {
          
              
               // Reads the whole auto-update configuration. Unlike the directed-update reads there
               // is no check for the literal "null", so such a body fails JObject.Parse and takes
               // the parse-failure path.
               deviceResponse = XmlRest.GetRawData(Pipeline, AutoUpdateConfigurationKickUrl).Content;

                  try
                    {
                        // An empty body leaves resultInfo null; serializing null then gives the
                        // text "null", which is returned as a successful result.
                        if (!string.IsNullOrEmpty(deviceResponse != null ? deviceResponse.ToString() : null))
                        {
                            resultInfo = JObject.Parse(deviceResponse.ToString());
                        }
                        
                    }

                    catch (Exception ex)
                    {
                         var encodedResponse = string.Empty;
                    if (!string.IsNullOrEmpty(resultInfo != null ? resultInfo.ToString() : null))
                    {
                         encodedResponse = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(resultInfo != null ? resultInfo.ToString() : null));
                    }
                    Log.Info("Failed to parse device response " + (deviceResponse != null ? deviceResponse.ToString() : null) + " Encoded response is " + encodedResponse);
                    AddResultDetails("Failed to parse device response");
                    Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoResultReason.DeviceError;
                    return returnValue;

                }                     
                // Finds the links member so it can be removed before the document is returned.
                var deviceLink = resultInfo?.SelectToken("links");

                if (deviceLink != null)
                {
                    // Parent is the JProperty holding links, so removing it drops the key and its
                    // value together.
                    deviceLink.Parent.Remove();
                }


              
            
               // Apart from links, the device document is returned as received. The remarks sample
               // comes back with minimumSchedulePeriodDuration, scheduleEnabled,
               // downloadPreference, installSchedule and installNow unchanged.
               serializedData = JsonConvert.SerializeObject(resultInfo);            
                stepResult = serializedData;
                returnValue = true;
            
            }
            catch (EapUnauthorizedAccessException e)
            {
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                Log.Info("The details of the error occured for GetAutoUpdateConfigurationKickPull : " + message);
                EapWebProtocolException ewpe = (e.InnerException != null && e.InnerException is EapWebProtocolException) ? (EapWebProtocolException)e.InnerException : null;
                // In this method the authorization case without an HTTP status records the user
                // message, not the full exception text, before rethrowing.
                string userfriendlymsg = (e.InnerException is EapWebException) ? (((EapWebException)e.InnerException) != null ? ((EapWebException)e.InnerException).UserMessage : "An error occured") : e.Message;
                if (ewpe != null) 
                { 
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.HttpAuthorizationFailed;
                    AddResultDetails("GetAutoUpdateConfigurationKickPull failed with exception type=" + e.GetType().Name + " and HttpStatusCode : " + ewpe.Status);   
                    
                }
                else
                {            
                    AddResultDetails(userfriendlymsg);
                    throw;
                }
            }
            
            catch (EapResourceNotFoundException e)
            {
                // Not-found on the configuration read becomes DeviceError and is not rethrown.
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                Log.Info("The details of the error occured for GetAutoUpdateConfigurationKickPull : " + message);
                EapWebProtocolException ewpe = (e.InnerException != null && e.InnerException is EapWebProtocolException) ? (EapWebProtocolException)e.InnerException : null;
                string userfriendlymsg = (e.InnerException is EapWebException) ? (((EapWebException)e.InnerException) != null ? ((EapWebException)e.InnerException).UserMessage : "An error occured") : e.Message; 

                 if (ewpe != null) 
                 {
                    AddResultDetails("GetAutoUpdateConfigurationKickPull failed with exception type=" + e.GetType().Name + " and HttpStatusCode : " + ewpe.Status); 
                    
                }
                else
                {
                    AddResultDetails(userfriendlymsg);            
                }
              Pipeline.Result = McoResultCode.Failed;
               Pipeline.ResultReason = McoResultReason.DeviceError;

            }
            catch (Exception e)
            {
                    // Any other exception is recorded and rethrown.
                    string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                    message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                    AddResultDetails(message);
                    Log.Info("The details of the error occured for GetAutoUpdateConfigurationKickPull : " + message);
                    throw;
                

            }

            return returnValue;
        }

         /// <summary>
        /// This method is to PutAutoUpdateConfigurationKickPull
        /// </summary>
        /// <param name="stepResult">
        /// Passes the device resonse back to ConfigItemResponse.Value
        /// </param>
        /// <remarks>
        ///  Example of data being parsed:
        ///  Data being passed back and forth.
        ///  {
        ////  "scheduleEnabled": true,
        ////   "installSchedule": {
        ////   "days": [
        ////      "sunday",
        ////      "thursday"
        ////      ],
        ////	"time": "T09:30:00-08:00",
        ////	"recurrence": {
        ////		"frequency": 2,
        ////		"unit": "week",
        ////		"week": 1,
        ////		"day": 0
        ////	 }
	    ///  }
        ///  }
        /// 
        /// </remarks>
        /// <returns>
        /// true: If the operation succeeds.
        /// false: If the operation fails.
        /// </returns>
        private bool PutAutoUpdateConfigurationKickPull(out object stepResult)
        {
            // Set to Pipeline.LastResult only after the write succeeds; validation failures set it
            // to their message text.
            stepResult = string.Empty;
            var returnValue = false;
            var deviceResponse = string.Empty;
            string serializedData = string.Empty;
            // Built from the typed body and then pruned, so that only supplied fields are sent.
            JObject JOBody = null;
            
           
            try
            {
                 //Retrieve input parameters
                object scheduleEnabled;
                // Five optional inputs; which of them are present decides both the verb and the
                // body.
                Pipeline.Parameters.TryGetValue("scheduleEnabled", out scheduleEnabled);

                object time;
                Pipeline.Parameters.TryGetValue("time", out time);

                object frequency;
                Pipeline.Parameters.TryGetValue("frequency", out frequency);

                object unit;
                Pipeline.Parameters.TryGetValue("unit", out unit);

                object days;
                Pipeline.Parameters.TryGetValue("days", out days);

                // Verb choice: PUT only when scheduleEnabled, time, frequency and unit are all
                // present, otherwise PATCH for a partial update. days plays no part in this
                // choice.
                if (scheduleEnabled == null || time == null || frequency == null || unit == null)
                {

                    Pipeline.Parameters["setOperation"] = "HttpPatch";
                }
                else
                {
                    Pipeline.Parameters["setOperation"] = "HttpPut";
                }


            try
                    {
                // When all five inputs are absent, this overrides the choice above with PUT and an
                // empty body, and validation is skipped.
                if (scheduleEnabled == null && time == null && frequency == null && unit == null && days == null)
                {
                    Pipeline.Parameters["setOperation"] = "HttpPut";
                    serializedData = string.Empty;
                }
                else
                {
                    // scheduleEnabled must read as true or false in any letter case. "True"
                    // passes, while "yes" fails with InvalidInput; ReturnError's result is
                    // returned as is.
                    if (scheduleEnabled != null && (scheduleEnabled.ToString().ToLower() != "true" && scheduleEnabled.ToString().ToLower() != "false"))
                    {
                        stepResult = "ScheduleEnabled value should be boolean.";
                        return ReturnError("ScheduleEnabled value should be boolean.", McoResultReason.InvalidInput);

                    }

                    // unit is case-sensitive: only "week" and "day" are accepted, so "Week" fails.
                    if (unit != null && unit.ToString() != "week" && unit.ToString() != "day")
                    {
                        stepResult = "Unit value should be week or day.";
                        return ReturnError("Unit value should be week or day.", McoResultReason.InvalidInput);
                    }

                    if (frequency != null)
                    {
                        // Text such as "two" makes Convert.ToInt32 throw FormatException, which
                        // the inner catch turns into InvalidInput. A number too large for int
                        // throws OverflowException, which only the last outer catch handles, and
                        // it rethrows. The range check accepts 1 to 52 inclusive, so 0 and 53
                        // fail.
                        int frequenctValue = Convert.ToInt32(frequency);
                        if (frequenctValue < 1 || frequenctValue > 52)
                        {
                            stepResult = "Frequency value should be in between 1 and 52";
                            return ReturnError("Frequency value should be in between 1 and 52.", McoResultReason.InvalidInput);
                                
                        }
                    }
                    // frequency keeps its original type in the body, while unit is converted to
                    // text.
                    var recurrence = new DeviceFirmwareAutoUpdatePutRecurrence
                    {
                        Frequency = frequency != null ? frequency : null,
                        Unit = unit != null ? Convert.ToString(unit) : null
                        
                    };


                    // days must already be a string array. Any other type throws
                    // InvalidCastException, which the outer catch reports as InvalidInput.
                    var installSchedule = new DeviceAutoUpdateConfigurationPutInstallSchedule
                    {
                        Time = time != null ? Convert.ToString(time) : null,
                        Recurrence = recurrence,
                        Days = days != null ? (string[])days : null
                    };
                    
                    // The typed body is serialized with every null written out and parsed back
                    // into a JObject, so absent inputs can be removed key by key. scheduleEnabled
                    // is sent as lowercase text: "True" becomes the JSON string "true".
                    JOBody = JObject.Parse(JsonConvert.SerializeObject(
                   new DeviceFirmwareAutoUpdateConfigurationPut
                        {
                            ScheduleEnabled = scheduleEnabled != null ? scheduleEnabled.ToString().ToLower() : null,
                            InstallSchedule = installSchedule
                        }));

                   
                    
                  
                    // Worked example: scheduleEnabled "True", unit "week" and frequency "2", with
                    // time and days absent, give a PATCH with
                    // {"scheduleEnabled":"true","installSchedule":{"recurrence":{"frequency":"2","unit":"week"}}}.
                    if (scheduleEnabled == null)
                    {
                        // Null members serialize as JSON null tokens, so SelectToken still finds
                        // them, and Parent.Remove deletes the whole property.
                        JOBody.SelectToken("scheduleEnabled").Parent.Remove();
                    }

                    if (time == null)
                    {
                        JOBody.SelectToken("installSchedule").SelectToken("time").Parent.Remove();
                    }

                    if(frequency == null)
                    {
                        JOBody.SelectToken("installSchedule").SelectToken("recurrence").SelectToken("frequency").Parent.Remove();
                    }

                    if(unit == null)
                    {
                        JOBody.SelectToken("installSchedule").SelectToken("recurrence").SelectToken("unit").Parent.Remove();
                    }

                    // recurrence is dropped only when both of its members were removed, so an
                    // empty object is never sent for it.
                    if(frequency == null && unit == null)
                    {
                        JOBody.SelectToken("installSchedule").SelectToken("recurrence").Parent.Remove();
                    }

                    if(days == null)
                    {
                        JOBody.SelectToken("installSchedule").SelectToken("days").Parent.Remove();
                    }
                    // installSchedule goes when none of time, frequency, unit or days was given;
                    // by then its members and recurrence have already been removed.
                    if (!(time != null || frequency!= null || unit != null || days!= null))
                    {
                        JOBody.SelectToken("installSchedule").Parent.Remove();
                    }

                   
                        // Daily rule, checked after the body is built: with unit "day", days must
                        // be absent and frequency must be exactly the text "1". "01", 2 or a
                        // missing frequency all fail with InvalidInput, while an integer 1 passes
                        // because its ToString is "1".
                        if (unit != null && unit.ToString() == "day")
                        {
                            if (days != null)
                            {
                                Log.Info("When Unit is 'day',Days is not required.");
                                return ReturnError("Daily schedule does not need days.", McoResultReason.InvalidInput);
                            }

                            if ((frequency != null ? frequency.ToString() : null) != "1")
                            {
                                stepResult = "Frequency value should be 1 for daily events and in the range 1-52 for weekly events";
                                Log.Info("When Unit is 'day',Frequency value should be 1.");
                                return ReturnError("Frequency value should be 1 for daily events and in the range 1-52 for weekly events", McoResultReason.InvalidInput);
                            }
                        }
                    
                    // The pruned JObject is serialized again to produce the text that is sent.
                    serializedData = JsonConvert.SerializeObject(JOBody);
                    Log.Debug("PutAutoUpdateConfigurationKickPull payload:" + serializedData);
                }
                    }

                    catch(FormatException ex)
                    {
                        // Only FormatException is caught here; other exceptions from this block go
                        // on to the outer handlers. This path adds no details entry.
                        Log.Debug(string.Format("Unable to parse jsonObject for PutAutoUpdateConfigurationKickPull: exception= {0}", ex));
                        Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                        Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                    return false;

                    }
                // The verb stored earlier in Parameters applies to this single write to the
                // configuration path.
                deviceResponse = XmlRest.SetRawData(Pipeline, AutoUpdateConfigurationKickUrl, serializedData).Content;                
               
                // The step result is whatever Pipeline.LastResult holds after the write, not the
                // reply text stored in deviceResponse.
                stepResult = Pipeline.LastResult;
                returnValue = true;
            
            }
            catch (EapUnauthorizedAccessException e)
            {
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                Log.Info("The details of the error occured for PutAutoUpdateConfigurationKickPull : " + message);
                EapWebProtocolException ewpe = (e.InnerException != null && e.InnerException is EapWebProtocolException) ? (EapWebProtocolException)e.InnerException : null;
                if (ewpe != null) 
                { 
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.HttpAuthorizationFailed;
                    AddResultDetails("PutAutoUpdateConfigurationKickPull failed with exception type=" + e.GetType().Name + " and HttpStatusCode : " + ewpe.Status);   
                    
                }
                else
                {            
                    AddResultDetails(message);
                    throw;
                }
            }
            
            catch (EapResourceNotFoundException e)
            {
                // Not-found on the configuration write records the full exception text and sets
                // DeviceError.
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                Log.Info("The details of the error occured for PutAutoUpdateConfigurationKickPull : " + message);
                EapWebProtocolException ewpe = (e.InnerException != null && e.InnerException is EapWebProtocolException) ? (EapWebProtocolException)e.InnerException : null;

                 if (ewpe != null) 
                 {
                    AddResultDetails("PutAutoUpdateConfigurationKickPull failed with exception type=" + e.GetType().Name + " and HttpStatusCode : " + ewpe.Status); 
                    
                }
                else
                {
                    
                    AddResultDetails(message);            
                }
              Pipeline.Result = McoResultCode.Failed;
               Pipeline.ResultReason = McoResultReason.DeviceError;

            }
            catch (EapNetworkException e)
            {
                // Network errors on the configuration write map 400 and 409 to InvalidInput and
                // other statuses to DeviceError, without rethrowing.
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                Log.Info("The details of the error occured for PutAutoUpdateConfigurationKickPull : " + message);
                EapWebProtocolException ewpe = (e.InnerException != null && e.InnerException is EapWebProtocolException) ? (EapWebProtocolException)e.InnerException : null;
                string userfriendlymsg = (e.InnerException is EapWebException) ? (((EapWebException)e.InnerException) != null ? ((EapWebException)e.InnerException).UserMessage : "An error occured") : e.Message; 

                 if (ewpe != null) 
                 {
                    if (ewpe.Status == HttpStatusCode.BadRequest)
                    {
                        AddResultDetails("InvalidData, Input is not in valid format");
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.InvalidInput;
                    }
                    else if (ewpe.Status == HttpStatusCode.Conflict)
                    {
                        AddResultDetails("Conflict in proceeding with the requested operation");
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.InvalidInput;
                    }
                    else
                    {
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.DeviceError;
                    }

                    if (!string.IsNullOrEmpty(ewpe.Content))
                    {
                        Log.Info(ewpe.Content);
                    }

                    
                }
                else
                {
                    
                    AddResultDetails(userfriendlymsg);      
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.DeviceError;
                }

            }
            
            catch(InvalidCastException ice)
            {
                // Reached when days is not a string array or another cast fails. It is reported as
                // InvalidInput without rethrowing.
                string message = "exception type=" + ice.GetType().Name + ", message=" + ice.Message;
                message = ice.InnerException != null ? message + " InnerException= " + ice.InnerException.Message : message;
                Log.Info("The details of the error occured for PutAutoUpdateConfigurationKickPull : " + message);
                AddResultDetails("InvalidData, Input is not in valid format");
                Pipeline.Result = McoResultCode.Failed;
                Pipeline.ResultReason = McoResultReason.InvalidInput;
                
            }
            
            catch (Exception e)
            {
                // Any other exception is recorded and rethrown.
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                    message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                    AddResultDetails(message);
                    Log.Info("The details of the error occured for PutAutoUpdateConfigurationKickPull : " + message);
                    throw;
                

            }

            return returnValue;
        }
        /// <summary>
        /// This method gets the device firmware update kick for CDM.
        /// </summary>
        /// <param name="stepResult">
        /// Passes the device resonse back to ConfigItemResponse.Value
        /// </param>
        /// <remarks>
        ///  DeviceFirmwareUpgradeGetCdm structure is
        ///    Example of data being parsed:
        ///        "deviceVersion": "10.21.0.127",
        ///        "serviceUrl": "...",
        ///        "state": "downloadPending",
        ///        "pauseAfterDownload": true,
        ///        "resetDataMode": "userSecuritySettings"
        ///        "updateType": "directedUpdate",
        ///        "clientInstanceId": "operationId",
        ///        "updateVersion": "10.0.1",
        ///        "downloadProgressPercent": "90",
        ///        "downloadStartTime": "2015-03-01T14:03:25-08:00",
        ///        "downloadCompleteTime": "2015-03-01T14:03:27-08:00",
        /// </remarks>
        /// <returns>
        /// true: If the operation succeeds
        /// false: If the operation fails.
        /// </returns>
        private bool GetFirmwareUpgradeKickCdm(out object stepResult)
        {
            // Becomes true after the CDM record has been mapped and serialized.
            var returnValue = false;
            stepResult = string.Empty;
            var serializedData = string.Empty;            

            string deviceResponse = string.Empty;
            JObject resultInfo = null;

           
            //strings for parsing.
            object pauseAfterDownload = null;
            object downloadUrl = null;
            object downloadStartTime = null;
            object downloadCompleteTime = null;
            object downloadProgressPercent = null;
            object updateFirmwareVersion = null;
            object deviceStatus = null;
            object updatedResetDataMode = null;
            object clientInstanceId = null;


            try
            {
                // The CDM record path comes from the "url" parameter. A missing value is passed on
                // as null to GetRawData.
                object url;  //Url of the device firmware capabilities
                Pipeline.Parameters.TryGetValue("url", out url);
                var deviceUrl = (string)url;
                
                deviceResponse = XmlRest.GetRawData(Pipeline, deviceUrl).Content;
                
                try
                {

                    // A "null" or empty body leaves resultInfo null, and the result then holds
                    // empty strings for every field that is mapped.
                    if (!deviceResponse.Equals("null"))
                    {
                        if (!string.IsNullOrEmpty(deviceResponse != null ? deviceResponse.ToString() : null))
                        {
                            resultInfo = JObject.Parse(deviceResponse.ToString());
                        }
                    }
                   
                }
                catch (Exception ex)
                {
                    var encodedResponse = string.Empty;
                    if (!string.IsNullOrEmpty(resultInfo != null ? resultInfo.ToString() : null))
                    {
                         encodedResponse = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(resultInfo != null ? resultInfo.ToString() : null));
                    }
                    Log.Info("Failed to parse device response " + (deviceResponse != null ? deviceResponse.ToString() : null) + " Encoded response is " + encodedResponse);
                    AddResultDetails("Failed to parse device response");
                    Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoResultReason.DeviceError;
                    
                    return returnValue;
                }

                     // CDM key names are mapped onto the common result shape: clientInstanceId to
                     // OperationId, serviceUrl to DownloadUrl, state to Status and updateVersion
                     // to UpdateFirmwareVersion. FailureReason is never set, so that key is left
                     // out.
                     clientInstanceId = resultInfo?.SelectToken("clientInstanceId");
                updateFirmwareVersion = resultInfo?.SelectToken("updateVersion");
                downloadStartTime = resultInfo?.SelectToken("downloadStartTime");
                downloadCompleteTime = resultInfo?.SelectToken("downloadCompleteTime");
                downloadProgressPercent = resultInfo?.SelectToken("downloadProgressPercent");
                deviceStatus = resultInfo?.SelectToken("state");
                updatedResetDataMode = resultInfo?.SelectToken("resetDataMode");
                downloadUrl = resultInfo?.SelectToken("serviceUrl");
                pauseAfterDownload = resultInfo?.SelectToken("pauseAfterDownload");
            

              //parse result and map them to JSON names. Send back an object
              var DeviceFirmwareUpgradeResult = new DeviceFirmwareUpgradeGet()
                {
                    OperationId = Convert.ToString(clientInstanceId),
                    PauseAfterDownload = Convert.ToString(pauseAfterDownload),
                    DownloadUrl = Convert.ToString(downloadUrl),
                    UpdateFirmwareVersion = Convert.ToString(updateFirmwareVersion),
                    DownloadStartTime = Convert.ToString(downloadStartTime),
                    DownloadCompleteTime = Convert.ToString(downloadCompleteTime),
                    DownloadProgressPercent = Convert.ToString(downloadProgressPercent),
                    Status = Convert.ToString(deviceStatus),
                    ResetDataMode = Convert.ToString(updatedResetDataMode)
                    
                };


                // PauseAfterDownload is an empty string when the response does not carry
                // pauseAfterDownload.
                serializedData = JsonConvert.SerializeObject(DeviceFirmwareUpgradeResult);            
                // Worked example: a record with clientInstanceId "abc", state "downloadPending"
                // and updateVersion "10.0.1" gives OperationId "abc", Status "downloadPending" and
                // UpdateFirmwareVersion "10.0.1".
                stepResult = serializedData;
                returnValue = true;
            
            }
            catch (EapUnauthorizedAccessException e)
            {
                // Authorization without an HTTP status is rethrown; with a status the step fails
                // with HttpAuthorizationFailed.
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                Log.Info("The details of the error occured for GetFirmwareUpgradeKickCdm : " + message);
                EapWebProtocolException ewpe = (e.InnerException != null && e.InnerException is EapWebProtocolException) ? (EapWebProtocolException)e.InnerException : null;
                if (ewpe != null) 
                { 
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.HttpAuthorizationFailed;
                    AddResultDetails("GetFirmwareUpgradeKickCdm failed with exception type=" + e.GetType().Name + " and HttpStatusCode : " + ewpe.Status);   
                    
                }
                else
                {            
                    AddResultDetails(message);
                    throw;
                }
            }
            
            catch (EapResourceNotFoundException e)
            {
                // Not-found on the CDM read becomes DeviceError and is not rethrown.
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                Log.Info("The details of the error occured for GetFirmwareUpgradeKickCdm : " + message);
                EapWebProtocolException ewpe = (e.InnerException != null && e.InnerException is EapWebProtocolException) ? (EapWebProtocolException)e.InnerException : null;
                string userfriendlymsg = (e.InnerException is EapWebException) ? (((EapWebException)e.InnerException) != null ? ((EapWebException)e.InnerException).UserMessage : "An error occured") : e.Message; 

                 if (ewpe != null) 
                 {
                    AddResultDetails("GetFirmwareUpgradeKickCdm failed with exception type=" + e.GetType().Name + " and HttpStatusCode : " + ewpe.Status); 
                    
                }
                else
                {
                    
                    AddResultDetails(userfriendlymsg);            
                }
              Pipeline.Result = McoResultCode.Failed;
               Pipeline.ResultReason = McoResultReason.DeviceError;

            }
            catch (EapOAuthAccessException e)
            {
                // OAuth access failures are recorded with the inner message when there is one,
                // otherwise the outer message, and then thrown on to the caller.
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                Log.Info("The details of the error occured for GetFirmwareUpgradeKickCdm : " + message);
                AddResultDetails(string.Format("GetFirmwareUpgradeKickCdm failed: {0}", (e.InnerException != null ? e.InnerException.Message : e.Message)));
                throw e;
            }
            catch (Exception e)
            {

                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                AddResultDetails(message);
                Log.Info("The details of the error occured for GetFirmwareUpgradeKickCdm : " + message);
                throw;
                

            }

            return returnValue;
        }

         /// <summary>
        /// This method posts firmwareupgrade in device
        /// </summary>
        /// <param name="stepResult">
        /// Passes the device resonse back to ConfigItemResponse.Value
        /// </param>
        /// <remarks>
        /// DeviceFirmwareUpgrade structure is
        ///    Example of data being parsed:
        ///    {
        ///        "version": "10.21.0.127",
        ///         "updateType": "directedUpdate",
        ///         "clientInstanceId": "operationId",
        ///         "serviceUrl": "...",
        ///         "pauseAfterDownload": "false",
        ///         "state": "downloadPending"
        ///     }
        /// </remarks>
        /// <returns>
        /// true: If the operation succeeds.
        /// false: If the operation fails.
        /// </returns>
        private bool PatchFirmwareUpdateKickPull(out object stepResult)
        {
            // Ends up holding the response message object from SetRawData on success, or the error
            // text when downloadUrl is missing.
            stepResult = string.Empty;
            var returnValue = false;
            string serializedData = string.Empty;
            // Capability values read from the device and used to filter the caller's pause and
            // reset options.
            JToken urlpauseAfterDownloadSupported = null;
            JToken urlresetDataModesSupported = null;
            // Keeps the generated GUID so it can be written to ConfigItemRequest.Value after the
            // PATCH succeeds.
            string clientId = string.Empty;

            // url is the CDM directed-update path. It is read before the try and used both for the
            // version read and for the PATCH.
            object url;  //Url of the device firmware capabilities
            Pipeline.Parameters.TryGetValue("url", out url);
            var deviceUrl = (string)url;
            try
            {
                
                object urldownloadUrl;  
                Pipeline.Parameters.TryGetValue("downloadUrl", out urldownloadUrl);
            
                object urlpauseAfterDownload;  
                Pipeline.Parameters.TryGetValue("pauseAfterDownload", out urlpauseAfterDownload);

                object urlresetDataMode;  
                Pipeline.Parameters.TryGetValue("resetDataMode", out urlresetDataMode);

                // capabilityValue is the path of the capability document. It is required, because
                // its ToString is called without a null check.
                object urlCapabilityValue;  
                Pipeline.Parameters.TryGetValue("capabilityValue", out urlCapabilityValue);


                
                 // Only downloadUrl is mandatory; pauseAfterDownload and resetDataMode are
                 // optional.
                 if (urldownloadUrl == null)
                {
                    stepResult = "Parameters for device firmware upgrade not supplied.";
                    Log.Error("Parameters for device firmware upgrade not supplied. Exiting operation.");
                    Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                    AddResultDetails(stepResult.ToString());
                    return returnValue;                
                }

               // Reads the device capabilities first, so unsupported options are dropped before
               // the request is built.
               var capabilitiesResponse = XmlRest.GetRawData(Pipeline, urlCapabilityValue.ToString()).Content;
               JObject deviceCapabilities = JObject.Parse(capabilitiesResponse);
                if (deviceCapabilities != null)
                {
                    urlpauseAfterDownloadSupported = deviceCapabilities?.SelectToken("pauseAfterDownloadSupported");
                    urlresetDataModesSupported = deviceCapabilities?.SelectToken("resetDataModesSupported");
                }

                // A supplied pause flag is dropped when the device reports
                // pauseAfterDownloadSupported as false in any letter case. The details record
                // pauseAfterDownload as NotSupported, and the null value then leaves the key out
                // of the body. The capability flag is read only when a pause value was supplied.
                if ((urlpauseAfterDownload != null) && string.Equals(Convert.ToString(((Newtonsoft.Json.Linq.JValue)urlpauseAfterDownloadSupported).Value), "false", StringComparison.OrdinalIgnoreCase))
                {
                    Pipeline.ConfigItemResponse.ResultDetails.Add("pauseAfterDownload", "NotSupported");
                    urlpauseAfterDownload = null;
                }

                //if reset data mode user has provided, check if it is supported by device
                if (urlresetDataMode != null)
                {
                    // Compares the requested mode with each supported entry by exact value. With
                    // the supported list
                    // ["none","deviceSecurity,userSecuritySettings,sanitizeEncryptedDrives"],
                    // "deviceSecurity" alone does not match, because the second entry is one
                    // combined string.
                    var array = JArray.Parse(urlresetDataModesSupported.ToString());
                    
                    bool supported = false;
                    foreach (var item in array)
                    {
                        if (((Newtonsoft.Json.Linq.JValue)item).Value.Equals(urlresetDataMode))
                        {
                            supported = true;
                        }
                    }

                    // An unsupported mode is replaced by "none" and flagged NotSupported, and a
                    // match is flagged Passed. No entry is written when no mode was requested.
                    if (supported.Equals(false))
                    {
                        urlresetDataMode = "none";
                        Pipeline.ConfigItemResponse.ResultDetails.Add("resetDataModesSupported", "NotSupported");                    
                    }
                    else
                    {
                        Pipeline.ConfigItemResponse.ResultDetails.Add("resetDataModesSupported", "Passed");                     
                    }

                }



               // Reads the current CDM record to get the device's version, which is echoed in the
               // body. A literal "null" reply leaves the version empty.
               var versionResponse = XmlRest.GetRawData(Pipeline, deviceUrl).Content;
               JObject DeviceVersion = !versionResponse.Equals("null") ? JObject.Parse(versionResponse.ToString()) : null;
               var urlVersion = DeviceVersion?.SelectToken("version");
               // A request with no mode also sends "none".
               if (urlresetDataMode == null)
                    {
                        urlresetDataMode = "none";
                    }
               Log.Debug(string.Format("Parameters passed for method PatchFirmwareUpdateKickPull, downloadUrl:{0}; pauseAfterDownload:{1}; resetDataMode:{2}",  urldownloadUrl, urlpauseAfterDownload, urlresetDataMode));
                

                try
                {
                    // A fresh GUID becomes the clientInstanceId. The CDM status step matches its
                    // operationId against this value on the device.
                    Guid g = Guid.NewGuid();
                    var DeviceFirmwareUpgradeCommand = new DeviceFirmwareUpgradeCdm
                    {
                        Version = Convert.ToString(urlVersion),
                        ClientInstanceId = g.ToString(),
                        UpdateType = directedUpdate,
                        State = downloadPendingState,
                        ServiceUrl = Convert.ToString(urldownloadUrl),
                        PauseAfterDownload = urlpauseAfterDownload,
                        ResetDataMode = Convert.ToString(urlresetDataMode)
                    };

                    // Worked body when no pause flag survives: version from the device, updateType
                    // "directedUpdate", serviceUrl set to the downloadUrl, resetDataMode "none",
                    // state "downloadPending" and clientInstanceId set to the new GUID. Keys
                    // follow the declaration order of DeviceFirmwareUpgradeCdm.
                    serializedData = JsonConvert.SerializeObject(DeviceFirmwareUpgradeCommand);
                    clientId = DeviceFirmwareUpgradeCommand.ClientInstanceId;

                    Log.Debug("PatchFirmwareUpdateKickPull kickpull payload:" + serializedData);
                }
                catch (Exception ex)
                {
                    Log.Debug(string.Format("Unable to parse jsonObject for PatchFirmwareUpdateKickPull : exception= {0}", ex));
                    AddResultDetails("Unable to parse jsonObject for PatchFirmwareUpdateKickPull ");
                    Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                    return false;
                }


                // PATCH to the same path the version was read from.
                Pipeline.Parameters["setOperation"] = "HttpPatch";
               var patchResult = XmlRest.SetRawData(Pipeline, deviceUrl, serializedData);

                Log.Debug("Response from device for PatchFirmwareUpdateKickPull: " + patchResult.Content.ToString());

                // stepResult is the whole response message object from SetRawData, not its text.
                // The GUID goes into ConfigItemRequest.Value, and downloadUrl is recorded as
                // Passed.
                stepResult = patchResult;
                Pipeline.ConfigItemRequest.Value = clientId;
                Pipeline.ConfigItemResponse.ResultDetails.Add("downloadUrl", "Passed");

                returnValue = true;
            
            }
            catch (EapUnauthorizedAccessException e)
            {
                // Authorization handling as elsewhere: soft failure when an HTTP status is
                // available, rethrow otherwise.
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                Log.Info("The details of the error occured for PatchFirmwareUpdateKickPull : " + message);
                EapWebProtocolException ewpe = (e.InnerException != null && e.InnerException is EapWebProtocolException) ? (EapWebProtocolException)e.InnerException : null;
                if (ewpe != null) 
                { 
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.HttpAuthorizationFailed;
                    AddResultDetails("PatchFirmwareUpdateKickPull failed with exception type=" + e.GetType().Name + " and HttpStatusCode : " + ewpe.Status);   
                    
                }
                else
                {            
                    AddResultDetails(message);
                    throw;
                }
            }
            
            catch (EapResourceNotFoundException e)
            {
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                Log.Info("The details of the error occured for PatchFirmwareUpdateKickPull : " + message);
                EapWebProtocolException ewpe = (e.InnerException != null && e.InnerException is EapWebProtocolException) ? (EapWebProtocolException)e.InnerException : null;
                string userfriendlymsg = (e.InnerException is EapWebException) ? (((EapWebException)e.InnerException) != null ? ((EapWebException)e.InnerException).UserMessage : "An error occured") : e.Message; 

                 if (ewpe != null) 
                 {
                    AddResultDetails("PatchFirmwareUpdateKickPull failed with exception type=" + e.GetType().Name + " and HttpStatusCode : " + ewpe.Status); 
                    
                }
                else
                {
                    
                    AddResultDetails(userfriendlymsg);            
                }
              Pipeline.Result = McoResultCode.Failed;
               Pipeline.ResultReason = McoResultReason.DeviceError;

            }
            catch (EapOAuthAccessException e)
            {
                // OAuth failures on the CDM PATCH are recorded and thrown on to the caller.
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                Log.Info("The details of the error occured for PatchFirmwareUpdateKickPull : " + message);
                AddResultDetails(string.Format("PatchFirmwareUpdateKickPull failed: {0}", (e.InnerException != null ? e.InnerException.Message : e.Message)));
                throw e;

            }
            catch (EapNetworkException e)
            {
                // Network errors on the CDM PATCH map 400 and 409 to InvalidInput and other
                // statuses to DeviceError, without rethrowing.
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                Log.Info("The details of the error occured for PatchFirmwareUpdateKickPull : " + message);
                EapWebProtocolException ewpe = (e.InnerException != null && e.InnerException is EapWebProtocolException) ? (EapWebProtocolException)e.InnerException : null;
                string userfriendlymsg = (e.InnerException is EapWebException) ? (((EapWebException)e.InnerException) != null ? ((EapWebException)e.InnerException).UserMessage : "An error occured") : e.Message; 

                 if (ewpe != null) 
                 {

                    if (ewpe.Status == HttpStatusCode.BadRequest)
                    {
                        AddResultDetails("InvalidData, Input is not in valid format");
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.InvalidInput;
                    }
                    else if (ewpe.Status == HttpStatusCode.Conflict)
                    {
                        AddResultDetails("Conflict in proceeding with the requested operation");
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.InvalidInput;
                    }
                    else
                    {
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.DeviceError;
                    }

                    if (!string.IsNullOrEmpty(ewpe.Content))
                    {
                        Log.Info(ewpe.Content);
                    }
                    
                }
                else
                {
                    
                    AddResultDetails(userfriendlymsg);      
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.DeviceError;
                }

            }
            catch (Exception e)
            {
                // Any other exception, including a failed capability parse, is recorded and
                // rethrown.
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                    message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                    AddResultDetails(message);
                    Log.Info("The details of the error occured for PatchFirmwareUpdateKickPull : " + message);
                    throw;
                

            }

            return returnValue;
        }

        /// <summary>
        /// This method gets the firmware update kick pull status for CDM.
        /// </summary>
        /// <param name="stepResult">
        /// Passes the device resonse back to ConfigItemResponse.Value
        /// </param>
        /// <remarks>
        ///  DeviceFirmwareUpgradeGet structure is
        ///    Example of data being parsed:
        ///    {
        ///         "clientInstanceId": "2e0002c2-2f74-4137-a958-340fc063a4a6",
        ///         "downloadStartTime": "2015-03-01T14:03:25-08:00",
        ///         "downloadCompleteTime": "2015-03-01T14:03:27-08:00",
        ///         "downloadProgressPercent": "100",
        ///         "updateVersion": "2.0.0",
        ///         "state": "readyToBeInstalled",
        ///         "failureReason": null
        ///    }
        /// </remarks>
        /// <returns>
        /// true: If the operation succeeds
        /// false: If the operation fails.
        /// </returns>
        private bool GetFirmwareUpdateKickPullStatusCdm(out object stepResult)
        {
            var returnValue = false;
            stepResult = string.Empty;
            var serializedData = string.Empty;
            // url points to the current CDM update record and historyUrl to the list of past
            // updates. The history is fetched only when the current record belongs to another
            // operation.
            object url;
            Pipeline.Parameters.TryGetValue("url", out url);
            object urlHistory;
            Pipeline.Parameters.TryGetValue("historyUrl", out urlHistory);
            JObject resultInfo = null;
            var deviceUrl = (string)url;
            var deviceHistoryUrl = (string)urlHistory;



            object updatedDownloadStartTime = null;
            object updatedDownloadCompleteTime = null;
            object updatedDownloadProgressPercent = null;
            object updatedUpdatedFirmwareVersion = null;
            object updatedDeviceStatus = null;
            object failureReason = null;
            object opId = null;
           
            try
            {
                object operationId;  
                Pipeline.Parameters.TryGetValue("operationId", out operationId);
               
                 // operationId is required and expected as a string; a null or empty id fails with
                 // InvalidInput before any device call.
                 if (string.IsNullOrEmpty((string)operationId))
                {
                    stepResult = "Input parameter operationId is missing.";
                    Log.Error("Input parameter operationId is missing. Exiting operation.");
                    Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                    AddResultDetails(stepResult.ToString());
                    return returnValue;                
                }

                Log.Debug(string.Format("GetFirmwareUpdateKickPullStatus operationId:{0}", operationId));


               
                string responseContent = string.Empty;
                
                responseContent = XmlRest.GetRawData(Pipeline, deviceUrl).Content;
                
                try
                {
                    if (!responseContent.Equals("null"))
                    {
                        if (!string.IsNullOrEmpty(responseContent != null ? responseContent.ToString() : null))
                        {
                        resultInfo = JObject.Parse(responseContent.ToString());
                        }
                    }
                   
                }
                catch (Exception ex)
                {
                    var encodedResponse = string.Empty;
                    if (!string.IsNullOrEmpty(resultInfo != null ? resultInfo.ToString() : null))
                    {
                         encodedResponse = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(resultInfo != null ? resultInfo.ToString() : null));
                    }
                    Log.Info("Failed to parse device response " + (responseContent != null ? responseContent.ToString() : null) + " Encoded response is " + encodedResponse);
                    AddResultDetails("Failed to parse device response");
                    Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoResultReason.DeviceError;
                    return returnValue;
                }

                Log.Debug("Response from device for GetFirmwareUpdateKickPullStatus: " + responseContent.ToString());

                opId = resultInfo?.SelectToken("clientInstanceId");
                // Compares the requested id with the current record's clientInstanceId exactly. On
                // a match the status fields come from this record, and no history is fetched.
                if (operationId.Equals(Convert.ToString(opId)))
                {
                  updatedDownloadStartTime = resultInfo?.SelectToken("downloadStartTime");
                  updatedDownloadCompleteTime = resultInfo?.SelectToken("downloadCompleteTime");
                  updatedDownloadProgressPercent = resultInfo?.SelectToken("downloadProgressPercent");
                  updatedUpdatedFirmwareVersion = resultInfo?.SelectToken("updateVersion");
                  // On this branch, as on the history branch, the status is read from the "state"
                  // key.
                  updatedDeviceStatus = resultInfo?.SelectToken("state");
                  failureReason = resultInfo?.SelectToken("failureReason");
                }
                else
                {
                    // Otherwise the history document is fetched and searched for the entry whose
                    // clientInstanceId equals the requested id.
                    responseContent = XmlRest.GetRawData(Pipeline, deviceHistoryUrl).Content;
                
                    try
                    {
                        if (!responseContent.Equals("null"))
                        {
                            if (!string.IsNullOrEmpty(responseContent != null ? responseContent.ToString() : null))
                            {
                            resultInfo = JObject.Parse(responseContent.ToString());
                            }
                        }
                   
                    }
                    catch (Exception ex)
                    {
                        var encodedResponse = string.Empty;
                        if (!string.IsNullOrEmpty(resultInfo != null ? resultInfo.ToString() : null))
                        {
                            encodedResponse = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(resultInfo != null ? resultInfo.ToString() : null));
                        }
                        Log.Info("Failed to parse device response " + (responseContent != null ? responseContent.ToString() : null) + " Encoded response is " + encodedResponse);
                        AddResultDetails("Failed to parse device response");
                        Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                        Pipeline.ConfigItemResponse.ResultReason = McoResultReason.DeviceError;
                        
                    }
                    
                    // JSONPath filter over the updates array; for id "abc" the path is
                    // updates[?(@.clientInstanceId == 'abc')]. No match fails with
                    // ValueNotPresent. More than one match makes SelectToken throw, and the last
                    // catch rethrows that exception.
                    if(resultInfo?.SelectToken(string.Format("updates[?(@.clientInstanceId == '{0}')]", operationId)) == null)
                    {
                        AddResultDetails("OperationId Not Exists");
                        Log.Info("The OperationId doens't exists in device");
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.ValueNotPresent;
                        return false;
                    }

                    // Each field path reuses the same filter. The history entry's version is read
                    // from updatedFirmwareVersion, while the current record uses updateVersion.
                    updatedDownloadStartTime = resultInfo?.SelectToken(string.Format("updates[?(@.clientInstanceId == '{0}')].downloadStartTime", operationId));
                    updatedDownloadCompleteTime = resultInfo?.SelectToken(string.Format("updates[?(@.clientInstanceId == '{0}')].downloadCompleteTime", operationId));
                    updatedDownloadProgressPercent = resultInfo?.SelectToken(string.Format("updates[?(@.clientInstanceId == '{0}')].downloadProgressPercent", operationId));
                    updatedUpdatedFirmwareVersion = resultInfo?.SelectToken(string.Format("updates[?(@.clientInstanceId == '{0}')].updatedFirmwareVersion", operationId));
                    updatedDeviceStatus = resultInfo?.SelectToken(string.Format("updates[?(@.clientInstanceId == '{0}')].state", operationId));
                    failureReason = resultInfo?.SelectToken(string.Format("updates[?(@.clientInstanceId == '{0}')].failureReason", operationId));
                }
            
                //parse result and map them to JSON names. Send back an object

                var DeviceFirmwareUpgradeResult = new DeviceFirmwareUpgradeGet()
                {
                    OperationId = Convert.ToString(operationId),
                    UpdateFirmwareVersion = Convert.ToString(updatedUpdatedFirmwareVersion),
                    DownloadStartTime = Convert.ToString(updatedDownloadStartTime),
                    DownloadCompleteTime = Convert.ToString(updatedDownloadCompleteTime),
                    DownloadProgressPercent = Convert.ToString(updatedDownloadProgressPercent),
                    Status = Convert.ToString(updatedDeviceStatus),
                    FailureReason = Convert.ToString(failureReason)
                    
                };


                // OperationId echoes the requested id rather than the device's value.
                // PauseAfterDownload, DownloadUrl and ResetDataMode are not set and serialize as
                // null, while FailureReason is always a string and so always present.
                serializedData = JsonConvert.SerializeObject(DeviceFirmwareUpgradeResult);            
                stepResult = serializedData;
                returnValue = true;
            
            }
            catch (EapUnauthorizedAccessException e)
            {
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                Log.Info("The details of the error occured for GetFirmwareUpdateKickPullStatus : " + message);
                EapWebProtocolException ewpe = (e.InnerException != null && e.InnerException is EapWebProtocolException) ? (EapWebProtocolException)e.InnerException : null;
                if (ewpe != null) 
                { 
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.HttpAuthorizationFailed;
                    AddResultDetails("GetFirmwareUpdateKickPullStatus failed with exception type=" + e.GetType().Name + " and HttpStatusCode : " + ewpe.Status);   
                    
                }
                else
                {            
                    AddResultDetails(message);
                    throw;
                }
            }
            
            catch (EapResourceNotFoundException e)
            {
                // Not-found on either read becomes DeviceError and is not rethrown.
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                Log.Info("The details of the error occured for GetFirmwareUpdateKickPullStatus : " + message);
                EapWebProtocolException ewpe = (e.InnerException != null && e.InnerException is EapWebProtocolException) ? (EapWebProtocolException)e.InnerException : null;
                string userfriendlymsg = (e.InnerException is EapWebException) ? (((EapWebException)e.InnerException) != null ? ((EapWebException)e.InnerException).UserMessage : "An error occured") : e.Message; 

                 if (ewpe != null) 
                 {
                    AddResultDetails("GetFirmwareUpdateKickPullStatus failed with exception type=" + e.GetType().Name + " and HttpStatusCode : " + ewpe.Status); 
                    
                }
                else
                {
                    AddResultDetails(userfriendlymsg);            
                }
              Pipeline.Result = McoResultCode.Failed;
               Pipeline.ResultReason = McoResultReason.DeviceError;

            }
            catch (EapOAuthAccessException e)
            {
                // OAuth failures on the status read are recorded and thrown on to the caller.
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                Log.Info("The details of the error occured for GetFirmwareUpdateKickPullStatus : " + message);
                AddResultDetails(string.Format("GetFirmwareUpdateKickPullStatus failed: {0}", (e.InnerException != null ? e.InnerException.Message : e.Message)));
                throw e;

            }
            catch (EapNetworkException e)
            {
                // With an inner protocol error, the method returns at once; only a 400 adds a
                // details entry.
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                Log.Info("The details of the error occured for GetFirmwareUpdateKickPullStatus : " + message);
                EapWebProtocolException ewpe = (e.InnerException != null && e.InnerException is EapWebProtocolException) ? (EapWebProtocolException)e.InnerException : null;
                string userfriendlymsg = (e.InnerException is EapWebException) ? (((EapWebException)e.InnerException) != null ? ((EapWebException)e.InnerException).UserMessage : "An error occured") : e.Message; 

                 if (ewpe != null) 
                 {

                    if (ewpe.Status == HttpStatusCode.BadRequest)
                    {
                        AddResultDetails("InvalidData, Input is not in valid format");
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.InvalidInput;
                    }
                    else
                    {
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.DeviceError;
                    }

                    if (!string.IsNullOrEmpty(ewpe.Content))
                    {
                        Log.Info(ewpe.Content);
                    }

                    return returnValue;                   
                    
                }
                else
                {
                   
                    AddResultDetails(userfriendlymsg);      
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.DeviceError;
                }

            }
            catch (Exception e)
            {
                    string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                    message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                    AddResultDetails(message);
                    Log.Info("The details of the error occured for GetFirmwareUpdateKickPullStatus : " + message);
                    throw;
                

            }
            return returnValue; 
        }
        /// <summary>
        /// This method posts the FirmwareUpdateKickPull for none(pendingInstall) or delayInstall(pendingInstall)
        /// </summary>
        /// <param name="stepResult">
        /// Passes the device resonse back to ConfigItemResponse.Value
        /// </param>
        /// <remarks>
        /// DeviceFirmwareUpgrade structure is
        ///    Example of data being parsed:
        ///    {
        ///         "clientInstanceId"    
        ///         "state": "installProcessing"
        ///     }
        /// </remarks>
        /// <returns>
        /// true: If the operation succeeds.
        /// false: If the operation fails.
        /// </returns>
        private bool PatchFirmwareUpgradeKickCdm(out object stepResult)
        {
            // Becomes "Success" only after the PATCH returns without an exception.
            stepResult = string.Empty;
            var returnValue = false;
            string serializedData = string.Empty;
           
            try
            {
           
                // operationId is read only for the log line. The target is the caller's "url"
                // path, and updateType is optional.
                object urloperationId;  
                Pipeline.Parameters.TryGetValue("operationId", out urloperationId);
            
                object urlstatus;  
                Pipeline.Parameters.TryGetValue("status", out urlstatus);

                object url;
                Pipeline.Parameters.TryGetValue("url", out url);
                object updateType;
                Pipeline.Parameters.TryGetValue("updateType", out updateType);
                var deviceUrl = (string)url;
                // A missing status defaults to "downloadPending".
                if (urlstatus == null)
                {
                    urlstatus = downloadPendingState;
                }
             
               Log.Debug(string.Format("Parameters passed for method PatchFirmwareUpgradeKickCdm, OperationId:{0}; Status: {1}", urloperationId, urlstatus));


                try
                {
                    // Worked body: status "installProcessing" with updateType "directedUpdate"
                    // gives {"state":"installProcessing","updateType":"directedUpdate"}; without
                    // updateType that key is sent as null.
                    var DeviceFirmwareUpgradeCommand = new InitiateInstallCdm
                    {
                        UpdateType = updateType != null ? updateType.ToString() : null, 
                        State = Convert.ToString(urlstatus)
                    };

                    serializedData = JsonConvert.SerializeObject(DeviceFirmwareUpgradeCommand);
                    Log.Debug(String.Format("PatchFirmwareUpgradeKickCdm kickpull for {0} failed with payload:{1}",updateType,serializedData));
                }
                catch (Exception ex)
                {
                    Log.Debug(string.Format("Unable to parse jsonObject for PatchFirmwareUpgradeKickCdm: exception= {0}", ex));
                    AddResultDetails("Unable to parse jsonObject for PatchFirmwareUpgradeKickCdm");
                    Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                    return false;
                }


                // PATCH to the CDM path. Any reply without an exception is treated as success, and
                // the step result is the text "Success".
                Pipeline.Parameters["setOperation"] = "HttpPatch";
                EapHttpResponseMessage<String> setresult = XmlRest.SetRawData(Pipeline, deviceUrl, serializedData);
                Log.Debug("Response from device for PatchFirmwareUpgradeKickCdm: " + setresult.Content.ToString());

                stepResult = "Success";
                returnValue = true;            
            }
            catch (EapUnauthorizedAccessException e)
            {
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                Log.Info("The details of the error occured for PatchFirmwareUpgradeKickCdm : " + message);
                EapWebProtocolException ewpe = (e.InnerException != null && e.InnerException is EapWebProtocolException) ? (EapWebProtocolException)e.InnerException : null;
                if (ewpe != null) 
                { 
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.HttpAuthorizationFailed;
                    AddResultDetails("PatchFirmwareUpgradeKickCdm failed with exception type=" + e.GetType().Name + " and HttpStatusCode : " + ewpe.Status);   
                    
                }
                else
                {            
                    AddResultDetails(message);
                    throw;
                }
            }
            
            catch (EapResourceNotFoundException e)
            {
                // Not-found here always becomes DeviceError with the user message; unlike the
                // fixed-path install, the error body is not checked for operationNotExists.
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                Log.Info("The details of the error occured for PatchFirmwareUpgradeKickCdm : " + message);
                string userfriendlymsg = (e.InnerException is EapWebException) ? (((EapWebException)e.InnerException) != null ? ((EapWebException)e.InnerException).UserMessage : "An error occured") : e.Message; 
                AddResultDetails(userfriendlymsg);
                Pipeline.Result = McoResultCode.Failed;
                Pipeline.ResultReason = McoResultReason.DeviceError;

            }
            catch (EapOAuthAccessException e)
            {
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                Log.Info("The details of the error occured for PatchFirmwareUpgradeKickCdm : " + message);
                AddResultDetails(string.Format("PatchFirmwareUpgradeKickCdm failed: {0}", (e.InnerException != null ? e.InnerException.Message : e.Message)));
                throw e;
            }
            catch (EapNetworkException e)
            {
                // Network errors on the CDM install map 400 and 409 to InvalidInput and other
                // statuses to DeviceError, and the device's error body is logged.
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                Log.Info("The details of the error occured for PatchFirmwareUpgradeKickCdm : " + message);
                EapWebProtocolException ewpe = (e.InnerException != null && e.InnerException is EapWebProtocolException) ? (EapWebProtocolException)e.InnerException : null;
                string userfriendlymsg = (e.InnerException is EapWebException) ? (((EapWebException)e.InnerException) != null ? ((EapWebException)e.InnerException).UserMessage : "An error occured") : e.Message; 

                 if (ewpe != null) 
                 {

                    if (ewpe.Status == HttpStatusCode.BadRequest)
                    {
                        AddResultDetails("InvalidData, Input is not in valid format");
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.InvalidInput;
                    }
                    else if (ewpe.Status == HttpStatusCode.Conflict)
                    {
                        AddResultDetails("Conflict in proceeding with the requested operation");
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.InvalidInput;
                    }
                    else
                    {
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.DeviceError;
                    }

                    if (!string.IsNullOrEmpty(ewpe.Content))
                    {
                        Log.Info(ewpe.Content);
                    }
                    
                }
                else
                {
                    
                    AddResultDetails(userfriendlymsg);      
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.DeviceError;
                }

            }
            catch (Exception e)
            {
                // Any other exception is recorded and rethrown.
                string message = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                    message = e.InnerException != null ? message + " InnerException= " + e.InnerException.Message : message;
                    AddResultDetails(message);
                    Log.Info("The details of the error occured for PatchFirmwareUpgradeKickCdm : " + message);
                    throw;
                

            }

            return returnValue;
        }


    }
}
