/*
 * Holds a user name and password and turns them into an HTTP Basic Authorization header value.
 */
using System;
using System.Net.Http.Headers;
using System.Text;

namespace EapNetworkLib
{
    public class HttpBasicAuthCredentials
    {
        private HttpBasicAuthCredentials()
        {
        }

        public string UserName { get; private set; }

        public string Password { get; private set; }

        /// <summary>
        /// The value is the Base64 of UTF-8 "user:password"; user "a" with a null password becomes
        /// "a:" and then "YTo=".
        /// </summary>
        public AuthenticationHeaderValue ToAuthorizationHeader()
        {
            return new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(UserName + ":" + Password)));
        }

        /// <summary>
        /// A null user name yields no credentials at all, while a null password is kept as an empty
        /// string.
        /// </summary>
        public static HttpBasicAuthCredentials Create(string userName, string password)
        {
            if (userName == null)
            {
                return null;
            }

            return new HttpBasicAuthCredentials
                   {
                       Password = password ?? "",
                       UserName = userName
                   };
        }
    }
}
