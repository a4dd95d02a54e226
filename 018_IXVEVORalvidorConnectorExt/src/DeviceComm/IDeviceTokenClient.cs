/*
 * Gets an OAuth token for a cloud id, cached, refreshed or exchanged as requested.
 */
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    public interface IDeviceTokenClient
    {
        Task<DeviceTokenResponse> GetOAuthTokenAsync(string cloudId, TokenRequestType tokenRequestType);
    }
}
