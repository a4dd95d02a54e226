namespace IXVEVO.Ralvidor.Connector.Base
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// DirectServicesClient is used to access the direct services.
    /// </summary>
    public interface IDirectServicesClient
    {
        /// <summary>
        /// Make an async call into Direct Services
        /// </summary>
        /// <typeparam name="T">Concrete Type of Response</typeparam>
        /// <param name="subpath">Subpath to traverse</param>
        /// <returns>returns the async task</returns>
        Task<T> GetAsync<T>(string subpath);
    }
}
