using System;
using System.Net;
using System.IO;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Common
{
    /// <summary>
    /// IHttpWebRequestWrapper Interface
    /// </summary>
    public interface IHttpWebRequestWrapper
    {
        /// <summary>
        /// get the uri
        /// </summary>
        Uri Uri{ get; }

        /// <summary>
        /// Accept header from request
        /// </summary>
        string Accept { get; set; }

        /// <summary>
        /// Method of the HttpRequest
        /// </summary>
        string Method { get; set; }

        /// <summary>
        /// Proxy of the HttpRequest
        /// </summary>
        IWebProxy Proxy { get; set; }

        /// <summary>
        /// Header of the HttpRequest
        /// </summary>
        WebHeaderCollection Headers { get; }

        /// <summary>
        /// Get or Set the data's length of request's body
        /// </summary>
        long ContentLength { get; set; }

        /// <summary>
        /// Get or Set the MIME content type of request's body
        /// </summary>
        string ContentType { get; set; }

        /// <summary>
        /// Get or Set the User-Agent header value
        /// </summary>
        string UserAgent { get; set; }

        /// <summary>
        /// When set, the request sends "Expect: 100-continue" and waits for the server before
        /// sending the body. See HttpConstants.ExpectHeader100ContinueValue.
        /// </summary>
        bool Expect100Continue { get; set; }

        /// <summary>
        /// Get the request
        /// </summary>
        HttpWebRequest Request { get; set; }

        /// <summary>
        /// Get the stream consisting of request's body
        /// </summary>
        /// <returns></returns>
        Stream GetRequestStream();

        /// <summary>
        /// Get the response of a request
        /// </summary>
        /// <returns></returns>
        IHttpWebResponseWrapper GetResponse();
    }
}
