using System.Net.Security;
using System.Security.Authentication;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics.Http
{
    /// <summary>
    /// The task carries no result, so a failed handshake can only show as a faulted task, an
    /// exception, or through the certificate callback.
    /// </summary>
    public interface ISslValidation
    {
        /// <summary>
        /// Validate the ssl port in the url can handshake for the protocol.
        /// </summary>
        /// <param name="address">The device url with ssl port e.g https://203.0.113.4:443</param>
        /// <param name="protocol">The supported ssl protocol.</param>
        /// <param name="timeout">Connect timeout in ms.</param>
        /// <param name="callback">Callback method to validate the server certificate.</param>
        /// <returns>Task indicating the validation is complete.</returns>
        Task ValidateAsync(string address, SslProtocols protocol, int timeout, RemoteCertificateValidationCallback callback);
    }
}
