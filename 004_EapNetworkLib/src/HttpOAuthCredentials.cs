/*
 * Holds a bearer token and produces an Authorization header with the Bearer scheme.
 */
using System.Net.Http.Headers;

namespace EapNetworkLib
{
    public class HttpOAuthCredentials
    {
        private HttpOAuthCredentials()
        {
        }


        public string Token { get; private set; }

        public AuthenticationHeaderValue ToAuthorizationHeader()
        {
            return new AuthenticationHeaderValue("Bearer", Token);
        }

        /// <summary>
        /// Returns null for a null token, so callers can check which kind of credential is present.
        /// </summary>
        public static HttpOAuthCredentials Create(string token)
        {
            if (token == null)
            {
                return null;
            }

            return new HttpOAuthCredentials
                   {
                       Token = token
                   };
        }
    }
}
