/*
 * Resolves one config item's value inside a pipeline. If the client request already carries the
 * item and the step was built to prefer request values, that value is returned at once. Otherwise
 * the item's Get binding for the device model is looked up, and its transform runs as a nested
 * pipeline step whose outcome becomes this step's outcome. A failed binding logs the error,
 * records it in the result details and reports failure.
 */
using MelteRo.Binding;

namespace MelteRo.Steps
{
    // Example configItemId: ConfigItem_MICROSOFT_NTWKMON_INFO.17
    class PipelineStepConfigItem : PipelineStep
    {
        private DeviceAccess deviceAccess;
        private string configItemId;
        private RequestOptions requestOptions;
        private bool returnResultToParent;
        private bool useRequestValuesIfAvailable;

        public PipelineStepConfigItem(string itemId, DeviceAccess access, RequestOptions options, bool returnResult, bool useRequestValues)
        {
            deviceAccess = access;
            configItemId = itemId;
            requestOptions = options;
            returnResultToParent = returnResult;
            useRequestValuesIfAvailable = useRequestValues;
        }


        protected override bool Execute(out object stepResult)
        {
            ConfigItem requestItem = Pipeline.DeviceResponse.DeviceRequest.ClientRequest.FindConfigItemById(configItemId);
            // Both conditions must hold: an item that is present in the request is ignored unless
            // the flag was set at construction.
            if (requestItem != null && useRequestValuesIfAvailable)
            {
                stepResult = requestItem.Value;
                Log.DebugFormat("ConfigItemReference returning value from ClientRequest: {0}", stepResult);
                return true;
            }

            DeviceInstance modelId = Pipeline.ConfigItemResponse.DeviceResponse.ModelId;
            var bindResult = BindingFactory.Instance.GetConfigItemBinding(modelId, RequestOperationType.Get, configItemId);
            if (bindResult != null && bindResult.BindStatus == ItemBindStatusType.ItemBindSucceeded)
            {

                PipelineStepPipeline nested = new PipelineStepPipeline(bindResult.XFormId, deviceAccess, requestOptions, returnResultToParent);

                // Attaches the nested step to this step's pipeline before it runs, because its
                // Execute reads the parent's LastResult, GlobalVariables and ConfigItemResponse
                // through that pipeline.
                nested.Initialize(Pipeline);
                return nested.ExecuteStep(out stepResult);
            }
            else
            {

                // bindResult can be null here, and the null-conditional then leaves the status
                // blank in the message instead of throwing.
                var errorStr = $"Binding failed for config item: {configItemId}.  BindStatus: {bindResult?.BindStatus}";
                stepResult = errorStr;
                Log.Error(errorStr);
                AddResultDetails(errorStr);
                return false;
            }
        }
    }
}
