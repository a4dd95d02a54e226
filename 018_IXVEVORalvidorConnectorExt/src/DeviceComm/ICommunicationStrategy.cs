using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Connector.Ext.Persist;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    /// <summary>
    /// One way of reaching a device. ICommunicationStrategyFactory picks it per device.
    /// </summary>
    public interface ICommunicationStrategy
    {
        /// <summary>
        /// Executes the strategy to perform a device communication
        /// </summary>
        /// <param name="request"></param>
        /// <param name="dsDevice"></param>
        /// <param name="ocvStatus"></param>
        /// <param name="cancelToken"></param>
        /// <param name="performDeviceVerification"></param>
        /// <returns></returns>
        Task<InternalDeviceResponse> Execute(DeviceRequest request, DSDevice dsDevice, OcvStatus ocvStatus, System.Threading.CancellationToken cancelToken, bool performDeviceVerification);
    }
}
