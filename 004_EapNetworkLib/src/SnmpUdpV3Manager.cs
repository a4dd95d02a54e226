namespace EapNetworkLib
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Runtime.Caching;
    using System.Text;
    using System.Text.RegularExpressions;
    using NetToolWorks.Snmp;
    using NetToolWorks.Snmp.Management;

    /// <summary>
    /// Class providing some of the Snmp functionality described in Request For Comments 3416(Version 3).
    /// </summary>
    public class SnmpUdpV3Manager : SnmpUdpManagerBase, IEapSnmpProtocolManager
    {
        /// <summary>
        /// The cache is static, so every instance shares engine information per host address, and
        /// the lock guards both reading and adding entries.
        /// </summary>
        private static readonly MemoryCache EngineInfoCache = new MemoryCache("EngineInfoCache");
        private static readonly object EngineInfoCacheLock = new object();

        /// <summary>
        /// Used as the context name unless the constructor receives a non-null context name.
        /// </summary>
        private readonly string snmpV3Context = "Jetdirect";

        public SnmpUdpV3Manager(
            string username,
            string authenticationPassword,
            SnmpAuthenticationAlgorithm authenticationAlgorithm,
            string privacyPassword,
            SnmpPrivacyAlgorithm privacyAlgorithm,
            SnmpContextInformation context)
        {
            this.SnmpUser = new SnmpUser(username, authenticationPassword, privacyPassword, authenticationAlgorithm, privacyAlgorithm);

            // Set only if it's non-default. It seems some old devices were causing problems with the default value.
            if (context.Name != null)
            {
                this.snmpV3Context = context.Name;
            }
        }

        private SnmpUser SnmpUser { get; }

        /// <summary>
        /// Wrapper for SnmpOperation with base.Get.
        /// </summary>
        /// <remarks>
        /// The cached authentoritative engine information may become invalid on a device reboot. As a result,
        /// SnmpUdpV3Manager will attempt to adjust the engine time and use the new engine information in the
        /// event of a time sync error. This new authentoritative engine information will remain valid until the
        /// engine time window has passed.
        /// </remarks>
        /// <param name="snmpCommunicationOptions">
        /// The options to use during the network communication.
        /// </param>
        /// <param name="oid">
        /// The OID to query.
        /// </param>
        /// <returns>SnmpVariableCollection with appropriate oid's and their values.</returns>
        public override SnmpVariableCollection Get(SnmpCommunicationOptions snmpCommunicationOptions, string oid)
        {
            // Every public operation goes through SnmpOperation so that a time-window report gets
            // exactly one retry.
            return SnmpOperation(() => base.Get(snmpCommunicationOptions, oid));
        }

        /// <summary>
        /// Wrapper for SnmpOperation with base.Get.
        /// </summary>
        /// <remarks>
        /// The cached authentoritative engine information may become invalid on a device reboot. As a result,
        /// SnmpUdpV3Manager will attempt to adjust the engine time and use the new engine information in the
        /// event of a time sync error. This new authentoritative engine information will remain valid until the
        /// engine time window has passed.
        /// </remarks>
        /// <param name="snmpCommunicationOptions">
        /// The options to use during the network communication.
        /// </param>
        /// <param name="oids">
        /// Array of OID's to query.
        /// </param>
        /// <returns>SnmpVariableCollection with appropriate oid's and their values.</returns>
        public override SnmpVariableCollection Get(SnmpCommunicationOptions snmpCommunicationOptions, string[] oids)
        {
            return SnmpOperation(() => base.Get(snmpCommunicationOptions, oids));
        }

        /// <summary>
        /// Wrapper for SnmpOperation with base.GetNext.
        /// </summary>
        /// <remarks>
        /// The cached authentoritative engine information may become invalid on a device reboot. As a result,
        /// SnmpUdpV3Manager will attempt to adjust the engine time and use the new engine information in the
        /// event of a time sync error. This new authentoritative engine information will remain valid until the
        /// engine time window has passed.
        /// </remarks>
        /// <param name="snmpCommunicationOptions">
        /// The options to use during the network communication.
        /// </param>
        /// <param name="oid">
        /// The OID to query.
        /// </param>
        /// <returns>SnmpVariableCollection with appropriate oid's and their values.</returns>
        public override SnmpVariableCollection GetNext(SnmpCommunicationOptions snmpCommunicationOptions, string oid)
        {
            return SnmpOperation(() => base.GetNext(snmpCommunicationOptions, oid));
        }

        /// <summary>
        /// Wrapper for SnmpOperation with base.Set.
        /// </summary>
        /// <remarks>
        /// The cached authentoritative engine information may become invalid on a device reboot. As a result,
        /// SnmpUdpV3Manager will attempt to adjust the engine time and use the new engine information in the
        /// event of a time sync error. This new authentoritative engine information will remain valid until the
        /// engine time window has passed.
        /// </remarks>
        /// <param name="snmpCommunicationOptions">
        /// The options to use during the network communication.
        /// </param>
        /// <param name="variables">
        /// Variables to set.
        /// </param>
        /// <returns>SnmpVariableCollection with appropriate oid's and their values.</returns>
        public override SnmpVariableCollection Set(SnmpCommunicationOptions snmpCommunicationOptions, SnmpVariableCollection variables)
        {
            return SnmpOperation(() => base.Set(snmpCommunicationOptions, variables));
        }

        /// <summary>
        /// Wrapper for SnmpOperation with base.Walk.
        /// </summary>
        /// <remarks>
        /// The cached authentoritative engine information may become invalid on a device reboot. As a result,
        /// SnmpUdpV3Manager will attempt to adjust the engine time and use the new engine information in the
        /// event of a time sync error. This new authentoritative engine information will remain valid until the
        /// engine time window has passed.
        /// </remarks>
        /// <param name="snmpCommunicationOptions">
        /// The options to use during the network communication.
        /// </param>
        /// <param name="oid">
        /// The OID to query.
        /// </param>
        /// <returns>SnmpVariableCollection with appropriate oid's and their values.</returns>
        public override SnmpVariableCollection Walk(SnmpCommunicationOptions snmpCommunicationOptions, string oid)
        {
            return SnmpOperation(() => base.Walk(snmpCommunicationOptions, oid));
        }

        /// <summary>
        /// Runs the operation and, on SnmpUsmStatsNotInTimeWindowsException, runs it once more. The
        /// second attempt is not guarded, so a second time-window error reaches the caller.
        /// </summary>
        private static SnmpVariableCollection SnmpOperation(Func<SnmpVariableCollection> snmpOperation)
        {
            try
            {
                return snmpOperation();

                // This handles the case of an SNMPv3 message arriving too early (not-in-time-window). The local engine adjusts its timeout and
                // the message is retried. If the local engine information is out of date, the operation is retried.
            }
            catch (SnmpUsmStatsNotInTimeWindowsException)
            {
                // The retry relies on GetSnmpVariableCollection having already written the
                // device's boots and time into the cache before it threw.
                return snmpOperation();
            }
            catch (TargetInvocationException e)
            {
                // Catches an exception being thrown due to a non-FIPS compliant encryption algorithm.
                Match match = Regex.Match(e.StackTrace, @"Cryptography\..*\.Create\(");
                // The stack trace is matched for a cryptography Create call. For example, a frame
                // containing "Cryptography.X.Create(" gives the algorithm text "Cryptography.X" in
                // the message.
                if (match.Success)
                {
                    string exceptionMessage = "src=" + nameof(SnmpUdpV3Manager)
                               + ", method=" + nameof(SnmpOperation)
                               + ", message=Attempted to use a non-FIPS compliant SNMPv3 algorithm["
                               + match.Value.Replace(".Create(", string.Empty) + "] on a host in FIPS mode.";

                    EapLog.EapNetworkLibLog.Error(exceptionMessage);
                    throw new EapSnmpV3FipsComplianceException(exceptionMessage);
                }

                // Reflection failures that do not come from algorithm creation are rethrown
                // unchanged.
                throw;
            }
        }

        /// <summary>
        /// Returns cached engine information for the host, or runs discovery and caches the result
        /// for 60 seconds. The whole step runs under the lock, so concurrent callers for a new host
        /// wait for a single discovery.
        /// </summary>
        private SnmpAuthoritiveEngineInformation GetAuthoritativeEngineInformation(SnmpCommunicationOptions snmpCommunicationOptions)
        {
            lock (EngineInfoCacheLock)
            {
                // Has engine information been cached for this device?
                string key = snmpCommunicationOptions.DeviceAddress.HostAddress;
                // The key is the host address only, so two devices behind the same address would
                // share one entry.
                var result = EngineInfoCache.Get(key) as EapSnmpEngineInfo;
                if (result != null)
                {
                    return result.EngineInfo;
                }

                try
                {
                    // Create a get request message with the v3 version. The error u-report is expected to tell us the device engine
                    // information.
                    var getpdu = new GetPdu { RequestID = SnmpUdpManagerBase.RequestID };
                    var snmpV3 = new SnmpVersion3 { PDU = getpdu };
                    // Only the Reportable flag is set, with no authentication or privacy, so the
                    // agent answers with a report that carries its engine ID, boots and time.
                    snmpV3.Header.MessageFlags = SnmpMessageFlags.Reportable;

                    // Send the request without the security handling. This way we're expecting an SnmpManagementException. The error status will tell
                    // us the engine information of the device. Precisely the piece of information that we are missing with this request.
                    byte[] responseBuffer = this.ExecuteSnmpRequest(snmpCommunicationOptions, snmpV3.Encode());
                    // Unlike the normal request path, the response buffer is decoded without a
                    // null check.
                    snmpV3.Decode(responseBuffer);
                    // After 60 seconds the entry expires and the next request runs discovery
                    // again.
                    EngineInfoCache.Add(key, new EapSnmpEngineInfo(snmpV3.Header.AuthoritiveEngineInformation), new CacheItemPolicy { AbsoluteExpiration = DateTimeOffset.Now.AddSeconds(60) });

                    return snmpV3.Header.AuthoritiveEngineInformation;
                }
                catch (SocketException x)
                {
                    // If we timeout very likely it is due to invalid username/password information.
                    if (x.SocketErrorCode == SocketError.TimedOut)
                    {
                        // A timeout during discovery is tagged as version 3 so callers can tell it
                        // apart from a version 2c timeout.
                        throw new EapSnmpTimeoutException("address=" + key + ", message=Timed out trying to retrieve SNMPv3 engine information.") { Version = SnmpVersionType.SnmpVersion3 };
                    }

                    throw;
                }
            }
        }

        /// <summary>
        /// Builds an authenticated, encrypted and reportable version 3 message from the cached
        /// engine information and sends it. A report PDU in the response becomes an exception, and
        /// a normal response returns its variables.
        /// </summary>
        protected override SnmpVariableCollection GetSnmpVariableCollection(SnmpCommunicationOptions snmpCommunicationOptions, CommonPduBase pdu)
        {
            SnmpVariableCollection result = null;

            // First try some SNMP get request so that we can initialize the EngineID field of the SnmpAuthoritativeEngineInformation.
            var snmpV3 = new SnmpVersion3();
            // This must run before key generation, because both keys are localized to this engine
            // ID.
            snmpV3.Header.AuthoritiveEngineInformation = this.GetAuthoritativeEngineInformation(snmpCommunicationOptions);

            // Supposedly this means that a request to the authoritative engine will be made by the local engine to make sure that the
            // right context is understood by the receiving agent.
            // interesting sample code is documented here: https://gallery.technet.microsoft.com/scriptcenter/sample-wrapper-function-546d4897
            snmpV3.Header.Context = new SnmpContextInformation
                                        {
                                            Name = this.snmpV3Context,
                                            EngineID = snmpV3.Header.AuthoritiveEngineInformation.EngineID
                                        };
            snmpV3.Header.Username = this.SnmpUser.Username;
            snmpV3.Header.AuthenticationAlgorithm = this.SnmpUser.AuthenticationAlgorithm;
            snmpV3.Header.PrivacyAlgorithm = this.SnmpUser.PrivacyAlgorithm;
            // Authentication and encryption are always both requested, so the privacy password and
            // algorithm are needed even for a plain Get.
            snmpV3.Header.MessageFlags = SnmpMessageFlags.Authenticated | SnmpMessageFlags.Encrypted | SnmpMessageFlags.Reportable;
            // The message ID reuses the PDU request ID, so each request gets a fresh value from
            // the base counter.
            snmpV3.Header.MessageID = pdu.RequestID;
            snmpV3.PDU = pdu;

            var encoding = new UTF8Encoding();

            // generate required keys for authentication and privacy in v3.
            byte[] authenticationKey = KeyHelper.CreateAuthenticationKey(
                this.SnmpUser.AuthenticationPassword,
                snmpV3.Header.AuthoritiveEngineInformation.EngineID,
                this.SnmpUser.AuthenticationAlgorithm,
                encoding);

            // The authentication algorithm is passed as well, since the privacy key is derived
            // with that algorithm's hash.
            byte[] privacyKey = KeyHelper.CreatePrivacyKey(
                this.SnmpUser.PrivacyPassword,
                snmpV3.Header.AuthoritiveEngineInformation.EngineID,
                this.SnmpUser.AuthenticationAlgorithm,
                this.SnmpUser.PrivacyAlgorithm,
                encoding);

            try
            {
                // Send the request with the arguments using the security keys. Decode using all the required keys.
                byte[] responseBuffer = this.ExecuteSnmpRequest(snmpCommunicationOptions, snmpV3.Encode(authenticationKey, privacyKey));
                // A null response skips decoding and the method returns null.
                if (responseBuffer != null)
                {
                    snmpV3.Decode(responseBuffer, authenticationKey, privacyKey);

                    ValidatePdu(snmpV3.PDU);

                    // If we decoded successfully, a report PDU was received.
                    if (snmpV3.PDU.Type == PduType.Report)
                    {
                        // First handle the "wrong engine information" case.
                        SnmpVariable notInTimeWindowVariable = snmpV3.PDU.Variables.Cast<SnmpVariable>().FirstOrDefault(v => v.ObjectIdentifier == "1.3.6.1.6.3.15.1.1.2.0");
                        // The decoded header now holds the agent's current boots and time, which
                        // are copied into the cache so the retry uses them.
                        if (notInTimeWindowVariable != null)
                        {
                            // It is due to invalid time or boots information, update the cached engine information.
                            lock (EngineInfoCacheLock)
                            {
                                string key = snmpCommunicationOptions.DeviceAddress.HostAddress;
                                var engineInfo = EngineInfoCache.Get(key) as EapSnmpEngineInfo;
                                // If the entry is already cached, the object is updated in place
                                // and keeps its original expiry. If the entry has expired, it is
                                // re-added with a new 60-second lifetime.
                                if (engineInfo != null)
                                {
                                    engineInfo.EngineInfo.Boots = snmpV3.Header.AuthoritiveEngineInformation.Boots;
                                    engineInfo.EngineInfo.Time = snmpV3.Header.AuthoritiveEngineInformation.Time;
                                }
                                else
                                {
                                    EngineInfoCache.Add(
                                        key,
                                        new EapSnmpEngineInfo(snmpV3.Header.AuthoritiveEngineInformation),
                                        new CacheItemPolicy { AbsoluteExpiration = DateTimeOffset.Now.AddSeconds(60) });
                                }
                            }

                            // The caller should catch this exception and retry.
                            throw new SnmpUsmStatsNotInTimeWindowsException("Not in time windows.");
                        }

                        // Lists every variable in the report. For example, one variable produces
                        // "Report message received: , oid=value".
                        string message = snmpV3.PDU.Variables.Cast<SnmpVariable>().Aggregate("Report message received: ", (string current, SnmpVariable variable) => $"{current}, {variable.ObjectIdentifier}={variable}");
                        EapLog.EapNetworkLibLog.Error(message);
                        // Any other report, such as an unknown user or wrong digest, ends the
                        // request here and is not retried.
                        throw new SnmpManagementException(message, snmpV3);
                    }

                    result = snmpV3.PDU.Variables;
                }
            }
            catch (SocketException x)
            {
                // If we timeout very likely it is due to invalid username/password information.
                if (x.SocketErrorCode == SocketError.TimedOut)
                {
                    // A timeout at this point is mapped to a credentials error, since an agent
                    // silently drops messages it cannot authenticate.
                    throw new EapInvalidSnmpV3CredentialsException("address=" + snmpCommunicationOptions.DeviceAddress.HostAddress + ", message=SNMPv3 request timed out due to invalid credentials.");
                }

                throw;
            }

            return result;
        }

        protected override void ThrowAuthenticationFailureException(Exception e)
        {
            throw new EapInvalidSnmpV3CredentialsException(e.Message, e);
        }
    }
}
