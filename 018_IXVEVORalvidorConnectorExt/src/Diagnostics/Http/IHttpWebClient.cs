using IXVEVO.Ralvidor.Common.Api.Proxy;
using System.Net.Http;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics.Http
{
    /// <summary>
    /// Credentials are passed per call as user and password, not held by the client. The POST body
    /// is a string sent with the given content type.
    /// </summary>
    public interface IHttpWebClient
    {
        /// <summary>
        /// Sends an HTTP POST request to the device.
        /// </summary>
        /// <param name="address"></param>
        /// <param name="authUser"></param>
        /// <param name="authPass"></param>
        /// <param name="contentType"></param>
        /// <param name="body"></param>
        /// <returns></returns>
        Task<HttpResponseMessage> PostAsync(string address, string authUser, string authPass, string contentType, string body);

        /// <summary>
        /// Sends an HTTP GET request to the device.
        /// </summary>
        /// <param name="address"></param>
        /// <param name="authUser"></param>
        /// <param name="authPass"></param>
        /// <returns></returns>
        Task<HttpResponseMessage> GetAsync(string address, string authUser, string authPass);
    }
}
