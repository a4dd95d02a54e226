using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Connector.Ext.Persist;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    /// <summary>
    /// Its parameters and return type match ICommunicationStrategy.Execute.
    /// </summary>
    public interface ICommunicationHelper
    {
        /// <summary>
        /// Submits a request to EAP with various required information
        /// </summary>
        /// <param name="request"></param>
        /// <param name="dsDevice"></param>
        /// <param name="ocvStatus"></param>
        /// <param name="cancelToken"></param>
        /// <param name="performDeviceVerification"></param>
        /// <returns></returns>
        Task<InternalDeviceResponse> EapSubmitAsync(DeviceRequest request, DSDevice dsDevice, OcvStatus ocvStatus, System.Threading.CancellationToken cancelToken, bool performDeviceVerification);
    }
}
