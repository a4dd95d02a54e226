/*
 * Runs a whole pipeline as a single step of a parent pipeline. The nested pipeline is built once
 * per step for a transform id. Each execution resets it, seeds it with the parent's last result,
 * binding, device response and global variables, runs it, and copies its outcome back. A
 * non-success result is copied onto the parent's item response, while success returns either the
 * nested or the parent's last result, as chosen at construction. Setting-verification errors are
 * turned into per-item failure reasons before being rethrown.
 */
using EapNetworkLib;
using MelteRo.Pipes;
namespace MelteRo.Steps
{
    internal class PipelineStepPipeline: PipelineStep
    {
        /// <summary>
        /// Built once in the constructor and reused across executions, which is why Execute resets
        /// it both before and after running it.
        /// </summary>
        internal readonly IPipeline NestedPipeline;

        private readonly bool returnResultToParent;
        public PipelineStepPipeline(string xFormId, DeviceAccess access, RequestOptions options, bool returnResult) 
            :this(xFormId, access,options, returnResult, PipelineFactory.Instance)
        { }

        /// <param name="pipelineBuilder">used for unit testing</param>
        public PipelineStepPipeline(string xFormId, DeviceAccess access, RequestOptions options, bool returnResult, IPipelineFactory pipelineBuilder)
        {
            returnResultToParent = returnResult;
            // The request is an EapItem named after the transform id. Its Value is overwritten
            // with the parent's last result on every run.
            ConfigItemRequest request = new ConfigItemRequest(new ConfigItem(xFormId + " (nested pipeline)", ConfigItemType.EapItem));
            NestedPipeline = pipelineBuilder.BuildPipeline(xFormId, access, request, options);
        }

        protected override bool Execute(out object stepResult)
        {
            NestedPipeline.ResetPipeline();
            bool result = false;
            NestedPipeline.ConfigItemRequest.Value = Pipeline.LastResult;

            // This non-standard value is used by McoItem translator for PackageReference
            NestedPipeline.Parameters["PipelineInputValue"] = Pipeline.LastResult;

            // Sharing the parent's binding and device response lets nested steps work on the same
            // device-level state, and ParentItemResponse gives them the parent's item response.
            NestedPipeline.ConfigItemResponse.Binding = Pipeline.ConfigItemResponse.Binding;
            NestedPipeline.ConfigItemResponse.DeviceResponse = Pipeline.ConfigItemResponse.DeviceResponse;
            NestedPipeline.ParentItemResponse = Pipeline.ConfigItemResponse;

            // So that nested operands can share variable values
            NestedPipeline.GlobalVariables = Pipeline.GlobalVariables;

            // Seeding LastResult lets the nested pipeline's first step consume the parent's
            // previous output.
            NestedPipeline.LastResult = Pipeline.LastResult;

            try
            {
                NestedPipeline.Execute();
            }
            catch (EapSettingVerifyException e)
            {
                // Each failing setting carries its item response in Cookie. The setting's Status
                // exception selects the failure reason and which credential response on the device
                // is marked failed.
                foreach (Setting setting in e.SettingsErrorList)
                {
                    ConfigItemResponse configItemResponse = (ConfigItemResponse)setting.Cookie;
                    switch (setting.Status)
                    {
                        case EapUnauthorizedAccessException _:
                            Log.Error($"Setting Verification failed because of an AuthorizationFailure for Item: {configItemResponse.ConfigItemId}");
                            configItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                            configItemResponse.ResultReason = McoTranslation.Message.McoResultReason.HttpAuthorizationFailed;
                            configItemResponse.DeviceResponse.AuthenticationResponses.AdminResponse = CredentialAuthenticationResponse.Failed;
                            break;
                        case EapOAuthAccessException _:
                            Log.Error($"Setting Verification failed because of an OAuth authentication failure for Item: {configItemResponse.ConfigItemId}");
                            configItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                            configItemResponse.ResultReason = McoTranslation.Message.McoResultReason.OAuth;
                            configItemResponse.DeviceResponse.AuthenticationResponses.OAuthResponse = CredentialAuthenticationResponse.Failed;
                            break;
                        default:
                            Log.Warn($"Setting Verification failed for Item: {configItemResponse.ConfigItemId}");
                            configItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                            configItemResponse.ResultReason = McoTranslation.Message.McoResultReason.SetVerifyFailed;
                            if (setting.Status != null)
                            {
                                configItemResponse.ResultDetails.Add($"SetVerificationError", $"Exception type {setting.Status.Message}");
                            }
                            break;
                    }
                }
                // The error count is updated once per exception, not once per setting, and the
                // same exception is rethrown so the parent pipeline still sees it.
                Pipeline.UpdateErrorCount();
                throw;
            }
            finally
            {
                // Runs whether or not Execute threw, so the parent's result and details reflect
                // the nested run on the rethrow path as well.
                if (NestedPipeline.Result != McoTranslation.Message.McoResultCode.Success)
                {
                    Pipeline.ConfigItemResponse.Result = NestedPipeline.Result;
                    Pipeline.ConfigItemResponse.ResultReason = NestedPipeline.ResultReason;
                    stepResult = NestedPipeline.LastResult;
                    // The details are copied here because the throw below skips the copy and reset
                    // at the end of this block.
                    if(NestedPipeline.Result == McoTranslation.Message.McoResultCode.McoNotSupported)
                    {
                        Pipeline.ConfigItemResponse.ResultDetails.Add(NestedPipeline.ConfigItemResponse.ResultDetails);
                        throw new EapItemNotSupportedException();
                    }
                }
                else
                {
                    // Example: parent LastResult "A" and nested LastResult "B". With the flag set
                    // the step yields "B"; without it the step yields "A", and the nested run acts
                    // only through its side effects.
                    if (returnResultToParent)
                    {
                        stepResult = NestedPipeline.LastResult;
                    }
                    else
                    {
                        stepResult = Pipeline.LastResult;
                    }
                    result = true;
                }
                Pipeline.ConfigItemResponse.ResultDetails.Add(NestedPipeline.ConfigItemResponse.ResultDetails);
                // A second reset clears this run's state from the reused nested pipeline before
                // the next execution.
                NestedPipeline.ResetPipeline();
            }
            // Returns false whenever the nested result is not Success, even when no exception was
            // thrown.
            return result;
        }
    }
}
