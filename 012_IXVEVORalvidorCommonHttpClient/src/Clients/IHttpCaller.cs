namespace IXVEVO.Ralvidor.Common.HttpClient.Clients
{
    using Credentials;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// An interface for invoking HTTP requests.
    /// </summary>
    [SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly", Justification = "False negative, is dependent upon whether there are ever any objects allocated in the descendend's private constructor.")]
    public interface IHttpCaller
    {
        /// <summary>
        /// Calls the http service async.
        /// </summary>
        Task<HttpResult> CallAsync(
            HttpMethod verb,
            Destination destination,
            HttpContent content,
            CancellationToken cancellationToken,
            params Action<HttpRequestMessage>[] requestMods);

        /// <summary>
        /// Calls the http service async. Optionally pass credentials to the call.
        /// </summary>
        Task<HttpResult> CallAsync(
            HttpMethod verb,
            Destination destination,
            ICredentials credentials,
            HttpContent content,
            CancellationToken cancellationToken,
            params Action<HttpRequestMessage>[] requestMods);
    }
}
