namespace IXVEVO.Ralvidor.Common.AvatarClient.Clients
{
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Text;
    using System.Threading.Tasks;

    using IXVEVO.Ralvidor.Common.AvatarClient.RestEntities.Connectivity;

    using Newtonsoft.Json;

    /// <summary>
    /// Asks the cloud for an entity's connectivity configuration: posts the entity's profile, or
    /// fetches the current configuration at its "self" link, as JSON.
    /// </summary>
    public class ConnectivityConfigClient : IConnectivityConfigClient
    {
        private readonly HttpClient client;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectivityConfigClient"/> class.
        /// </summary>
        /// <param name="webProxy">The web proxy to reach the cloud through, or null.</param>
        public ConnectivityConfigClient(IWebProxy webProxy)
        {
            this.client = new HttpClient(new HttpClientHandler { Proxy = webProxy, UseProxy = webProxy != null });
        }

        /// <summary>
        /// Posts the entity's profile and returns the configuration the cloud answers with.
        /// </summary>
        public Task<ConnectivityConfig> PostAsync(string authHeaderValue, Uri connectivityUri, ConnectivityProfile configurationRequest)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, connectivityUri)
            {
                Content = new StringContent(JsonConvert.SerializeObject(configurationRequest), Encoding.UTF8, "application/json")
            };
            return this.SendAsync(request, authHeaderValue);
        }

        /// <summary>
        /// Gets the current configuration, telling the cloud the descriptor of the one held.
        /// </summary>
        public Task<ConnectivityConfig> GetAsync(string authHeaderValue, Uri configGetLocation, int descriptor)
        {
            var uri = new UriBuilder(configGetLocation) { Query = "descriptor=" + descriptor }.Uri;
            return this.SendAsync(new HttpRequestMessage(HttpMethod.Get, uri), authHeaderValue);
        }

        /// <summary>
        /// Disposes the HTTP client.
        /// </summary>
        public void Dispose()
        {
            this.client.Dispose();
        }

        private async Task<ConnectivityConfig> SendAsync(HttpRequestMessage request, string authHeaderValue)
        {
            request.Headers.TryAddWithoutValidation("Authorization", authHeaderValue);
            using (request)
            using (var response = await this.client.SendAsync(request))
            {
                response.EnsureSuccessStatusCode();
                return JsonConvert.DeserializeObject<ConnectivityConfig>(await response.Content.ReadAsStringAsync());
            }
        }
    }
}
