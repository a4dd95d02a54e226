namespace IXVEVO.Ralvidor.Connector.Base
{
    using System;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Used to call Jam Services for monitoring.
    /// </summary>
    public interface IMonitorHttpClient
    {
        /// <summary>
        /// Requests CloudProxy Uri to Long hold Custom message to get monitoring data
        /// </summary>
        /// <param name="destination">The cloud proxy Uri</param>
        /// <param name="content">The JSON payload</param>
        /// <param name="token">cancellation token</param>
        /// <returns>The json response if successful</returns>
        Task<HttpResponseMessage> Post(Uri destination, HttpContent content, CancellationToken token);
    }
}
