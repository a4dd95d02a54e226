using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Api.Proxy;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    /// <summary>
    /// Obtains credentials for a third-party (ISV) device
    /// </summary>
    public interface IIsvCredManager
    {
        /// <summary>
        /// Gets the credentials for an ISV device
        /// </summary>
        /// <param name="identifier"></param>
        /// <returns></returns>
        Task<DeviceCredentials> GetDeviceCredentialsAsync(DeviceIdentifier identifier);
    }
}
