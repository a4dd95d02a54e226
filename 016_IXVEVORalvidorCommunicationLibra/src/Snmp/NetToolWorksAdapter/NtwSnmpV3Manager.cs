using NetToolWorks.Snmp;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Sockets;
    using System.Threading.Tasks;
    using IXVEVO.Ralvidor.CommunicationLibrary.Utility;
    using NetToolWorks.Snmp.Management;

    /// <summary>
    /// SNMP v3 adapter. Besides timeouts and host errors, it maps user-based security failures to
    /// SnmpCredentialException.
    /// </summary>
    internal class NtwSnmpV3Manager : NtwSnmpProtocolManager, ISnmpProtocolManager {
        /// <summary>
        /// OID of the usmStatsUnknownUserNames counter. An agent lists it in a Report PDU when the
        /// user name is not known.
        /// </summary>
        internal const string UsmStatsUnknownUserNames = "1.3.6.1.6.3.15.1.1.3.0";

        /// <summary>
        /// OID of the usmStatsWrongDigests counter. An agent lists it in a Report PDU when the
        /// authentication digest does not match.
        /// </summary>
        internal const string UsmStatsWrongDigests = "1.3.6.1.6.3.15.1.1.5.0";
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(NtwSnmpV3Manager));

        private readonly INtwSnmpTypeConverter snmpTypeConverter;
        private ISnmpUdpManager v3Manager;

        internal NtwSnmpV3Manager(ISnmpUdpManager v3Manager) {
            this.v3Manager = v3Manager;
            this.snmpTypeConverter = new NtwSnmpTypeConverter();
        }

        public SnmpVersion VersionType {
            get { return SnmpVersion.Version3; }
        }

        public void Dispose() {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        public async Task<IEnumerable<ISnmpVariable>> SnmpGetAsync(DeviceAddress device, IEnumerable<string> objectIdentifiers, int timeout) {
            Guard.ArgumentNotNull(device, "device");
            Guard.ArgumentListNotNullOrEmpty(objectIdentifiers, "objectIdentifiers");
            List<ISnmpVariable> retrievedSnmpVariables = new List<ISnmpVariable>();
            try {
                // Results are converted in the order returned. Unlike v1 and v2c, there is no
                // matching against the requested OIDs and no placeholders.
                var returnedSnmpVariables = await this.v3Manager.GetAsync(device, objectIdentifiers.ToArray(), timeout);
                if (returnedSnmpVariables != null) {
                    foreach (SnmpVariable returnedSnmpVariable in returnedSnmpVariables) {
                        retrievedSnmpVariables.Add(this.snmpTypeConverter.ConvertTo(returnedSnmpVariable));
                    }
                }
            } catch (NetToolWorks.Snmp.SnmpException e) {
                // A timeout is recognised only from the message text, and the match is
                // case-sensitive.
                if (ExceptionResolvesToTimeout(e)) {
                    throw new DeviceTimeoutException(e.Message);
                }
                throw new SnmpException(e.Message);
            } catch (SocketException e) {
                if (ExceptionResolvesToHostNotFound(e))
                    throw new HostNotFoundException();
                throw;
            } catch (SnmpManagementException e) {
                // The timeout check must come before the credential checks. The unknown-user and
                // wrong-digest checks dereference SnmpMessage without testing it for null.
                if (ExceptionResolvesToTimeout(e)) {
                    Tracer.InfoMsg("Snmp v3 SNMPManagementException - throwing DeviceTimeoutException");
                    throw new DeviceTimeoutException(e.Message);
                }
                // An authorizationError, an unknown user and a wrong digest are all reported as
                // the same credential error.
                if (ExceptionResolvesToAuthorizationError(e) || ExceptionResolvesToUnknownUser(e) || ExceptionResolvesToWrongDigests(e))
                    throw new SnmpCredentialException(e.Message);
                throw new SnmpException(e.Message);
            }

            return retrievedSnmpVariables;
        }

        public async Task<ISnmpVariable> SnmpGetNextAsync(DeviceAddress device, string objectIdentifier, int timeout) {
            Guard.ArgumentNotNull(device, "device");
            Guard.ArgumentNotNullOrWhiteSpace(objectIdentifier, "objectIdentifier");
            try {
                var returnedSnmpVariables = await this.v3Manager.GetNextAsync(device, objectIdentifier, timeout);
                // Only the first returned variable is converted.
                return this.snmpTypeConverter.ConvertTo(returnedSnmpVariables[0]);
            } catch (NetToolWorks.Snmp.SnmpException e) {
                if (ExceptionResolvesToTimeout(e)) {
                    throw new DeviceTimeoutException(e.Message);
                }
                throw new SnmpException(e.Message);
            } catch (SocketException e) {
                if (ExceptionResolvesToHostNotFound(e))
                    throw new HostNotFoundException();
                throw;
            } catch (SnmpManagementException e) {
                if (ExceptionResolvesToTimeout(e)) {
                    Tracer.InfoMsg("Snmp v3 SNMPManagementException - throwing DeviceTimeoutException");
                    throw new DeviceTimeoutException(e.Message);
                }
                if (ExceptionResolvesToAuthorizationError(e) || ExceptionResolvesToUnknownUser(e) || ExceptionResolvesToWrongDigests(e))
                    throw new SnmpCredentialException(e.Message);
                throw new SnmpException(e.Message);
            }
        }

        protected virtual void Dispose(bool disposing) {
            if (disposing && v3Manager != null) {
                v3Manager.Dispose();
                v3Manager = null;
            }
        }

        private static bool ExceptionResolvesToAuthorizationError(SnmpManagementException exception) {
            // True only for a Response PDU with authorizationError status. A null message gives
            // false.
            if (exception.SnmpMessage != null && exception.SnmpMessage.PDU.Type == PduType.Response) {
                var snmpResponse = exception.SnmpMessage.PDU as ResponsePdu;
                if (snmpResponse == null) {
                    return false;
                }
                if (snmpResponse.ErrorStatus == NetToolWorks.Snmp.SnmpErrorStatus.AuthorizationError) {
                    return true;
                }
            }
            return false;
        }

        private static bool ExceptionResolvesToTimeout(NetToolWorks.Snmp.SnmpException exception) {
            if (exception.Message.Contains("Timeout")) {
                return true;
            }
            return false;
        }

        private static bool ExceptionResolvesToTimeout(SnmpManagementException exception) {
            if (exception.SnmpMessage == null) {
                return true;
            }
            return false;
        }

        private static bool ExceptionResolvesToUnknownUser(SnmpManagementException exception) {
            // Requires a non-null SnmpMessage. True only for a Report PDU with noError status that
            // lists the unknown-user counter. The OID must match exactly, including the trailing
            // ".0".
            if (exception.SnmpMessage.PDU.Type == PduType.Report) {
                var snmpResponse = exception.SnmpMessage.PDU as ReportPdu;
                if (snmpResponse != null && snmpResponse.ErrorStatus == NetToolWorks.Snmp.SnmpErrorStatus.NoError) {
                    foreach (SnmpVariable snmpVariable in snmpResponse.Variables) {
                        if (snmpVariable.ObjectIdentifier == UsmStatsUnknownUserNames) {
                            return true;
                        }
                    }
                    return false;
                }
            }
            return false;
        }

        private static bool ExceptionResolvesToWrongDigests(SnmpManagementException exception) {
            // Requires a non-null SnmpMessage. True only for a noError Report PDU listing the
            // wrong-digests counter, matched exactly.
            if (exception.SnmpMessage.PDU.Type == PduType.Report) {
                var snmpResponse = exception.SnmpMessage.PDU as ReportPdu;
                if (snmpResponse != null && snmpResponse.ErrorStatus == NetToolWorks.Snmp.SnmpErrorStatus.NoError) {
                    foreach (SnmpVariable snmpVariable in snmpResponse.Variables) {
                        if (snmpVariable.ObjectIdentifier == UsmStatsWrongDigests) {
                            return true;
                        }
                    }
                    return false;
                }
            }
            return false;
        }
    }
}
