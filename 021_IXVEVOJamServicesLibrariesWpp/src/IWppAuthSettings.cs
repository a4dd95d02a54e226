using System.Net.Http.Headers;

namespace IXVEVO.JamServices.Libraries.Wpp
{
    /// <summary>
    /// Authentication settings sent with JamServices requests.
    /// </summary>
    public interface IWppAuthSettings
    {
        /// <summary>
        /// The Authorization header value for JamServices requests, or null to send none.
        /// </summary>
        AuthenticationHeaderValue HeaderValue { get; }
    }
}
