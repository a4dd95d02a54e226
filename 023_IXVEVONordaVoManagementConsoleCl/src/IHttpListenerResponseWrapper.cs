using System;
using System.Net;
using System.IO;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Common
{
    /// <summary>
    /// Encapsulation for .net's build-in HttpListenerResponse class  
    /// </summary>
    public interface IHttpListenerResponseWrapper
    {
        /// <summary>
        /// Response's Header
        /// </summary>
        WebHeaderCollection Headers { get; }
        /// <summary>
        ///  Response's ContentLength64
        /// </summary>
        long ContentLength64 { get; set; }
        /// <summary>
        /// Response's StatusCode
        /// </summary>
        int StatusCode { get; set; }
        /// <summary>
        /// Response's StatusDescription
        /// </summary>
        string StatusDescription { get; set; }
        /// <summary>
        /// Response's OutputStream
        /// </summary>
        Stream OutputStream { get; }
        /// <summary>
        /// Response's ProtocolVersion
        /// </summary>
        Version ProtocolVersion { get; set; }
    }
}
