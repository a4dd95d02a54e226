using System.Threading;

using NetToolWorks.Snmp;

namespace EapNetworkLib
{
    using EapNetworkLib.SnmpUdp;
    using System;

    /// <summary>
    /// Base Snmp manager implementation.  This class overrides the communications protocol so the 3rd party
    /// NetToolWorks Snmp Manager DLL is bypassed and we use the Snmp Udp client abstraction class instead.
    /// </summary>
    public abstract class SnmpUdpManagerBase
    {
        /// <summary>
        /// Shared by all UDP managers; Interlocked gives each request a distinct id across threads,
        /// and it wraps to negative values after int.MaxValue.
        /// </summary>
        private static int requestId;
        private ISnmpUdpClient snmpUdpClient;

        protected static int RequestID
        {
            get { return Interlocked.Increment(ref requestId); }
        }

        internal ISnmpUdpClient SnmpUdpClient
        {
            // When no client has been set, each read creates a new client, so separate requests do
            // not share one.
            private get { return snmpUdpClient ?? new SnmpUdpClient(); }
            set { snmpUdpClient = value ?? new SnmpUdpClient(); }
        }

        /// <summary>
        /// Gets the value of the object identifier.
        /// </summary>
        /// <param name="snmpCommunicationOptions">Describes the communication attempt characteristics.</param>
        /// <param name="oid">If the device is an MFP, valid options are:
        ///     MibObjects.Device.MachineObjectIdentifier
        ///     or MibObjects.Network.HostNameObjectIdentifier
        ///     or MibObjects.Network.IPAddressObjectIdentifier
        ///     or MibObjects.Printer.CartridgeMarkerSuppliesSerialNumberObjectIdentifeir
        /// </param>
        /// <returns>The value of the requested object identifier</returns>
        public virtual SnmpVariableCollection Get(SnmpCommunicationOptions snmpCommunicationOptions, string oid)
        {
            EapLog.EapNetworkLibLog.DebugFormat("  {0}.Get({1},{2},{3})", new object[] { this, snmpCommunicationOptions.DeviceAddress.HostAddress, oid, snmpCommunicationOptions.Timeout });

            // construct the SNMP request
            var request = new GetPdu { RequestID = RequestID };
            // A Get carries each identifier with a null value; the agent fills in the value in its
            // response.
            request.Variables.Add(new SnmpNullVariable(oid));

            return GetSnmpVariableCollection(snmpCommunicationOptions, request);
        }

        /// <summary>
        /// Get values from specified object identifiers.
        /// </summary>
        /// <param name="snmpCommunicationOptions">Describes the communication attempt characteristics.</param>
        /// <param name="oids">Array of the object identifiers.</param>
        /// <returns>Collection of the object identifier values.</returns>
        public virtual SnmpVariableCollection Get(SnmpCommunicationOptions snmpCommunicationOptions, string[] oids)
        {
            EapLog.EapNetworkLibLog.DebugFormat("  {0}.Get({1},{2} oids,{3})", new object[] { this, snmpCommunicationOptions.DeviceAddress.HostAddress, oids.Length, snmpCommunicationOptions.Timeout });

            // construct the SNMP request
            var request = new GetPdu { RequestID = RequestID };
            foreach (string oid in oids)
            {
                EapLog.EapNetworkLibLog.DebugFormat("    {0}.Get({1})", this, oid);
                request.Variables.Add(new SnmpNullVariable(oid));
            }

            return GetSnmpVariableCollection(snmpCommunicationOptions, request);
        }

        /// <summary>
        /// Gets the next object identifier from the device, and the value of the object identifier.
        /// NOTE:  This method performs a snmp getnext...you will want to process the OID received in the SnmpVariable...NOT
        /// the OID specified in the parameter passed to this GetNext method.
        /// </summary>
        /// <param name="snmpCommunicationOptions">Describes the communication attempt characteristics.</param>
        /// <param name="oid">Describes the MIB object identifier from which this method shall get the next value from.  Note
        /// that the SNMP Agent will return the OID of the object that follows the OID specified in this parameter.</param>
        /// <returns>Collection of the next object identifier values.</returns>
        public virtual SnmpVariableCollection GetNext(SnmpCommunicationOptions snmpCommunicationOptions, string oid)
        {
            EapLog.EapNetworkLibLog.DebugFormat("  {0}.GetNext({1},{2},{3})", new object[] { this, snmpCommunicationOptions.DeviceAddress.HostAddress, oid, snmpCommunicationOptions.Timeout });

            // construct the SNMP request
            var request = new GetNextPdu { RequestID = RequestID };
            request.Variables.Add(new SnmpNullVariable(oid));

            return GetSnmpVariableCollection(snmpCommunicationOptions, request);
        }

