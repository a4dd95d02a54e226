namespace IXVEVO.Ralvidor.Common.HttpClient
{
    using System.Net;
    using System.Net.Http;

    /// <summary>
    ///     Interface for HttpClient result.
    /// </summary>
    public interface IHttpClientResponse
    {
        /// <summary>
        ///     Gets the response content.
        /// </summary>
        /// <returns>The response content.</returns>
        byte[] GetResponseContent();

        /// <summary>
        ///     Gets a value indicating whether success.
        /// </summary>
        bool Success { get; }

        /// <summary>
        ///     Gets or sets the status code.
        /// </summary>
        HttpStatusCode StatusCode { get; set; }
    }
}
