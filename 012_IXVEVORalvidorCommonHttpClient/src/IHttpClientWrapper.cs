namespace IXVEVO.Ralvidor.Common.HttpClient
{
    using System;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading.Tasks;

    /// <summary>
    ///     Interface for the HttpClient.
    /// </summary>
    public interface IHttpClientWrapper
    {
        /// <summary>
        ///     Posts an async.
        /// </summary>
        /// <param name="uri">URI of the <see cref="Uri" />.</param>
        /// <param name="httpContent">Content of the HTTP.</param>
        /// <returns>An asynchronous result that yields an IHttpClientResponse.</returns>
        Task<IHttpClientResponse> PostAsync(Uri uri, HttpContent httpContent);

        /// <summary>
        ///     Gets an async.
        /// </summary>
        /// <param name="uri">URI of the <see cref="Uri" />.</param>
        /// <returns>An asynchronous result that yields an IHttpClientResponse.</returns>
        Task<IHttpClientResponse> GetAsync(Uri uri);

        /// <summary>
        ///     Sends an asynchronous.
        /// </summary>
        /// <param name="httpRequestMessage">Message describing the HTTP request.</param>
        /// <returns>An asynchronous result that yields an IHttpClientResponse.</returns>
        Task<IHttpClientResponse> SendAsync(HttpRequestMessage httpRequestMessage);
    }
}
