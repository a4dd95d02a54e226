/*
 * Refines the failure reason of a set whose verification failed. It acts only when the response is
 * Failed with SetVerifyFailed. In that case it binds the registration-state-reason attribute for
 * reading and runs that binding's pipeline over the device response the request already holds. It
 * then maps the returned text to NetworkError or ProtocolError; any other text leaves the reason
 * as SetVerifyFailed. It returns false only when that binding cannot be made.
 */
using System;
using MelteRo.Binding;
using MelteRo.Metadata;
using MelteRo.Pipes;
using EapNetworkLib;
using static EapNetworkLib.EapLog;
using McoCommonLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;

namespace MelteRo.CustomProcessors
{
    public class MAEapResponseProcessorForDI : EapProcessor
    {
        /// <summary>
        /// Both constants are compared with the pipeline result by exact, case-sensitive string
        /// equality.
        /// </summary>
        private const string NetworkError = "NetworkError";
        private const string ProtocolError = "ProtocolError";

        public MAEapResponseProcessorForDI(
            DeviceInstance deviceInstance,
            DeviceAccess deviceAccess,
            ConfigItemRequest configItemRequest,
            RequestOptions options)
            : base(deviceInstance, deviceAccess, configItemRequest, options)
        {
            this.ConfigItemRequest = configItemRequest;
        }

        public override bool Process(string mcoName)
        {
            if (this.ConfigItemRequest.Response.Result == McoResultCode.Failed && this.ConfigItemRequest.Response.ResultReason == McoResultReason.SetVerifyFailed)
            {
                DatBindResult readBindResult = BindingFactory.Instance.GetConfigItemBinding(this.DeviceInstance, RequestOperationType.Get, "RegistrationStateReasonAttribute");

                if (readBindResult == null || readBindResult.BindStatus != ItemBindStatusType.ItemBindSucceeded)
                {
                    return false;
                }

                var opts = new RequestOptions(this.Options);
                var xpath = PipelineFactory.Instance.BuildInternalPipeline(readBindResult.XFormId, this.DeviceAccess, opts);
                xpath.ConfigItemResponse.Binding = readBindResult;
                // The pipeline works on the device response the failed set already received, with
                // the binding telling it which attribute to read.
                xpath.ConfigItemResponse.DeviceResponse = this.ConfigItemRequest.Response.DeviceResponse;
                string setResult = (string)xpath.Execute();

                // A null or empty result keeps SetVerifyFailed and still returns true.
                if (!string.IsNullOrEmpty(setResult))
                {
                    if (setResult.Equals(NetworkError))
                    {
                        this.ConfigItemRequest.Response.ResultReason = McoResultReason.NetworkError;
                    }
                    else if (setResult.Equals(ProtocolError))
                    {
                        this.ConfigItemRequest.Response.ResultReason = McoResultReason.ProtocolError;
                    }
                }
            }

            return true;
        }
    }
}
