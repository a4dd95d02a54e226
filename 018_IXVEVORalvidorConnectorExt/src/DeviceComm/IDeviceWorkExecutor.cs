/*
 * Runs a device request and returns its device response; one overload also takes the device's
 * OcvStatus, and both take a cancellation token.
 */
using System.Threading.Tasks;
using System.Threading;
using IXVEVO.Ralvidor.Common.Api.Proxy;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    public interface IDeviceWorkExecutor
    {
        Task<DeviceResponse> PerformDeviceWorkAsync(DeviceRequest request, CancellationToken cancelToken);
        Task<DeviceResponse> PerformDeviceWorkAsync(DeviceRequest request, OcvStatus ocvStatus, CancellationToken cancelToken);
    }
}
