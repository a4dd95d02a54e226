namespace EapNetworkLib
{
    using System.Net;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Defines the methods for sending HTTP requests and receiving HTTP responses.
    /// </summary>
    public interface IInternalHttpClient
    {
        /// <summary>
        /// Gets the cookies of this instance.
        /// </summary>
        CookieContainer Cookies { get; }

        /// <summary>
        /// Send a HTTP request as an asynchronous operation.
        /// </summary>
        /// <param name="request">The HTTP request message to send to server.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken token);

        /// <summary>
        /// Send a HTTP request as an asynchronous operation.
        /// </summary>
        /// <param name="request">The HTTP request message to send to server.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        Task<HttpResponseMessage> GetOtpAsync(HttpRequestMessage request, CancellationToken token);
    }
}
