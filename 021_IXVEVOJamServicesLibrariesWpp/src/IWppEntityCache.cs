using System;
using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.JamServices.Libraries.Wpp
{
    /// <summary>
    /// Entity addresses of devices (databridge, DeviceStatus, OtpServiceKey ...) looked up in JamServices and kept
    /// for WppEntityCacheTimeout.
    /// </summary>
    internal interface IWppEntityCache
    {
        /// <summary>
        /// The entity's address, or null when JamServices has none.
        /// </summary>
        Task<Uri> GetWppUriAsync(string entityType, string cloudId, WppRequestData requestData, IWppAuthSettings authSettings, CancellationToken cancellationToken);

        Task<EntityUriResponse> GetWppUriResponseAsync(string entityType, string cloudId, WppRequestData requestData, IWppAuthSettings authSettings, CancellationToken cancellationToken);
    }
}
