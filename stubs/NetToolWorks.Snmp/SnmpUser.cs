// Stand-in for NetToolWorks.Snmp: a USM user with its passwords and protocols.
namespace NetToolWorks.Snmp
{
    /// <summary>
    /// A USM user.
    /// </summary>
    public class SnmpUser
    {
        public SnmpUser(string username) : this(username, null, null, SnmpAuthenticationAlgorithm.noAuth, SnmpPrivacyAlgorithm.None)
        {
        }

        public SnmpUser(string username, string authenticationPassword, string privacyPassword, SnmpAuthenticationAlgorithm authenticationAlgorithm, SnmpPrivacyAlgorithm privacyAlgorithm)
        {
            this.Username = username;
            this.AuthenticationPassword = authenticationPassword;
            this.PrivacyPassword = privacyPassword;
            this.AuthenticationAlgorithm = authenticationAlgorithm;
            this.PrivacyAlgorithm = privacyAlgorithm;
        }

        public string Username { get; set; }

        public string AuthenticationPassword { get; set; }

        public string PrivacyPassword { get; set; }

        public SnmpAuthenticationAlgorithm AuthenticationAlgorithm { get; set; }

        public SnmpPrivacyAlgorithm PrivacyAlgorithm { get; set; }
    }
}
