using IXVEVO.Ralvidor.CommunicationLibrary.Utility;
using NetToolWorks.Snmp;
using NetToolWorks.Snmp.Management;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp
{
    /// <summary>
    /// Version 3 manager that discovers each device's authoritative engine before sending
    /// authenticated, encrypted requests over the injected UDP client.
    /// </summary>
    internal sealed class SnmpUdpV3Manager : SnmpUdpManagerBase
    {
        /// <summary>
        /// Engine details are cached per host address, so discovery runs once per host for the life
        /// of this manager.
        /// </summary>
        private readonly ConcurrentDictionary<string, SnmpEngineInfo> engineInfoCache = new ConcurrentDictionary<string, SnmpEngineInfo>();
        /// <summary>
        /// Context name used when the caller's context has no name.
        /// </summary>
        private readonly string snmpV3Context = "Jetdirect";
        private IUdpClient udpClient;

        public SnmpUdpV3Manager(string username, string authenticationPassword, SnmpAuthenticationAlgorithm authenticationAlgorithm, string privacyPassword, SnmpPrivacyAlgorithm privacyAlgorithm, SnmpContextInformation context, IUdpClient udpClient)
        {
            this.SnmpUser = new SnmpUser(username, authenticationPassword, privacyPassword, authenticationAlgorithm, privacyAlgorithm);

            // A null context name keeps the default; an empty string is not null and replaces it.
            if (context.Name != null)
            {
                this.snmpV3Context = context.Name;
            }

            this.udpClient = udpClient;
        }

        /// <summary>
        /// Returns the cached engine details for the host, first sending an unauthenticated
        /// reportable Get to discover them if none are cached.
        /// </summary>
        private async Task<SnmpAuthoritiveEngineInformation> GetAuthoritativeEngineInformation(DeviceAddress device, int timeout)
        {           
            // The check and the add are not atomic, so two concurrent first calls for one host can
            // both run discovery; the later result wins.
            if (! this.engineInfoCache.ContainsKey(device.HostAddress))
            {
                var getPdu = new GetPdu { RequestID = RequestID };
                var snmp3 = new SnmpVersion3 { PDU = getPdu };
                // Only the Reportable flag is set, so the device answers with a report carrying
                // its engine ID, boots and time.
                snmp3.Header.MessageFlags = SnmpMessageFlags.Reportable;

                var encodedBytes = snmp3.Encode();
                var snmpResult = await SnmpUdpManagerBase.ExecuteSnmpRequestAsync(device.HostAddress, encodedBytes, this.udpClient, timeout);
                if (snmpResult != null)
                {
                    snmp3.Decode(snmpResult);
                }

                // The entry is stored only when an engine ID was discovered, so an unanswered
                // discovery is retried on the next request to that host.
                if (snmp3.Header.AuthoritiveEngineInformation.EngineID == null)
                {
                    return snmp3.Header.AuthoritiveEngineInformation;
                }

                this.engineInfoCache.AddOrUpdate(device.HostAddress, new SnmpEngineInfo(snmp3.Header.AuthoritiveEngineInformation), (x, y) => new SnmpEngineInfo(snmp3.Header.AuthoritiveEngineInformation));
            }

            // Reading EngineInfo also advances the cached engine time by the seconds elapsed since
            // the last read.
            return this.engineInfoCache[device.HostAddress].EngineInfo;
        }

        /// <summary>
        /// Sends one authenticated, encrypted request; returns null when no engine ID is known or
        /// no reply arrives.
        /// </summary>
        protected override async Task<SnmpVariableCollection> GetSnmpVariableCollectionAsync(DeviceAddress device, CommonPduBase pdu, int timeout)
        {
            SnmpVariableCollection snmpVariableCollection = null;

            var snmp3 = new SnmpVersion3();
            var messageHeader = snmp3.Header;
            messageHeader.AuthoritiveEngineInformation = await this.GetAuthoritativeEngineInformation(device, timeout);

            // Without an engine ID the message cannot be localized to the device, so nothing is
            // sent.
            if (snmp3.Header.AuthoritiveEngineInformation.EngineID == null)
            {
                return snmpVariableCollection;
            }

            // The context engine ID is taken from the discovered engine, not from the
            // constructor's context.
            snmp3.Header.Context = new SnmpContextInformation { Name = this.snmpV3Context, EngineID = snmp3.Header.AuthoritiveEngineInformation.EngineID };
            snmp3.Header.Username = this.SnmpUser.Username;
            snmp3.Header.AuthenticationAlgorithm = this.SnmpUser.AuthenticationAlgorithm;
            snmp3.Header.PrivacyAlgorithm = this.SnmpUser.PrivacyAlgorithm;
            snmp3.Header.MessageFlags = SnmpMessageFlags.Authentication | SnmpMessageFlags.Encryption | SnmpMessageFlags.Reportable;
            // The message ID reuses the PDU request ID so the reply can be matched to this
            // request.
            snmp3.Header.MessageID = pdu.RequestID;
            snmp3.PDU = pdu;

            var encodedBytes = snmp3.Encode(SnmpUser.AuthenticationPassword, SnmpUser.PrivacyPassword);
            var snmpResult = await SnmpUdpManagerBase.ExecuteSnmpRequestAsync(device.HostAddress, encodedBytes, this.udpClient, timeout);
            if (snmpResult != null)
            {
                snmp3.Decode(snmpResult, SnmpUser.AuthenticationPassword, SnmpUser.PrivacyPassword);
                SnmpUdpManagerBase.ValidatePdu((CommonPduBase)(object)snmp3.PDU, snmp3);
                // A report PDU signals a security-level failure rather than data, so its variables
                // are turned into an exception message.
                if (snmp3.PDU.Type == PduType.Report)
                {
                    throw new SnmpManagementException(
                        snmp3.PDU.Variables.Cast<SnmpVariable>().Aggregate("Report message received: ",
                            (current, variable) => string.Format("{0}, {1}={2}", current, variable.ObjectIdentifier, variable)),
                        snmp3);
                }

                snmpVariableCollection = snmp3.PDU.Variables;
            }

            return snmpVariableCollection;
        }

        public override void Dispose()
        {
            // Nulling the client makes a second Dispose a no-op.
            if (this.udpClient != null)
            {
                this.udpClient.Close();
                this.udpClient = null;
            }
        }

        private SnmpUser SnmpUser { get; set; }
    }
}
