namespace IXVEVO.Ralvidor.Connector.Base
{
    using System.Net.Http;
    using System.Threading.Tasks;

    /// <summary>
    /// JamServicesClient is used to proxy the JAMC and any services accessed through it.
    /// </summary>
    public interface IJamServicesClient
    {
        /// <summary>
        /// Make an async call into Jam Services
        /// </summary>
        /// <typeparam name="T">The type of object to send</typeparam>
        /// <param name="subpath">The suffix to add to the URL on the JAMS end</param>
        /// <param name="content">The object we're sending</param>
        /// <returns>The Response Object</returns>
        Task<HttpResponseMessage> PostJsonAsync<T>(string subpath, T content);

        /// <summary>
        /// Make an async call into Jam Services
        /// </summary>
        /// <typeparam name="T">Concrete Type of Response</typeparam>
        /// <param name="subpath">Subpath to traverse</param>
        /// <returns>returns the async task</returns>
        Task<T> GetAsync<T>(string subpath);

        /// <summary>
        /// Make an async call into Jam Services
        /// </summary>
        /// <param name="subpath">Subpath to traverse</param>
        /// <returns>returns a System.Net.HttpResponseMessage</returns>
        Task<HttpResponseMessage> DeleteAsync(string subpath);

        /// <summary>
        /// Make an async call into Jam Services
        /// </summary>
        /// <param name="subpath">Subpath to traverse</param>
        /// <param name="content">The request content as a json string</param>
        /// <returns>returns a System.Net.HttpResponseMessage</returns>
        Task<HttpResponseMessage> PatchAsync(string subpath, string content);
    }
}
