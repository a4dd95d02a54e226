/*
 * Builds the result for the MoreAppsEnabled object from the entries a device returned for related
 * objects. Process sends Get operations to ProcessGet and every other operation type to
 * ProcessSet. When the device did not return MoreAppsEnabled itself, each path works out its value
 * from the source entries in mcoResponse, removes those entries and adds one MoreAppsEnabled entry
 * in their place. Both paths fill in one shared McoResponseResult, which starts as Failed. The
 * returned bool is true when an error remains after the helper at the end of Process has run.
 */
namespace McoTranslation.CustomProcessors.MoreAppsEnabled
{
    using MelteRo;
    using McoCommonLib.MCObjectModel;
    using McoTranslation.Message;
    using McoTranslation.Utility;
    using System.Linq;

    /// <summary>
    /// Reads and rewrites the inherited mcoResponse in place, using the inherited operationType to
    /// choose the path.
    /// </summary>
    internal class MAMcoResponseProcessorForDI : McoResponseProcessor
    {
        public MAMcoResponseProcessorForDI(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        /// <summary>
        /// Returns true for an error; a response with none of the relevant objects is left
        /// untouched and returns false.
        /// </summary>
        public override bool Process(string mcoName)
        {
            // This catalog object is the one whose Value both paths set and then add to the
            // response, so the same instance ends up in mcoResponse.
            Mco mcoMoreAppsEnabled = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).FirstOrDefault(a => a.Name.Equals("MoreAppsEnabled"));
            // Both paths overwrite this on every branch that adds it to the response; the Failed
            // default is only seen if a branch is skipped.
            McoResponseResult responseResult = new McoResponseResult { ResultCode = McoResultCode.Failed, ResultReason = McoResultReason.None };

            bool errorOccurred = false;
            if (operationType == RequestOperationType.Get)
            {
                errorOccurred = ProcessGet(mcoMoreAppsEnabled, responseResult);
            }
            else
            {
                errorOccurred = ProcessSet(mcoMoreAppsEnabled, responseResult);
            }

            if (errorOccurred)
            {
                // The error stays flagged only when this helper returns false for MoreAppsEnabled.
                errorOccurred = !CustomProcessorHelpers.MapNotFoundAndNotSupportedMcoResultCodes(mcoResponse, new System.Collections.Generic.List<string>() { "MoreAppsEnabled" });
            }
            return errorOccurred;
        }

        /// <summary>
        /// Process get operational
        /// </summary>
        private bool ProcessGet(Mco mcoMoreAppsEnabled, McoResponseResult responseResult)
        {
            bool errorOccurred = false;
            // With no match, FirstOrDefault yields a default pair whose Key is null, so a missing
            // object shows up here as null.
            Mco mcoRegistrationState = mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals("RegistrationState")).Key;
            Mco mcoCloudConfigurationSipService = mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals("CloudConfigurationSipService")).Key;

            // If the device answered MoreAppsEnabled directly, only that entry's own result code
            // decides the outcome.
            if (!mcoResponse.McoResponses.Any(a => a.Key.Name.Equals("MoreAppsEnabled")))
            {
                // Neither source object is present, so there is nothing to derive and the response
                // stays as it is.
                if (mcoRegistrationState == null && mcoCloudConfigurationSipService == null)
                {
                    return errorOccurred;
                }

                if (mcoResponse.McoResponses.Where(a => a.Key.Name.Equals("RegistrationState") || a.Key.Name.Equals("CloudConfigurationSipService")).Any(b => b.Value.ResultCode != McoResultCode.Success))
                {
                    // All mco response should be success. Otherwise report error
                    var failedResponseResult = mcoResponse.McoResponses.FirstOrDefault(a => a.Value.ResultCode != McoResultCode.Success);
                    // The copied code and reason come from the first non-success entry anywhere in
                    // the response, not only from the two source objects.
                    responseResult.ResultCode = failedResponseResult.Value.ResultCode;
                    responseResult.ResultReason = failedResponseResult.Value.ResultReason;
                    MAMcoResponseProcessorForDI.Log.Error("Mco validation failed for response object");
                    errorOccurred = true;
                }
                else
                {
                    // For example, RegistrationState "registering" with
                    // CloudConfigurationSipService "enabled" yields "disabled", as does a single
                    // present source whose result is success.
                    if (mcoRegistrationState != null && mcoCloudConfigurationSipService != null && mcoRegistrationState.Value.ToString().Equals("registered") && mcoCloudConfigurationSipService.Value.ToString().Equals("enabled"))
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

                // When one source is missing, its null Key is part of this list.
                mcoResponse.RemoveMcoResponses(new System.Collections.Generic.List<Mco>() { mcoRegistrationState, mcoCloudConfigurationSipService });
                // The two source entries are replaced by a single MoreAppsEnabled entry that
                // carries the combined result.
                mcoResponse.AddMcoResponse(mcoMoreAppsEnabled, responseResult);
            }
            else
            {
                // The Any check above guarantees that this entry exists, so its Value can be read
                // directly.
                errorOccurred = !(mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals("MoreAppsEnabled")).Value.ResultCode == McoResultCode.Success);
            }

