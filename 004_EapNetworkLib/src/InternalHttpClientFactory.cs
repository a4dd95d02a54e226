/*
 * Chooses an HTTP client implementation for each device address and returns it as an
 * IInternalHttpClient. Addresses that DeviceAddress.IsWppDevice accepts get an InternalWppClient,
 * and all others get an InternalHttpClient. Every InternalHttpClient instance shares one static
 * HttpClient and handler.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using EapNetworkLib.Wpp;

namespace EapNetworkLib
{
    public class InternalHttpClientFactory : IInternalHttpClientFactory
    {
        private InternalHttpClientFactory()
        {
        }

        public static InternalHttpClientFactory Instance { get; } = new InternalHttpClientFactory();

        public IInternalHttpClient Create(string address, IWebProxy proxy)
        {
            if (DeviceAddress.IsWppDevice(address))
            {
                return new InternalWppClient(proxy);
            }

            return new InternalHttpClient(proxy);
        }

        private class InternalHttpClient : IInternalHttpClient
        {
            private static readonly object HttpClientLock = new object();

            private static HttpClient httpClient;
            private static HttpClientHandler httpClientHandler;

            /// <summary>
            /// Only the first construction builds the shared client, under the lock; later ones
            /// return early, so their proxy argument is not used.
            /// </summary>
            public InternalHttpClient(IWebProxy proxy)
            {
                lock (HttpClientLock)
                {
                    if (httpClient != null)
                    {
                         return;
                    }

                    // Redirects are not followed, so 3xx responses reach the caller; a null proxy
                    // becomes an empty WebProxy.
                    httpClientHandler = new HttpClientHandler
                                        {
                                            PreAuthenticate = true,
                                            AllowAutoRedirect = false,
                                            Proxy = proxy ?? new WebProxy()
                                        };
                    httpClient = new HttpClient(httpClientHandler)
                                 {
                                     Timeout = TimeSpan.FromMinutes(45)
                                 };
                }
            }

            /// <summary>
            /// The handler is static, so every instance sees the same cookie container.
            /// </summary>
            public CookieContainer Cookies
            {
                get
                {
                    return httpClientHandler.CookieContainer;
                }
            }

            /// <summary>
            /// Sends through the same shared client as SendAsync; ConfigureAwait(false) lets the
            /// continuation run without the caller's synchronization context.
            /// </summary>
            public async Task<HttpResponseMessage> GetOtpAsync(HttpRequestMessage request, CancellationToken token)
            {
                return await httpClient.SendAsync(request, token).ConfigureAwait(false);
            }

            public async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken token)
            {
                return await httpClient.SendAsync(request, token).ConfigureAwait(false);
            }
        }
    }
}
