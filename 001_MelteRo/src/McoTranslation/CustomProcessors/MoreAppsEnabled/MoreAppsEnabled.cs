using System;
using System.Collections.Generic;
using System.Linq;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;
using MelteRo;
using EapNetworkLib;

namespace McoTranslation.CustomProcessors.MoreAppsEnabled
{
    /// <summary>
    /// Class to process mandatory mco objects in response
    /// </summary>
    internal class MAMcoResponseProcessorForDL : McoResponseProcessor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MAMcoResponseProcessorForDL"/> class.
        /// </summary>
        /// <param name="mcoResponse">response from device</param>
        /// <param name="operationType">Contains the RequestOperationType, eg. GET, SET, etc.</param>
        public MAMcoResponseProcessorForDL(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        /// <summary>
        /// Process override
        /// </summary>
        /// <param name="mcoName">Name of the Mco being processed</param>
        /// <returns>Whether it should continue with other Mcos or stop the process right there</returns>
        public override bool Process(string mcoName)
        {
            // The MoreAppsEnabled definition always comes from the DistributedEnterpriseLaserMfp
            // catalogue. Its Value is overwritten below, and it becomes the single entry reported
            // for MoreAppsEnabled.
            Mco mco = McoHelper.GetMcos(MCFamily.DistributedEnterpriseLaserMfp).FirstOrDefault(a => a.Name == "MoreAppsEnabled");
            McoResponseResult result = new McoResponseResult { ResultCode = McoResultCode.Failed, ResultReason = McoResultReason.None };
            bool continueProcessing = false;
            // Every operation other than Get, including any added later, goes through the Set
            // path.
            switch (operationType)
            {
                case RequestOperationType.Get:
                    continueProcessing = ProcessGet(mco, result);
                    break;
                default:
                    continueProcessing = ProcessSet(mco, result);
                    break;
            }

            // ProcessGet and ProcessSet return true when they recorded a failure. So the not-found
            // and not-supported mapping runs only then, and its result is what Process returns.
            if (continueProcessing)
            {
                continueProcessing = CustomProcessorHelpers.MapNotFoundAndNotSupportedMcoResultCodes(mcoResponse, new List<string> { "MoreAppsEnabled" });
            }

            return continueProcessing;
        }

        private bool ProcessGet(Mco mcoMoreAppsEnabled, McoResponseResult responseResult)
        {
            // Becomes true only when a failure result is copied into responseResult.
            bool returnFalse = false;

            // Get RegistrationState Key (Mco)
            Mco registrationState = mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals("RegistrationState")).Key;

            // A direct MoreAppsEnabled answer from the device is used as is (see below). Otherwise
            // the value is derived from RegistrationState. If neither is present, the response is
            // left unchanged and false is returned.
            if (!mcoResponse.McoResponses.Any(a => a.Key.Name.Equals("MoreAppsEnabled")))
            {
                if (registrationState != null)
                {
                    if (mcoResponse.McoResponses.Any(a => a.Key.Name.Equals("RegistrationState") && a.Value.ResultCode == McoResultCode.Success))
                    {
                        // Both "registering" and "registered" report enabled, and any other
                        // registration value reports disabled.
                        if (registrationState.Value.ToString().Equals("registering") || registrationState.Value.ToString().Equals("registered"))
                        {
                            mcoMoreAppsEnabled.Value = "enabled";
                        }
                        else
                        {
                            mcoMoreAppsEnabled.Value = "disabled";
                        }

                        responseResult.ResultCode = McoResultCode.Success;
                        responseResult.ResultReason = McoResultReason.None;
                    }
                    else
                    {
                        // This copies the first non-success result in the whole response, not
                        // necessarily the RegistrationState one.
                        McoResponseResult mcoValidationFailed = mcoResponse.McoResponses.FirstOrDefault(a => a.Value.ResultCode != McoResultCode.Success).Value;
                        responseResult.ResultCode = mcoValidationFailed.ResultCode;
                        responseResult.ResultReason = mcoValidationFailed.ResultReason;
                        Log.Error("Mco validation failed for response object");
                        returnFalse = true;
                    }

                    // Remove all other responses and only send MoreAppsEnabled in response.
                    mcoResponse.RemoveMcoResponse(registrationState);

                    // Add MoreAppsEnabled into the result.
                    mcoResponse.AddMcoResponse(mcoMoreAppsEnabled, responseResult);
                }
            }
            else
            {
                // Only the device's own result code matters here; its value is passed through
                // untouched.
                returnFalse = mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals("MoreAppsEnabled")).Value.ResultCode != McoResultCode.Success;
            }

