/*
 * Helper steps for polling work processors. They load the device for overdue work, build a device
 * request, and submit it with correlation data and cancellation. They also decide from a response
 * whether to retry and handle the response afterwards.
 */
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Plugins;
using IXVEVO.Ralvidor.Connector.Ext.Persist;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Connector.Ext.Poller
{
    public interface IPollingWorkProcessorUtility
    {
        Task<DeviceResponse> SubmitAsync(PollingDeviceRequest request, DSDevice dsDevice, Dictionary<string, string> correlationData, CancellationToken cancelToken);

        Task<bool> ShouldRetryWork(DeviceResponse response, OverdueDevicePollingWork work);

        Task<DSDeviceResponseResult> GetDeviceAsync(OverdueDevicePollingWork overdueWork, CancellationToken cancelToken);

        PollingDeviceRequest CreateDeviceRequest(OverdueDevicePollingWork item, DSDevice dsDevice);

        Task ProcessDeviceResponse(OverdueDevicePollingWork overdueWork, DeviceResponse response);
    }
}
