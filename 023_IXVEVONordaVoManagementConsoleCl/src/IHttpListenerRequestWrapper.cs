using System;
using System.Net;
using System.Collections.Specialized;
using System.IO;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Common
{
    /// <summary>
    /// Encapsulation for .net's build-in HttpListenerRequest class  
    /// </summary>
    public interface IHttpListenerRequestWrapper
    {
        /// <summary>
        /// Settable, unlike the other members, so a wrapper can rewrite the request target.
        /// </summary>
        Uri Url { get; set; }
        /// <summary>
        /// Request's Header
        /// </summary>
        NameValueCollection Headers { get; }
        /// <summary>
        ///  Request's ContentLength64
        /// </summary>
        long ContentLength64 { get; }
        /// <summary>
        /// Request's Method
        /// </summary>
        string HttpMethod { get; }
        /// <summary>
        /// Request's InputStream
        /// </summary>
        Stream InputStream { get; }
        /// <summary>
        /// Request's ProtocolVersion
        /// </summary>
        Version ProtocolVersion { get; }
    }
}
