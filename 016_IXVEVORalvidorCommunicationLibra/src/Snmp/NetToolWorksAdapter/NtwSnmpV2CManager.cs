using NetToolWorks.Snmp;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Sockets;
    using System.Threading.Tasks;
    using IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter.Variables;
    using IXVEVO.Ralvidor.CommunicationLibrary.Utility;
    using NetToolWorks.Snmp.Management;

    /// <summary>
    /// SNMP v2c adapter. All OIDs of a get go out in one request, so a failure of that request
    /// fails the whole call.
    /// </summary>
    internal class NtwSnmpV2CManager : NtwSnmpProtocolManager, ISnmpProtocolManager {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(NtwSnmpV2CManager));

        private readonly INtwSnmpTypeConverter snmpTypeConverter;
        private ISnmpUdpManager v2Manager;

        internal NtwSnmpV2CManager(ISnmpUdpManager v2Manager) {
            this.v2Manager = v2Manager;
            this.snmpTypeConverter = new NtwSnmpTypeConverter();
        }

        public SnmpVersion VersionType {
            get { return SnmpVersion.Version2C; }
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
                // Materialized once, so the request and the positional matching below use the same
                // OID order.
                var oidArray = objectIdentifiers.ToArray();
                SnmpVariableCollection returnedSnmpVariables = await this.v2Manager.GetAsync(device, oidArray, timeout);
                // A null or empty response gives an empty result rather than placeholders.
                if (returnedSnmpVariables != null && returnedSnmpVariables.Count != 0) {
                    retrievedSnmpVariables = ProcessReturnedValues(returnedSnmpVariables, oidArray).ToList();
                }
            } catch (SnmpManagementException e) {
                // This call always throws and never returns normally.
                HandleSnmpManagementException(e, objectIdentifiers);
            } catch (SocketException e) {
                if (ExceptionResolvesToHostNotFound(e)) {
                    throw new HostNotFoundException();
                }
                Tracer.WarningMsg("Socket exception in SnmpGet", e);
                throw;
            }
            return retrievedSnmpVariables;
        }

        public async Task<ISnmpVariable> SnmpGetNextAsync(DeviceAddress device, string objectIdentifier, int timeout) {
            Guard.ArgumentNotNull(device, "device");
            Guard.ArgumentNotNullOrWhiteSpace(objectIdentifier, "objectIdentifier");

            try {
                SnmpVariableCollection returnedSnmpVariables = await this.v2Manager.GetNextAsync(device, objectIdentifier, timeout);
                // An empty response yields a placeholder for the requested OID.
                if (returnedSnmpVariables.Count > 0) {
                    SnmpVariable snmpVariable = returnedSnmpVariables[0];
                    return this.snmpTypeConverter.ConvertTo(snmpVariable);
                }
                else {
                    return NtwNoSuchInstanceExceptionSnmpVariable.Create(objectIdentifier);
                }
            } catch (SnmpManagementException e) {
                HandleSnmpManagementException(e, new List<string> { objectIdentifier });
            } catch (SocketException e) {
                if (ExceptionResolvesToHostNotFound(e)) {
                    throw new HostNotFoundException();
                }
                Tracer.WarningMsg("Socket exception in SnmpGet", e);
                throw;
            }
            return null;
        }

        protected virtual void Dispose(bool disposing) {
            if (disposing && v2Manager != null) {
                v2Manager.Dispose();
                v2Manager = null;
            }
        }

        private static bool ExceptionResolvesToTimeout(SnmpManagementException exception) {
            if (exception.SnmpMessage == null) {
                return true;
            }
            return false;
        }

        private static void HandleSnmpManagementException(SnmpManagementException e, IEnumerable<string> objectIdentifiers) {
            Tracer.DebugMsg("SnmpManagementException in SnmpGet");
            // This check must stay first. In the timeout case SnmpMessage is null, and the checks
            // below dereference it.
            if (ExceptionResolvesToTimeout(e)) {
                Tracer.DebugMsg("Throwing DeviceTimeoutException");
                throw new DeviceTimeoutException(e.Message);
            }

            if (e.SnmpMessage.PDU.Type == PduType.Response) {
                var snmpMessage = e.SnmpMessage.PDU as ResponsePdu;
                if (snmpMessage != null) {
                    if (snmpMessage.ErrorStatus == NetToolWorks.Snmp.SnmpErrorStatus.TooBig) {
                        Tracer.InfoMsg("Snmp tooBig error");
                        // The exception records how many OIDs the rejected request held, e.g. 12
                        // when twelve OIDs were sent together.
                        throw new SnmpTooBigErrorException(e.Message) { AttemptedGetOidCount = objectIdentifiers.Count() };
                    }

                    // Unlike the v1 adapter, noSuchName here fails the whole request instead of
                    // producing a placeholder.
                    if (snmpMessage.ErrorStatus == NetToolWorks.Snmp.SnmpErrorStatus.NoSuchName) {

                        Tracer.InfoMsg("Snmp noSuchName error");
                        throw new SnmpNoSuchNameException(e.Message);
                    }
                    Tracer.InfoMsg("Error status " + snmpMessage.ErrorStatus.ToString());
                }
            }
            Tracer.InfoMsg("Throwing SnmpException");
            throw new SnmpException(e.Message);
        }

        private ISnmpVariable ProcessReturnedValue(string requestOid, SnmpVariable snmpVariable) {
            // A mismatched OID is reported as a missing instance of the requested OID.
            if (requestOid != snmpVariable.ObjectIdentifier) {
                Tracer.InfoMsg("Request oid is different than response oid - " + requestOid + " - " + snmpVariable.ObjectIdentifier);
                return NtwNoSuchInstanceExceptionSnmpVariable.Create(requestOid);
            }
            else {
                return this.snmpTypeConverter.ConvertTo(snmpVariable);
            }
        }

        /// <summary>
        /// Matches responses to requests by position: the i-th returned variable answers the i-th
        /// OID. When the response is shorter, the index error is caught and a placeholder is added.
        /// This keeps the result the same length as the request. For example, three OIDs with two
        /// variables back give two entries from the response plus one placeholder.
        /// </summary>
        private IEnumerable<ISnmpVariable> ProcessReturnedValues(SnmpVariableCollection snmpVariableCollection, string[] oidArray) {
            var retrievedSnmpVariables = new List<ISnmpVariable>();
            for (int i = 0; i < oidArray.Length; i++) {
                try {
                    string requestOid = oidArray[i];
                    SnmpVariable returnedSnmpVariable = snmpVariableCollection[i];
                    retrievedSnmpVariables.Add(ProcessReturnedValue(requestOid, returnedSnmpVariable));
                } catch (ArgumentOutOfRangeException) {
                    retrievedSnmpVariables.Add(NtwNoSuchInstanceExceptionSnmpVariable.Create(oidArray[i]));
                }
            }
            return retrievedSnmpVariables;
        }
    }
}