            return returnFalse;
        }

        private bool ProcessSet(Mco mcoMoreAppsEnabled, McoResponseResult responseResult)
        {
            bool returnFalse = false;

            // this method was required to handle setting of three separate request to startu p the system.
            // 1. Toggle optin
            // 2. Set the allowedservice list
            // 3. check if the registrationsate==registered. // Unregistered
            if (!mcoResponse.McoResponses.Any(a => a.Key.Name.Equals("MoreAppsEnabled")))
            {
                // The Set path acts only if at least one of OptIn, AllowedServicesSipService or
                // RegistrationState came back.
                if (mcoResponse.McoResponses.Any(a => a.Key.Name.Equals("OptIn") || a.Key.Name.Equals("AllowedServicesSipService") || a.Key.Name.Equals("RegistrationState")))
                {
                    // An OptIn failure takes priority over every other result and ends the checks.
                    KeyValuePair<Mco, McoResponseResult> optInResponse = mcoResponse.McoResponses.Where(a => a.Key.Name.Equals("OptIn")).FirstOrDefault(a => a.Value.ResultCode != McoResultCode.Success);

                    if (optInResponse.Value != null)
                    {
                        // We had a failure during Set, No more processing.
                        // update the status here.
                        responseResult.ResultCode = optInResponse.Value.ResultCode;
                        responseResult.ResultReason = optInResponse.Value.ResultReason;
                        Log.Error("Mco validation failed for response object");
                        returnFalse = true;
                    }
                    else
                    {
                        // no Failures, check for Reg state
                        KeyValuePair<Mco, McoResponseResult> regState = mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals("RegistrationState"));
                        if (regState.Value != null && regState.Value.ResultCode != McoResultCode.Success)
                        {
                            // A SetVerifyFailed whose read-back value is "registering" or
                            // "registered" still counts as success, provided
                            // AllowedServicesSipService had no failure. Any other
                            // RegistrationState failure is reported as it is.
                            if (regState.Value.ResultReason == McoResultReason.SetVerifyFailed && (regState.Key.Value.Equals("registering") || regState.Key.Value.Equals("registered")))
                            {
                                // This variable is reused here to hold the first failed
                                // AllowedServicesSipService result.
                                optInResponse = mcoResponse.McoResponses.Where(a => a.Key.Name.Equals("AllowedServicesSipService")).FirstOrDefault(a => a.Value.ResultCode != McoResultCode.Success);

                                if (optInResponse.Value != null)
                                {
                                    // We had a failure during Set, No more processing.
                                    // update the status here.
                                    responseResult.ResultCode = optInResponse.Value.ResultCode;
                                    responseResult.ResultReason = optInResponse.Value.ResultReason;
                                    Log.Error("Mco validation failed for response object");
                                    returnFalse = true;
                                }
                                else
                                {
                                    responseResult.ResultCode = McoResultCode.Success;
                                    responseResult.ResultReason = McoResultReason.None;
                                }
                            }
                            else
                            {
                                // Error other the Verify Failed. all is lost.
                                responseResult.ResultCode = regState.Value.ResultCode;
                                responseResult.ResultReason = regState.Value.ResultReason;
                                Log.Error("Mco validation failed for response object");
                                returnFalse = true;
                            }
                        }
                        else
                        {
                            responseResult.ResultCode = McoResultCode.Success;
                            responseResult.ResultReason = McoResultReason.None;
                        }
                    }

                    // Always remove Original request Mcoes from response, set the equivalnet Mco and send the response message.
                    if (mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals("RegistrationState")).Key?.Value?.ToString() == "unregistered")
                    {
                        mcoMoreAppsEnabled.Value = "disabled";
                    }
                    else
                    {
                        mcoMoreAppsEnabled.Value = "enabled";
                    }

                    // All three original entries are removed before the single MoreAppsEnabled
                    // entry is added. An entry that was not in the response becomes a null key in
                    // this list.
                    mcoResponse.RemoveMcoResponses(new List<Mco>() { mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals("OptIn")).Key, mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals("RegistrationState")).Key, mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals("AllowedServicesSipService")).Key });
                    mcoResponse.AddMcoResponse(mcoMoreAppsEnabled, responseResult);
                }
            }
            else
            {
                // This is the same pass-through rule as in the Get path.
                returnFalse = mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals("MoreAppsEnabled")).Value.ResultCode != McoResultCode.Success;
            }

            return returnFalse;
        }

        /// <summary>
        /// Log object for this class.
        /// All classes need to have lot and use the same log file
        /// </summary>
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;
    }

    /// <summary>
    /// Class to process mandatory mco objects in response
    /// </summary>
    public class MAMcoResultCodeMappingProcessor : McoResponseProcessor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MAMcoResultCodeMappingProcessor"/> class.
        /// </summary>
        /// <param name="mcoResponse">response from device</param>
        /// <param name="operationType">Contains the RequestOperationType, eg. GET, SET, etc.</param>
        public MAMcoResultCodeMappingProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        /// <summary>
        /// Process override
        /// </summary>
        /// <param name="mcoName">Name of the Mco being processed</param>
        /// <returns>Whether it should continue with other Mcos or stop the process right there</returns>
        public override bool Process(string mcoName)
        {
            // This only maps not-found and not-supported result codes; no value is derived.
            return CustomProcessorHelpers.MapNotFoundAndNotSupportedMcoResultCodes(mcoResponse, new List<string> { "MoreAppsEnabled" });
        }
    }
}
