using MelteRo;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using DeviceRequest = IXVEVO.Ralvidor.Common.Api.Proxy.DeviceRequest;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    /// <summary>
    /// Builds MelteRo types from the common proxy types. Both libraries define
    /// DeviceCredentials, so each use is written with its namespace.
    /// </summary>
    public interface IEapDeviceUtility
    {
        /// <summary>
        /// This method creates EAP device access instance
        /// </summary>
        /// <param name="request">The common device request</param>
        /// <returns>EAP DeviceAccess</returns>
        DeviceAccess CreateDeviceAccess(DeviceRequest request);

        /// <summary>
        /// This method creates EAP device access instance with device credentials
        /// </summary>
        /// <param name="request">The common device request</param>
        /// <param name="credentials">The credentials to be stamped in the EAP DeviceAccess</param>
        /// <returns>EAP DeviceAccess</returns>
        DeviceAccess CreateDeviceAccess(DeviceRequest request, IXVEVO.Ralvidor.Common.Api.Proxy.DeviceCredentials credentials);

        /// <summary>
        /// This method creates credentials for EAP.
        /// </summary>
        /// <param name="commonCredentials">Credential to submit to device.</param>
        /// <returns>EAP credentials</returns>
        MelteRo.DeviceCredentials CreateCredentials(IXVEVO.Ralvidor.Common.Api.Proxy.DeviceCredentials commonCredentials);
    }
}
