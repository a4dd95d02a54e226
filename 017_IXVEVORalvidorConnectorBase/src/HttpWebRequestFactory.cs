using System;
using IXVEVO.Ralvidor.Common.Http;
using NetHttpWebRequest = System.Net.HttpWebRequest;

namespace IXVEVO.Ralvidor.Connector.Base
{
    /// <summary>
    /// Produces request wrappers so callers can substitute requests in tests.
    /// </summary>
    public class HttpWebRequestFactory : IHttpWebRequestFactory
    {
        public IHttpWebRequestWrapper CreateRequest(Uri uri)
        {
            return new HttpWebRequestWrapper(uri);
        }

        /// <summary>
        /// Wraps an already created request rather than building a new one.
        /// </summary>
        public IHttpWebRequestWrapper CreateRequest(NetHttpWebRequest httpWebRequest)
        {
            return new HttpWebRequestWrapper(httpWebRequest);
        }
    }
}
