using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;
using IXVEVO.Ralvidor.Connector.Ext.DeviceComm;

namespace IXVEVO.Ralvidor.Connector.Ext.SmartUX
{
    /// <summary>
    /// Handles Smart UX work: the printer's Smart UX config items (solutions list, solution install, link platform
    /// setting) are run on the device through the device work executor, and the device response is posted.
    /// </summary>
    public class SmartUXWorkHandler : WorkHandler<DeviceRequest, DeviceResponse>
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("SmartUXWorkHandler", typeof(SmartUXWorkHandler));
        private readonly IDeviceWorkExecutor deviceWorkExecutor;
        private readonly ICloudProxyData cloudProxyData;

        public SmartUXWorkHandler(IWorkResultResponder workResultResponder, IDeviceWorkExecutor deviceWorkExecutor, ICloudProxyData cloudProxyData)
            : base(workResultResponder)
        {
            Guard.ArgumentNotNull(deviceWorkExecutor, "deviceWorkExecutor");
            Guard.ArgumentNotNull(cloudProxyData, "cloudProxyData");
            this.deviceWorkExecutor = deviceWorkExecutor;
            this.cloudProxyData = cloudProxyData;
        }

        public override WorkType WorkType => WorkType.SmartUX;

        protected override async Task HandleAsync(IDictionary<string, string> correlationData, DeviceRequest request, CancellationToken cancelToken)
        {
            Guard.ArgumentNotNull(request, "request");
            var response = await this.deviceWorkExecutor.PerformDeviceWorkAsync(request, cancelToken);
            Tracer.InfoMsg("SmartUX work for device={0} result={1} reason={2}", null, response?.GetDeviceId(), response?.State?.Result, response?.State?.Reason);
            this.PostResult(correlationData, response?.CreateIPAddressSuppressedResponse(this.cloudProxyData.IPAddressIsNotExposed));
        }
    }
}
