using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    /// <summary>
    /// This interface abstracts what an EAP device manager must provide to interface with the connector.
    /// 
    /// The implementation allows us to provide an honest mock for testing.
    /// 
    /// </summary>
    public interface IEapDeviceManager
    {
        /// <summary>
        /// Performs the EAP operation based on the request.
        /// If the app code and kr code is zero upgrades the app
        /// if non-zero it sends kr code. 
        /// </summary>
        /// <param name="request">Device request</param>
        /// <param name="performDeviceVerification">A flag to indicate whether to perform device verification</param>
        /// <returns>deviceresponse</returns>
        Task<InternalDeviceResponse> SubmitAsync(InternalDeviceRequest request, bool performDeviceVerification, CancellationToken cancelToken);

        /// <summary>
        /// A separate entry point for credential verification requests, with the same parameters as
        /// SubmitAsync.
        /// </summary>
        Task<InternalDeviceResponse> SubmitCredentialVerificationRequestAsync(InternalDeviceRequest request, bool performDeviceVerification, CancellationToken cancelToken);

    }
}
