using System;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Common
{
    /// <summary>
    /// An Interface to define the factory for create an IHttpWebRequest
    /// </summary>
    public interface IHttpWebRequestFactory
    {
        /// <summary>
        /// Interface to create a IHttpWebRequestWrapper
        /// </summary>
        /// <param name="uri">Uri of the request</param>
        /// <returns>IHTTPWebReuqstWrapper implemented object</returns>
        IHttpWebRequestWrapper CreateRequest(Uri uri);
    }
}
