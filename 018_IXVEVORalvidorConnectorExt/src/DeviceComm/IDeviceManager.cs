using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Connector.Ext.Persist;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    /// <summary>
    /// Responsible for performing work for a device - interfaces with EAPLib
    /// </summary>
    public interface IDeviceManager
    {
        /// <summary>
        /// Performs work on the device using EAP.
        /// </summary>
        /// <param name="request">The device request.</param>
        /// <param name="ocvStatus">The device's OCV Status</param>
        /// <param name="dsDevice">The device record from DM based on the request, with a URI</param>
        /// <param name="cancelToken">Cancellation token</param>
        /// <returns>An Internal Device response.</returns>
        Task<InternalDeviceResponse> SubmitAsync(DeviceRequest request, OcvStatus ocvStatus, DSDevice dsDevice, CancellationToken cancelToken);

        /// <summary>
        /// Performs work on the device using EAP; allows explicit turning off of device verification (used for cloud verification)
        /// </summary>
        /// <param name="request"></param>
        /// <param name="ocvStatus"></param>
        /// <param name="dsDevice"></param>
        /// <param name="performDeviceVerification"></param>
        /// <param name="cancelToken"></param>
        /// <returns>An Internal Device response.</returns>
        Task<InternalDeviceResponse> SubmitAsync(DeviceRequest request, OcvStatus ocvStatus, DSDevice dsDevice, bool performDeviceVerification, CancellationToken cancelToken);
    }
}
