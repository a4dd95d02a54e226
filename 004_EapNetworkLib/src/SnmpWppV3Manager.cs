namespace EapNetworkLib
{
    using NetToolWorks.Snmp;
    using NetToolWorks.Snmp.Management;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// WPP-based implementation of a V3-specific <see cref="IEapSnmpProtocolManager"/>
    /// </summary>
    public class SnmpWppV3Manager : SnmpWppManagerBase, IEapSnmpProtocolManager
    {
        /// <summary>
        /// Gets cached information about SNMP agent.
        /// </summary>
        private SnmpUser SnmpUser { get; }

        /// <summary>
        /// IPAddress based cache of SnmpAuthoritiveEngineInformation
        /// </summary>
        private readonly Dictionary<string, EapSnmpEngineInfo> engineInfoCache = new Dictionary<string, EapSnmpEngineInfo>();

        /// <summary>
        /// Current SNMPV3 context
        /// </summary>
        private readonly string snmpV3Context = "Jetdirect";

        /// <summary>
        /// Initializes a new instance of the <see cref="SnmpWppV3Manager" /> class.
        /// </summary>
        /// <param name="username">SNMPv3 USM user unique name</param>
        /// <param name="authenticationPassword">User's pass phrase used to derive authentication keys.</param>
        /// <param name="authenticationAlgorithm">Authentication algorithm that will be used in V3 message.</param>
        /// <param name="privacyPassword">User's pass phrase used to derive privacy keys.</param>
        /// <param name="privacyAlgorithm">Privacy algorithm that will be used in V3 message.</param>
        /// <param name="context">The context.</param>
        /// <param name="oauthToken">The oauth token.</param>
        public SnmpWppV3Manager(string username, string authenticationPassword, SnmpAuthenticationAlgorithm authenticationAlgorithm, string privacyPassword, SnmpPrivacyAlgorithm privacyAlgorithm, SnmpContextInformation context, string oauthToken)
        {
            // The token goes into every HTTP request, including the unauthenticated SNMP
            // discovery.
            this.OAuthToken = oauthToken;
            // The user's passwords are kept here and passed to every Encode and Decode call.
            this.SnmpUser = new SnmpUser(username, authenticationPassword, privacyPassword, authenticationAlgorithm, privacyAlgorithm);

            // A null context Name keeps the "Jetdirect" default.
            if (context.Name != null)
            {
                this.snmpV3Context = context.Name;
            }
        }

        /// <summary>
        /// Remove cached SnmpAuthoritiveEngineInformation matching hostAddress.
        /// </summary>
        /// <param name="device">Device to remove SnmpAuthoritiveEngineInformation for</param>
        public void RemoveEngineInfo(DeviceAddress device)
        {
            // Removing an unknown host is a no-op. This runs under the cache lock, so it does
            // not race with a discovery call.
            lock (this.engineInfoCache)
            {
                if (this.engineInfoCache.ContainsKey(device.HostAddress))
                {
                    this.engineInfoCache.Remove(device.HostAddress);
                }
            }

            EapLog.EapNetworkLibLog.DebugFormat("  {0}.RemoveEngineInfo({1}) - {2} engine info entries left in cache after remove", this, device.HostAddress, this.engineInfoCache.Count);
        }

        /// <summary>
        /// Gets the authoritative engine information.
        /// </summary>
        /// <returns>device engine info</returns>
        /// <param name="snmpCommunicationOptions">The snmp communication options.</param>
        private SnmpAuthoritiveEngineInformation GetAuthoritativeEngineInformation(SnmpCommunicationOptions snmpCommunicationOptions)
        {
            var hostAddress = snmpCommunicationOptions.DeviceAddress.HostAddress;

            // The lock prevents duplicate discovery requests and a duplicate-key Add for the same
            // host.
            lock (this.engineInfoCache)
            {
                if (!this.engineInfoCache.ContainsKey(hostAddress))
                {
                    // Unauthenticated Reportable Get used only to learn the agent's engine ID,
                    // boots and time.
                    var getPdu = new GetPdu
                    {
                        RequestID = this.RequestID
                    };
                    var request = new SnmpVersion3
                    {
                        PDU = getPdu,
                        Header =
                        {
                            MessageFlags = SnmpMessageFlags.Reportable
                        }
                    };

                    var response = this.ExecuteSnmpRequest(snmpCommunicationOptions, request.Encode());
                    if (response == null)
                    {
                        return null;
                    }

                    request.Decode(response);

                    // Cached until RemoveEngineInfo is called; stale engine time after a device
                    // reboot shows up later as a Report.
                    this.engineInfoCache.Add(hostAddress, new EapSnmpEngineInfo(request.Header.AuthoritiveEngineInformation));
                }

                // Read under the lock, so a concurrent removal cannot make this lookup throw.
                return this.engineInfoCache[hostAddress].EngineInfo;
            }
        }

        /// <summary>
        /// Performs the specified SNMP request with error handling.
        /// </summary>
        /// <param name="snmpCommunicationOptions">The snmp communication options.</param>
        /// <param name="pdu">The PDU.</param>
        /// <returns>SnmpVariableCollection.</returns>
        protected override SnmpVariableCollection GetSnmpVariableCollection(SnmpCommunicationOptions snmpCommunicationOptions, CommonPduBase pdu)
        {
            SnmpVariableCollection variables = null;

            // Discovery must run first, because the authenticated header needs the agent's engine
            // values.
            var getAuthoritativeEngineInformation = this.GetAuthoritativeEngineInformation(snmpCommunicationOptions);
            if (getAuthoritativeEngineInformation == null)
            {
                return variables;
            }

            var request = new SnmpVersion3
            {
                //// Crafting a request header that matches the remote SNMP agent.
                Header =
                {
                    AuthoritiveEngineInformation = getAuthoritativeEngineInformation,
                    Context = new SnmpContextInformation
                    {
                        Name = this.snmpV3Context,
                        EngineID = getAuthoritativeEngineInformation.EngineID,
                    },
                    Username = this.SnmpUser.Username,
                    AuthenticationAlgorithm = this.SnmpUser.AuthenticationAlgorithm,
                    PrivacyAlgorithm = this.SnmpUser.PrivacyAlgorithm,
                    MessageFlags = SnmpMessageFlags.Authentication | SnmpMessageFlags.Privacy | SnmpMessageFlags.Reportable,
                    MessageID = pdu.RequestID
                },

                PDU = pdu
            };

            var response = this.ExecuteSnmpRequest(snmpCommunicationOptions, request.Encode(this.SnmpUser.AuthenticationPassword, this.SnmpUser.PrivacyPassword));

            if (response != null)
            {
                request.Decode(response, this.SnmpUser.AuthenticationPassword, this.SnmpUser.PrivacyPassword);
                ValidatePdu(request.PDU);

                // A Report means the agent refused the message; it is raised as an exception with
                // the reported OIDs and values.
                if (request.PDU.Type == PduType.Report)
                {
                    throw new SnmpManagementException(request.PDU.Variables.Cast<SnmpVariable>().Aggregate("Report message received: ", (current, variable) => string.Format("{0}, {1}={2}", current, variable.ObjectIdentifier, variable)), request);
                }

                variables = request.PDU.Variables;
            }

            return variables;
        }
    }
}