        /// <summary>
        /// Tries to put a value into the specified location.
        /// </summary>
        /// <param name="snmpCommunicationOptions">Describes the communication attempt characteristics.</param>
        /// <param name="variables">Array of the oids and new values to set.</param>
        /// <returns>Collection of the result response.</returns>
        public virtual SnmpVariableCollection Set(SnmpCommunicationOptions snmpCommunicationOptions, SnmpVariableCollection variables)
        {
            EapLog.EapNetworkLibLog.DebugFormat("  {0}.Set({1},{2} oids,{3})", new object[] { this, snmpCommunicationOptions.DeviceAddress.HostAddress, variables.Count, snmpCommunicationOptions.Timeout });

            // construct the SNMP request
            var request = new SetPdu { RequestID = RequestID, Variables = variables };

            return GetSnmpVariableCollection(snmpCommunicationOptions, request);
        }

        /// <summary>
        /// Performs an Snmp walk for the given root oid.
        /// </summary>
        /// <param name="snmpCommunicationOptions">Describes the communication attempt characteristics.</param>
        /// <param name="oid">Root oid on which the walk will begin.  This walk will dig deeper into the OID tree, but will
        /// stay within the hierarchy limits in which this root OID defines.</param>
        /// <returns>Collection of the next object identifier values found by the walk.</returns>
        public virtual SnmpVariableCollection Walk(SnmpCommunicationOptions snmpCommunicationOptions, string oid)
        {
            try
            {
                EapLog.EapNetworkLibLog.Verbose("UDP Snmp.Walk device address="+snmpCommunicationOptions.DeviceAddress.HostAddress+" rootoid="+oid+" timeout="+snmpCommunicationOptions.Timeout.ToString());
                var variableCollection = new SnmpVariableCollection();
                var variables = GetNext(snmpCommunicationOptions, oid);

                // Unlike the NetToolWorks-based walk, each step uses the caller's timeout
                // unchanged. The prefix test and the empty-response behaviour are the same.
                while ((variables[0].ObjectIdentifier + ".").StartsWith(oid + "."))
                {
                    variableCollection.Add(variables[0]);

                    // Grabs the next variable or throws SnmpException if it times out.  We need to wait the
                    // maximum period of time.
                    variables = GetNext(snmpCommunicationOptions, variables[0].ObjectIdentifier);
                }
                return variableCollection;
            }
            catch (Exception exp)
            {
                EapLog.EapNetworkLibLog.Warn("UDP Snmp.Walk exception with message=" + exp.Message + " thrown for the device address=" + snmpCommunicationOptions.DeviceAddress.HostAddress + " rootoid=" + oid + " timeout=" + snmpCommunicationOptions.Timeout.ToString());
                throw;
            }
        }

        protected abstract SnmpVariableCollection GetSnmpVariableCollection(SnmpCommunicationOptions snmpCommunicationOptions, CommonPduBase pdu);

        protected abstract void ThrowAuthenticationFailureException(Exception e);

        /// <summary>
        /// Creates an SNMP request and sends the message, returning the received result.
        /// </summary>
        /// <param name="snmpCommunicationOptions">Describes the communication attempt characteristics.</param>
        /// <param name="request">The request in a byte array format.</param>
        /// <returns>The SNMP response in a byte array format.</returns>
        protected byte[] ExecuteSnmpRequest(SnmpCommunicationOptions snmpCommunicationOptions, byte[] request)
        {
            // Total time can reach about TotalAttempts × (Timeout + 200 ms); for example, 3 ×
            // (6000 + 200) is 18600 ms.
            var result =
                SnmpUdpClient.Request(
                    snmpCommunicationOptions.DeviceAddress.HostAddress,
                    request,
                    snmpCommunicationOptions.Timeout,
                    snmpCommunicationOptions.TotalAttempts,
                    SnmpCommunicationOptions.DefaultAttemptDelay);

            // Assumes the client returned a byte array; a null result makes BitConverter throw
            // here, before the caller's null check.
            EapLog.EapNetworkLibLog.Verbose("SNMP response bytes {0x" + BitConverter.ToString(result).Replace("-", ", 0x") + "}");

            return result;
        }

        /// <summary>
        /// Any error status other than None in the response becomes SnmpSettingException, which
        /// includes the status and its index.
        /// </summary>
        protected static void ValidatePdu(CommonPduBase pdu)
        {
            if (pdu.ErrorStatus != SnmpErrorStatus.None)
            {
                throw new SnmpSettingException(string.Format("{0} error at index {1}", pdu.ErrorStatus, pdu.ErrorIndex));
            }
        }
    }
}
