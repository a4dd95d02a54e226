/*
 * Plain property bags for connector state and registration exchanges, with no logic.
 * RegistrationRequest carries the same registration, proxy, contact and connector fields as
 * RegistrationRequestResult, and the response, callback and key types each hold a single value or
 * a path and port pair.
 */
namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
    public class ConnectorState
    {
        public string Status { get; set; }
        public string Version { get; set; }
    }

    public class RegistrationRequest
    {
        public string RegistrationKey { get; set; }
        public string IsvApiKey { get; set; }

        public bool UseProxy { get; set; }
        public string ProxyHost { get; set; }
        /// <summary>
        /// Nullable, so a missing proxy port is distinct from 0.
        /// </summary>
        public int? ProxyPort { get; set; }
        public bool UseProxyCredentials { get; set; }
        public string ProxyUserName { get; set; }
        public System.Security.SecureString ProxyPassword { get; set; }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Notes { get; set; }

        public string ConnectorId { get; set; }
        public string ConnectorGUID { get; set; }
    }

    public class RegistrationResponse
    {
        public string ApiKey { get; set; }
    }

    public class CredentialsCallback
    {
        public string Path { get; set; }
        /// <summary>
        /// Not nullable: a port that was never set reads as 0.
        /// </summary>
        public int Port { get; set; }
    }

    public class RegKeyResponse
    {
        public string Value { get; set; }
    }

    class JAMRegistrationStatus
    {
    }
}
