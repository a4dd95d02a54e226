using System;
using System.Net;
using System.IO;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Common
{
    /// <summary>
    /// An Interface IHttpWebResponseWrapper
    /// </summary>
    public interface IHttpWebResponseWrapper
    {
        /// <summary>
        /// Response's StatusCode
        /// </summary>
        HttpStatusCode StatusCode { get; }

        /// <summary>
        /// Response's ContentEncoding
        /// </summary>
        string ContentEncoding { get; }

        /// <summary>
        /// Response's ContentLength
        /// </summary>
        long ContentLength { get; }

        /// <summary>
        /// Response's Headers
        /// </summary>
        WebHeaderCollection Headers { get; }

        /// <summary>
        /// Response's ProtocolVersion
        /// </summary>
        Version ProtocolVersion { get; }
                
        /// <summary>
        /// Response's StatusDescription
        /// </summary>
        string StatusDescription { get; }

        /// <summary>
        /// Get's a stream to access data returned from response
        /// </summary>
        /// <returns></returns>
        Stream GetResponseStream();

        /// <summary>
        /// close the http response
        /// </summary>
        void Close();        
    }
}
