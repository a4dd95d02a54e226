/*
 * Property bag holding registration, proxy, contact and connector details, the same fields, one
 * for one, as RegistrationRequest.
 */
namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
    using System.Security;

    public class RegistrationRequestResult
    {
        public string RegistrationKey { get; set; }
        public string IsvApiKey { get; set; }

        public bool UseProxy { get; set; }
        public string ProxyHost { get; set; }
        /// <summary>
        /// Nullable, so "no port" and port 0 stay distinct.
        /// </summary>
        public int? ProxyPort { get; set; }
        public bool UseProxyCredentials { get; set; }
        public string ProxyUserName { get; set; }
        /// <summary>
        /// SecureString keeps the proxy password out of a plain managed string.
        /// </summary>
        public SecureString ProxyPassword { get; set; }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Notes { get; set; }

        public string ConnectorId { get; set; }
        public string ConnectorGUID { get; set; }
    }
}
