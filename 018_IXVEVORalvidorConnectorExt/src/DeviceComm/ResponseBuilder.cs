/*
 * Converts a completed MCO device response into the connector's response, using the stored request
 * context and the MCO request's operation type.
 */
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using McoTranslation.Message;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    class ResponseBuilder
    {
        private readonly McoDeviceResponse mcoResponse;
        private readonly EapDeviceRequestTaskContext context;

        public ResponseBuilder(McoDeviceResponse response, EapDeviceRequestTaskContext context)
        {
            this.mcoResponse = response;
            this.context = context;
        }

        public InternalDeviceResponse Build()
        {
            // Without a context or its MCO request there is no operation type, so null is returned
            // instead of a response.
            if (this.context == null || this.context.McoDeviceRequest == null)
            {
                return null;
            }

            var requestOperationType = this.context.McoDeviceRequest.RequestOperationType;

            var deviceResponse = DeviceResponseBuilder.BuildDeviceResponse(this.mcoResponse, this.context.DeviceRequest, requestOperationType);

            return deviceResponse;
        }
    }
}
