using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.JamServices.Libraries.Wpp
{
    /// <summary>
    /// Client of JamServices and of the WPP endpoints of cloud-attached devices.
    /// </summary>
    public interface IWppClient
    {
        /// <summary>
        /// Relays an HTTP request to the device with the given cloud id through its databridge.
        /// </summary>
        Task<HttpResponseMessage> SendHttpAsync(string cloudId, HttpRequestMessage request, IWppAuthSettings authSettings, CancellationToken cancellationToken = default(CancellationToken));

        Task<HttpResponseMessage> PingAsync(string cloudId, IWppAuthSettings authSettings, string requestId, CancellationToken cancellationToken);

        Task<HttpResponseMessage> PingAsync(string cloudId, Uri statusUri, WppAccessToken token, string requestId, CancellationToken cancellationToken);

        Task<HttpResponseMessage> GetOtpKeyAsync(string cloudId, IWppAuthSettings authSettings, string requestId, CancellationToken cancellationToken);

        Task<string> GetEntityUriAsync(string entityType, string cloudId, IWppAuthSettings authSettings, string requestId, CancellationToken cancellationToken);

        Task<EntityUriResponse> GetEntityUriResponseAsync(string entityType, string cloudId, IWppAuthSettings authSettings, CancellationToken cancellationToken);

        Task<string> GetWppAccessTokenAsync(IWppAuthSettings authSettings, CancellationToken cancellationToken);

        Task<string> GetCloudIdAsync(string uuid, IWppAuthSettings authSettings, CancellationToken cancellationToken);

        Task<string> RegisterDeviceAsync(string encodedIdPostcard, IWppAuthSettings authSettings, CancellationToken cancellationToken);
    }
}
