using System.Net.Http.Headers;

namespace IXVEVO.JamServices.Libraries.Wpp
{
    /// <summary>
    /// A class that holds authentication settings to be included with JWT requests.
    /// </summary>
    internal class WppAuthSettings : IWppAuthSettings
    {
        /// <summary>
        /// The <see cref="AuthenticationHeaderValue"/> that is appended with JWT authentication requests.
        /// </summary>
        public AuthenticationHeaderValue HeaderValue { get; set;  }
    }
}
