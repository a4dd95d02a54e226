using System;
using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.JamServices.Libraries.Wpp
{
    /// <summary>
    /// The JamServices calls the Wpp client and its entity cache make.
    /// </summary>
    internal interface IJamServicesClient
    {
        Task<WppAccessToken> AcquireAccessTokenAsync(IWppAuthSettings authSettings, CancellationToken cancellationToken);

        Task<string> GetCloudIdAsync(string uuid, IWppAuthSettings authSettings, CancellationToken cancellationToken);

        Task<string> RegisterDeviceAsync(string idPostcard, IWppAuthSettings authSettings, CancellationToken cancellationToken);

        Task<Uri> GetEntityUriAsync(string entityType, string cloudId, IWppAuthSettings authSettings, CancellationToken cancellationToken);

        Task<EntityUriResponse> GetEntityUriResponseAsync(string entityType, string cloudId, IWppAuthSettings authSettings, CancellationToken cancellationToken);
    }
}
