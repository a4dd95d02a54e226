namespace EapNetworkLib
{
    using NetToolWorks.Snmp;
    using NetToolWorks.Snmp.Management;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// EAP IEapSnmpProtocolManager via USB SNMP V3
    /// </summary>
    public class SnmpUsbV3Manager : SnmpUsbManagerBase, IEapSnmpProtocolManager
    {
        /// <summary>
        /// Gets cached information about Usb SNMP engine.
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
        /// Initializes a new instance of the <see cref="SnmpUsbV3Manager" /> class.
        /// </summary>
        /// <param name="username">SNMPv3 USM user unique name</param>
        /// <param name="authenticationPassword">User's pass phrase used to derive authentication keys.</param>
        /// <param name="authenticationAlgorithm">Authentication algorithm that will be used in V3 message.</param>
        /// <param name="privacyPassword">User's pass phrase used to derive privacy keys.</param>
        /// <param name="privacyAlgorithm">Privacy algorithm that will be used in V3 message.</param>
        /// <param name="context">The context.</param>
        public SnmpUsbV3Manager(string username, string authenticationPassword, SnmpAuthenticationAlgorithm authenticationAlgorithm, string privacyPassword, SnmpPrivacyAlgorithm privacyAlgorithm, SnmpContextInformation context)
        {
            // The user's passwords are kept here and passed to every Encode and Decode call, so
            // keys are derived per message rather than stored.
            this.SnmpUser = new SnmpUser(username, authenticationPassword, privacyPassword, authenticationAlgorithm, privacyAlgorithm);

            // A context with a null Name keeps the "Jetdirect" default; any other name, including
            // an empty one, replaces it.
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
            // Removing an unknown host is a no-op, so callers can drop a stale entry without
            // checking first. This runs under the lock that guards the cache, so it does not
            // race with a discovery call.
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

            // The lock keeps concurrent callers from sending two discovery requests for the same
            // host and from adding the same key twice, which would throw.
            lock (this.engineInfoCache)
            {
                if (!this.engineInfoCache.ContainsKey(hostAddress))
                {
                    // Discovery message: an empty, unauthenticated Get marked Reportable, so the
                    // agent answers with a report carrying its engine ID, boots and time.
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
                    // Decoding without passwords is enough here because the discovery reply is not
                    // authenticated; a null response gives null.
                    if (response == null)
                    {
                        return null;
                    }

                    request.Decode(response);

                    // Engine data is cached per host string until RemoveEngineInfo is called, so
                    // later requests skip discovery.
                    this.engineInfoCache.Add(hostAddress, new EapSnmpEngineInfo(request.Header.AuthoritiveEngineInformation));
                }

                // Read under the lock, so a concurrent RemoveEngineInfo cannot make this lookup throw.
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

            // Discovery has to come first, because the engine ID, boots and time it returns are
            // needed to build an authenticated header the agent will accept.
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
                // Decode verifies and decrypts with the same passwords used to encode.
                request.Decode(response, this.SnmpUser.AuthenticationPassword, this.SnmpUser.PrivacyPassword);
                ValidatePdu(request.PDU);

                // A Report PDU here means the agent rejected the message (for example unknown
                // user, wrong key or stale engine time); its variables are folded into the message
                // text, such as "Report message received: , 1.3.6...=5".
                if (request.PDU.Type == PduType.Report)
                {
                    throw new SnmpManagementException(request.PDU.Variables.Cast<SnmpVariable>().Aggregate("Report message received: ", (current, variable) => string.Format("{0}, {1}={2}", current, variable.ObjectIdentifier, variable)), request);
                }

                variables = request.PDU.Variables;
            }

            // Null when the transport returned no body; callers must handle a null collection.
            return variables;
        }

        /// <summary>
        /// Throws the authentication failure exception.
        /// </summary>
        /// <param name="e">The e.</param>
        protected override void ThrowAuthenticationFailureException(System.Exception e)
        {
            // Auth failures become a credential-specific type so callers can tell them apart from
            // transport errors.
            throw new EapInvalidSnmpV3CredentialsException(e.Message, e);
        }
    }
}
