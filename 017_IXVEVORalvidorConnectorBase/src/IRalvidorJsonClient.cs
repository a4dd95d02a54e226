namespace IXVEVO.Ralvidor.Connector.Base
{
    using System.Net.Http;
    using System.Threading.Tasks;

    /// <summary>
    /// Json client used by the cloud proxy to communicate to Ralvidor.
    /// </summary>
    public interface IRalvidorJsonClient : System.IDisposable
    {
        /// <summary>
        /// Get byte array.
        /// </summary>
        /// <param name="subpath">suffix of the url string</param>
        /// <returns>The response byte array task</returns>
        Task<byte[]> GetBytesFromJamApiAsync(string subpath);

        /// <summary>
        /// Put async request to RALVIDOR
        /// </summary>
        /// <typeparam name="T">The type of object we're sending</typeparam>
        /// <param name="subpath">The suffix to add to the URL on the RALVIDOR end</param>
        /// <param name="content">The object we'r sending</param>
        /// <returns>The Response Object</returns>
        Task<HttpResponseMessage> PutAsync<T>(string subpath, T content);

        /// <summary>
        /// Put async request to RALVIDOR
        /// </summary>
        /// <typeparam name="TRequest">The type of object we're sending</typeparam>
        /// <typeparam name="TResponse">The type of response we're going to get</typeparam>
        /// <param name="subpath">The sufffix to add to the URL on the RALVIDOR end</param>
        /// <param name="content">the object we're sending</param>
        /// <returns>The Response Object</returns>
        Task<TResponse> PutAsync<TRequest, TResponse>(string subpath, TRequest content);

        /// <summary>
        /// Get async request to RALVIDOR
        /// </summary>
        /// <typeparam name="T">Concrete Type of Response</typeparam>
        /// <param name="subpath">suffix of the url string</param>
        /// <returns>The GET Response Object</returns>
        Task<T> GetAsync<T>(string subpath);
        
        /// <summary>
        /// Post async request to RALVIDOR
        /// </summary>
        /// <typeparam name="T">The type of object we're sending</typeparam>
        /// <param name="subpath">The suffix to add to the URL on the RALVIDOR end</param>
        /// <param name="content">The object we're sending</param>
        /// <returns>The Response Object.</returns>
        Task<HttpResponseMessage> PostAsync<T>(string subpath, T content);

        /// <summary>
        /// Post async request to RALVIDOR
        /// </summary>
        /// <typeparam name="TRequest">The type of object we're sending</typeparam>
        /// <typeparam name="TResponse">The type of response we're going to get</typeparam>
        /// <param name="subpath">The sufffix to add to the URL on the RALVIDOR end</param>
        /// <param name="content">the object we're sending</param>
        /// <returns>The Response Object</returns>
        Task<TResponse> PostAsync<TRequest, TResponse>(string subpath, TRequest content);
    }
}
