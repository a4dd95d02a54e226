using NetToolWorks.Snmp;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter {
    using System;
    using System.Collections.Generic;
    using System.Net.Sockets;
    using System.Threading.Tasks;
    using IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter.Variables;
    using IXVEVO.Ralvidor.CommunicationLibrary.Utility;
    using NetToolWorks.Snmp.Management;

    /// <summary>
    /// Adapts SNMP v1 requests to the library manager. Disposing this object also disposes the
    /// wrapped manager.
    /// </summary>
    internal class NtwSnmpV1Manager : NtwSnmpProtocolManager, ISnmpProtocolManager {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(NtwSnmpV1Manager));

        private readonly INtwSnmpTypeConverter snmpTypeConverter;
        private ISnmpUdpManager manager;

        internal NtwSnmpV1Manager(ISnmpUdpManager manager) {
            Guard.ArgumentNotNull(manager, "manager");
            this.manager = manager;
            this.snmpTypeConverter = new NtwSnmpTypeConverter();
        }

        public SnmpVersion VersionType {
            get { return SnmpVersion.Version1; }
        }

        public void Dispose() {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        public async Task<IEnumerable<ISnmpVariable>> SnmpGetAsync(DeviceAddress device, IEnumerable<string> objectIdentifiers, int timeout) {
            Guard.ArgumentNotNull(device, "device");
            Guard.ArgumentListNotNullOrEmpty(objectIdentifiers, "objectIdentifiers");
            List<ISnmpVariable> retrievedSnmpVariables = new List<ISnmpVariable>();
            // Each OID is sent as its own request, so a noSuchName for one OID does not lose the
            // others. If the response is null or its first entry is null, nothing is added. The
            // result can therefore hold fewer entries than were requested.
            foreach (var objectIdentifier in objectIdentifiers) {
                try {
                    Tracer.VerboseMsg("Calling Get with oid: " + objectIdentifier);
                    var returnedSnmpVariables = await this.manager.GetAsync(device, objectIdentifier, timeout);
                    if (returnedSnmpVariables != null && returnedSnmpVariables[0] != null) {
                        Tracer.VerboseMsg("Returned oid is " + returnedSnmpVariables[0].ObjectIdentifier);
                        // A response for a different OID is treated as a missing instance. A
                        // placeholder for the requested OID is added in its place.
                        if (objectIdentifier != returnedSnmpVariables[0].ObjectIdentifier) {
                            Tracer.InfoMsg("Request oid is different than response oid - " + objectIdentifier + " - " +
                                           returnedSnmpVariables[0].ObjectIdentifier);
                            retrievedSnmpVariables.Add(NtwNoSuchInstanceExceptionSnmpVariable.Create(objectIdentifier));
                        } else
                            retrievedSnmpVariables.Add(this.snmpTypeConverter.ConvertTo(returnedSnmpVariables[0]));
                    }
                } catch (SnmpManagementException e) {
                    // Only a noSuchName reply is swallowed here, and the loop then carries on with
                    // the next OID. Any other management failure ends the whole call.
                    if (ExceptionResolvesToNoSuchInstance(e)) {
                        var noSuchInstanceNtwSnmpVariable = NtwNoSuchInstanceExceptionSnmpVariable.Create(objectIdentifier);
                        Tracer.VerboseMsg("Returned oid is " + noSuchInstanceNtwSnmpVariable.ObjectIdentifier);
                        retrievedSnmpVariables.Add(noSuchInstanceNtwSnmpVariable);
                    }
                    else if (ExceptionResolvesToTimeout(e)) {
                        Tracer.DebugMsg("Snmp v1 SNMPManagementException - throwing DeviceTimeoutException");
                        throw new DeviceTimeoutException(e.Message);
                    }
                    else {
                        throw new SnmpException(e.Message);
                    }
                } catch (SocketException e) {
                    // Unresolvable hosts become HostNotFoundException. Other socket errors are
                    // rethrown unchanged, keeping their stack.
                    if (ExceptionResolvesToHostNotFound(e)) {
                        throw new HostNotFoundException();
                    }
                    Tracer.WarningMsg("Socket exception in SnmpGet", e);
                    throw;
                }
            }
            return retrievedSnmpVariables;
        }

        public async Task<ISnmpVariable> SnmpGetNextAsync(DeviceAddress device, string objectIdentifier, int timeout) {
            Guard.ArgumentNotNull(device, "device");
            Guard.ArgumentNotNullOrWhiteSpace(objectIdentifier, "objectIdentifier");

            try {
                var returnedSnmpVariables = await this.manager.GetNextAsync(device, objectIdentifier, timeout);
                // Only the first returned variable is converted, and any others are ignored.
                return this.snmpTypeConverter.ConvertTo(returnedSnmpVariables[0]);
            } catch (SnmpManagementException e) {
                // A noSuchName reply yields a placeholder carrying the requested OID rather than
                // an error.
                if (ExceptionResolvesToNoSuchInstance(e)) {
                    var noSuchInstanceNtwSnmpVariable = NtwNoSuchInstanceExceptionSnmpVariable.Create(objectIdentifier);
                    Tracer.VerboseMsg("Returned oid is " + noSuchInstanceNtwSnmpVariable.ObjectIdentifier);
                    return noSuchInstanceNtwSnmpVariable;
                } else if (ExceptionResolvesToTimeout(e)) {
                    Tracer.DebugMsg("Snmp v1 SNMPManagementException - throwing DeviceTimeoutException");
                    throw new DeviceTimeoutException(e.Message);
                }
                throw new SnmpException(e.Message);
            } catch (SocketException e) {
                if (ExceptionResolvesToHostNotFound(e)) {
                    throw new HostNotFoundException();
                }
                Tracer.WarningMsg("Socket exception in SnmpGet", e);
                throw;
            }
        }

        /// <summary>
        /// True only for a Response PDU whose error status is noSuchName. A missing message or any
        /// other PDU type gives false.
        /// </summary>
        private static bool ExceptionResolvesToNoSuchInstance(SnmpManagementException exception) {
            if (exception.SnmpMessage != null && exception.SnmpMessage.PDU.Type == PduType.Response) {
                var snmpMessage = exception.SnmpMessage.PDU as ResponsePdu;
                if (snmpMessage != null) {
                    Tracer.DebugMsg(snmpMessage.ErrorStatus.ToString());
                    if (snmpMessage.ErrorStatus == NetToolWorks.Snmp.SnmpErrorStatus.NoSuchName) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A failure that carries no SNMP message means no reply was received, and it is treated as
        /// a timeout.
        /// </summary>
        private static bool ExceptionResolvesToTimeout(SnmpManagementException exception) {
            if (exception.SnmpMessage == null) {
                return true;
            }
            return false;
        }

        protected virtual void Dispose(bool disposing) {
            // Clearing the reference makes a second Dispose call do nothing.
            if (disposing && this.manager != null) {
                this.manager.Dispose();
                this.manager = null;
            }
        }
    }

}