            return errorOccurred;
        }

        /// <summary>
        /// Process set operational
        /// </summary>
        private bool ProcessSet(Mco mcoMoreAppsEnabled, McoResponseResult responseResult)
        {
            bool errorOccurred = false;

            if (!mcoResponse.McoResponses.Any(a => a.Key.Name.Equals("MoreAppsEnabled")))
            {
                // If none of these four objects came back, the response is left unchanged and no
                // error is reported.
                if (mcoResponse.McoResponses.Any(a => a.Key.Name.Equals("OptIn") || a.Key.Name.Equals("AllowedServicesSipService") || a.Key.Name.Equals("CloudConfigurationSipService") || a.Key.Name.Equals("RegistrationState")))
                {
                    // RegistrationState is left out here because a failed verify on it can still
                    // count as success; it is judged further down.
                    var failedResponseResult = mcoResponse.McoResponses.Where(a =>
                                                    a.Key.Name.Equals("OptIn") ||
                                                    a.Key.Name.Equals("AllowedServicesSipService") ||
                                                    a.Key.Name.Equals("CloudConfigurationSipService")).FirstOrDefault(a => a.Value.ResultCode != McoResultCode.Success);

                    // When no entry failed, FirstOrDefault returns a default pair and its Value is
                    // null.
                    if (failedResponseResult.Value != null)
                    {
                        // All required response from DI should be success to proceed further
                        responseResult.ResultCode = failedResponseResult.Value.ResultCode;
                        responseResult.ResultReason = failedResponseResult.Value.ResultReason;
                        MAMcoResponseProcessorForDI.Log.Error("Mco validation failed for response object");
                        errorOccurred = true;
                    }
                    else
                    {
                        // For the specified ecosystems, set operation is success but the mco response would contain RegistrationState object
                        var mcoRegistrationState = mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals("RegistrationState"));
                        // The default pair has a null Key when RegistrationState was not returned,
                        // which leads to the disabled branch.
                        if (mcoRegistrationState.Key != null)
                        {
                            // For example, ResultReason SetVerifyFailed together with the value
                            // "registering" or "registered" is treated as success and gives
                            // "enabled", whatever the ResultCode is.
                            if (mcoRegistrationState.Value.ResultReason == McoResultReason.SetVerifyFailed
                                && (mcoRegistrationState.Key.Value.Equals("registering") || mcoRegistrationState.Key.Value.Equals("registered")))
                            {
                                // This is success scenario. Other failure scenario to be validated further.
                                responseResult.ResultCode = McoResultCode.Success;
                                responseResult.ResultReason = McoResultReason.None;
                                mcoMoreAppsEnabled.Value = "enabled";
                            }
                            else
                            {
                                // Any other non-success RegistrationState fails the set; a success
                                // result with any value gives "enabled".
                                failedResponseResult = mcoResponse.McoResponses.Where(a => a.Key.Name.Equals("RegistrationState")).FirstOrDefault(a => a.Value.ResultCode != McoResultCode.Success);
                                if (failedResponseResult.Value != null)
                                {
                                    // All required response from DI should be success to proceed further
                                    responseResult.ResultCode = failedResponseResult.Value.ResultCode;
                                    responseResult.ResultReason = failedResponseResult.Value.ResultReason;
                                    MAMcoResponseProcessorForDI.Log.Error("Mco validation failed for response object");
                                    errorOccurred = true;
                                }
                                else
                                {
                                    responseResult.ResultCode = McoResultCode.Success;
                                    responseResult.ResultReason = McoResultReason.None;
                                    mcoMoreAppsEnabled.Value = "enabled";
                                }
                            }
                        }
                        else
                        {
                            // If no error for required mco response, report more apps as disabled
                            responseResult.ResultCode = McoResultCode.Success;
                            responseResult.ResultReason = McoResultReason.None;
                            mcoMoreAppsEnabled.Value = "disabled";
                        }
                    }

                    // All four source entries are removed whatever the outcome; missing ones add
                    // null keys to the list.
                    mcoResponse.RemoveMcoResponses(new System.Collections.Generic.List<Mco>()
                    {
                        mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals("OptIn")).Key,
                        mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals("AllowedServicesSipService")).Key,
                        mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals("CloudConfigurationSipService")).Key,
                        mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals("RegistrationState")).Key
                    });
                    // This entry is added on both success and failure, so the caller always sees
                    // MoreAppsEnabled carrying either success or the copied failure code.
                    mcoResponse.AddMcoResponse(mcoMoreAppsEnabled, responseResult);
                }
            }
            else
            {
                // The Any check above guarantees that this entry exists before its result code is
                // read.
                errorOccurred = !(mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals("MoreAppsEnabled")).Value.ResultCode == McoResultCode.Success);
            }

            return errorOccurred;
        }

        /// <summary>
        /// Both paths write to this shared static logger when validation fails.
        /// </summary>
        protected static readonly EapNetworkLib.IEapLogger Log = EapNetworkLib.EapLog.McoTranslationLog;
    }
}
