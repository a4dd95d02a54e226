using System;
using System.Net.Http;
using System.Net.Security;
using System.Net.Http.Headers;
using System.Text;
using System.Security.Cryptography.X509Certificates;

namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics.Http
{
    /// <summary>
    /// Test HTTP client for device diagnostics. Redirects are not followed, so a 3xx comes back to
    /// the caller as the result instead of being chased.
    /// </summary>
    public class HttpTestWebClient : IHttpWebClient
    {
        public async System.Threading.Tasks.Task<System.Net.Http.HttpResponseMessage> GetAsync(string address, string authUser, string authPass)
        {
            using (var handler = new HttpClientHandler() { AllowAutoRedirect = false })
            using (var client = new HttpClient(handler))
            {
                // Basic auth is only sent when a user name is given. A null password becomes
                // empty, so the header encodes "user:".
                if (!string.IsNullOrEmpty(authUser))
                {
                    if (authPass == null)
                    {
                        authPass = "";
                    }
                    client.DefaultRequestHeaders.Authorization = CreateAuthHeader(authUser, authPass);
                }

                var result = await client.GetAsync(address);
                return result;
            }
        }

        public async System.Threading.Tasks.Task<System.Net.Http.HttpResponseMessage> PostAsync(string address, string authUser, string authPass, string contentType, string body)
        {
            // WebRequestHandler is used here while GetAsync uses a plain HttpClientHandler. Both
            // disable redirects. Handler and client are disposed when the call returns.
            using (var handler = new WebRequestHandler())
            {
                handler.AllowAutoRedirect = false;

                using (var client = new HttpClient(handler))
                {
                    if (!string.IsNullOrEmpty(authUser))
                    {
                        if (authPass == null)
                        {
                            authPass = "";
                        }
                        client.DefaultRequestHeaders.Authorization = CreateAuthHeader(authUser, authPass);
                    }
                    // A null body is sent as an empty string, because StringContent needs a
                    // string.
                    if (body == null)
                    {
                        body = "";
                    };
                    StringContent content = null;
                    // Without a content type, StringContent falls back to its own default media
                    // type and encoding.
                    if (!string.IsNullOrEmpty(contentType))
                    {
                        content = new StringContent(body, Encoding.UTF8, contentType);
                    }
                    else
                    {
                        content = new StringContent(body);
                    }

                    var result = await client.PostAsync(address, content);
                    return result;
                }
            }
        }

        /// <summary>
        /// Builds "Basic base64(user:pass)". ASCII encoding turns non-ASCII characters into '?', so
        /// such credentials would be sent wrongly. For example, "a" and "b" become "YTpi".
        /// </summary>
        private static AuthenticationHeaderValue CreateAuthHeader(string authUser, string authPass)
        {
            var byteArray = Encoding.ASCII.GetBytes(string.Format("{0}:{1}", authUser, authPass));
            var headerValue = Convert.ToBase64String(byteArray);
            return new AuthenticationHeaderValue("Basic", headerValue);
        }
    }
}
