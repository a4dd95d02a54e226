namespace IXVEVO.Ralvidor.Connector.Base
{
    using System;
    using System.Net;
    using IXVEVO.Ralvidor.Common.Http;

    /// <summary>
    /// HttpWebRequestFactory is a generator for IHttpWebRequestWrapper objects.
    /// </summary>
    public interface IHttpWebRequestFactory
    {
        /// <summary>
        /// Create an HttpWebRequestWrapper
        /// </summary>
        /// <param name="uri">The URI to make the request against</param>
        /// <returns>an IHttpWebRequestWrapper</returns>
        IHttpWebRequestWrapper CreateRequest(Uri uri);

        /// <summary>
        /// Create an HttpWebRequestWrapper
        /// </summary>
        /// <param name="httpWebRequest">The underlying request</param>
        /// <returns>An IHttpWebRequestWrapper</returns>
        IHttpWebRequestWrapper CreateRequest(HttpWebRequest httpWebRequest);
    }
}
