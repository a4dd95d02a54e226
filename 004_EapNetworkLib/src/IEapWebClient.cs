using System.Net;

namespace EapNetworkLib
{
    using System.Net.Http;

    /// <summary>
	/// Defines the methods for synchronous and asynchronous operations of HTTP messages containing string or byte data.
	/// </summary>
    public interface IEapWebClient
    {
        /// <summary>
        /// Contains the cookies associated with the client.
        /// </summary>
        CookieContainer Cookies { get; }

	    /// <summary>
	    /// Downloads the data (of large response) from the URI of a HTTP request into a byte[].
	    /// </summary>
	    /// <param name="request">The request to download from.</param>
	    /// <returns>The response in byte[] format.</returns>
		EapHttpResponseMessage<byte[]> DownloadData(EapHttpRequestMessage request);

        /// <summary>
        /// Downloads the string from the URI of a HTTP request.
        /// </summary>
        /// <param name="request">The request to download from.</param> 
        /// <returns>The response in string format.</returns>
        EapHttpResponseMessage<string> DownloadString(EapHttpRequestMessage request);

        /// <summary>
        /// Uploads the content from the URI of a HTTP request into a byte[].
        /// </summary>
        /// <param name="request">The request to upload.</param>
        /// <returns>The response in byte[] format.</returns>
        EapHttpResponseMessage<byte[]> UploadData(EapHttpRequestMessage request);

        /// <summary>
        /// Uploads the content from the URI of a HTTP request into a string.
        /// </summary>
        /// <param name="request">The request to upload.</param>
        /// <returns>The response in string format.</returns>
        EapHttpResponseMessage<string> UploadString(EapHttpRequestMessage request);

        /// <summary>
        /// Calls the OTP Service to retrieve the value.
        /// </summary>
        /// <param name="requestMessage">The request to get OTP Service Value.</param>
        /// <returns>The response in OTP Service value.</returns>
        EapHttpResponseMessage<string> CallOtpServiceKey(EapHttpRequestMessage requestMessage);
    }
}
