namespace EapNetworkLib
{
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using NetToolWorks.Snmp;

    /// <summary>
    /// Class providing some of the Snmp functionality described in Request For Comments 3416(Version 3) to
    /// the device's HTTP snmp endpoint.
    /// </summary>
    public abstract class SnmpUsbManagerBase
    {
        private IEapWebClientFactory eapWebClientFactory;

        public IPEndPoint LocalEndPoint { get; set; }

        /// <summary>
        /// The counter is static and shared by all USB managers of every version. It is incremented
        /// without synchronization, and because the property hands out the value before
        /// incrementing, the first ID is 1.
        /// </summary>
        protected static int RequestId = 1;

        public int RequestID => RequestId++;

        internal IEapWebClientFactory EapWebClientFactory
        {
            get
            {
                // The default factory is created lazily on first use.
                return this.eapWebClientFactory ?? (this.eapWebClientFactory = new EapWebClientFactory());
            }
            set
            {
                // Used for testing.
                this.eapWebClientFactory = value ?? new EapWebClientFactory();
            }
        }

        protected SnmpUsbManagerBase()
        {
        }

        /// <summary>
        /// The common functionality for Snmp.Get supporting multiple versions.
        /// </summary>
        /// <param name="snmpCommunicationOptions">
        /// The communication options to use.
        /// </param>
        /// <param name="oid">
        /// The OID to query.
        /// </param>
        /// <returns>
        /// SnmpVariableCollection with appropriate oid's and their values.
        /// </returns>
        public SnmpVariableCollection Get(SnmpCommunicationOptions snmpCommunicationOptions, string oid)
        {
            EapLog.EapNetworkLibLog.DebugFormat($"  {this}.Get({snmpCommunicationOptions.DeviceAddress.HostAddress},{oid},{snmpCommunicationOptions.Timeout})");
            var pdu = new GetPdu { RequestID = this.RequestID };
            // A Get binds each OID to a null value, and the agent fills in the values.
            pdu.Variables.Add(new SnmpNullVariable(oid));
            return this.GetSnmpVariableCollection(snmpCommunicationOptions, pdu);
        }

        /// <summary>
        /// The common functionality for Snmp.Get supporting multiple versions.
        /// </summary>
        /// <param name="snmpCommunicationOptions">
        /// The options to use during the network communication.
        /// </param>
        /// <param name="oids">
        /// An array of SnmpVariable objects used for variable bindings for the SNMP packet.
        /// </param>
        /// <returns>
        /// SnmpVariableCollection with appropriate oid's and their values.
        /// </returns>
        public SnmpVariableCollection Get(SnmpCommunicationOptions snmpCommunicationOptions, string[] oids)
        {
            EapLog.EapNetworkLibLog.DebugFormat($"  {this}.Get({snmpCommunicationOptions.DeviceAddress.HostAddress},{oids.Length} oids,{snmpCommunicationOptions.Timeout})");
            var pdu = new GetPdu { RequestID = this.RequestID };
            foreach (string oid in oids)
            {
                EapLog.EapNetworkLibLog.DebugFormat($"    {this}.Get({oid})");
                pdu.Variables.Add(new SnmpNullVariable(oid));
            }

            return this.GetSnmpVariableCollection(snmpCommunicationOptions, pdu);
        }

        /// <summary>
        /// The common functionality for Snmp.GetNext supporting multiple versions.
        /// </summary>
        /// <param name="snmpCommunicationOptions">
        /// The options to use during the network communication.
        /// </param>
        /// <param name="oid">
        /// The OID to query.
        /// </param>
        /// <returns>
        /// SnmpVariableCollection with appropriate oid's and their values.
        /// </returns>
        public SnmpVariableCollection GetNext(SnmpCommunicationOptions snmpCommunicationOptions, string oid)
        {
            EapLog.EapNetworkLibLog.DebugFormat($"  {this}.GetNext({snmpCommunicationOptions.DeviceAddress.HostAddress},{oid},{snmpCommunicationOptions.Timeout})");
            var pdu = new GetNextPdu { RequestID = this.RequestID };
            pdu.Variables.Add(new SnmpNullVariable(oid));
            return this.GetSnmpVariableCollection(snmpCommunicationOptions, pdu);
        }

        /// <summary>
        /// The common functionality for Snmp.Set supporting multiple versions.
        /// </summary>
        /// <param name="snmpCommunicationOptions">
        /// The options to use during the network communication.
        /// </param>
        /// <param name="variables">
        /// An array of SnmpVariable objects used for variable bindings for the SNMP packet.
        /// </param>
        /// <returns>
        /// SnmpVariableCollection with appropriate oid's and their values.
        /// </returns>
        public SnmpVariableCollection Set(SnmpCommunicationOptions snmpCommunicationOptions, SnmpVariableCollection variables)
        {
            EapLog.EapNetworkLibLog.DebugFormat($"  {this}.Set({snmpCommunicationOptions.DeviceAddress.HostAddress},{variables.Count} oids,{snmpCommunicationOptions.Timeout})");
            // The caller's collection becomes the PDU variables directly.
            var pdu = new SetPdu { RequestID = this.RequestID, Variables = variables };

            return this.GetSnmpVariableCollection(snmpCommunicationOptions, pdu);
        }

        /// <summary>
        /// The common functionality for Snmp.Walk supporting multiple versions.
        /// </summary>
        /// <param name="snmpCommunicationOptions">
        /// The options to use during the network communication.
        /// </param>
        /// <param name="oid">
        /// The OID to walk.
        /// </param>
        /// <returns>
        /// SnmpVariableCollection with all the appropriate oid's and their values.
        /// </returns>
        public SnmpVariableCollection Walk(SnmpCommunicationOptions snmpCommunicationOptions, string oid)
        {
            // Every failure is logged with the device address and root OID, then rethrown.
            try
            {
                EapLog.EapNetworkLibLog.Verbose("USB Snmp.Walk device address=" + snmpCommunicationOptions.DeviceAddress.HostAddress + " rootoid=" + oid + " timeout=" + snmpCommunicationOptions.Timeout);
                var result = new SnmpVariableCollection();
                SnmpVariableCollection walkResults = this.GetNext(snmpCommunicationOptions, oid);
                // The walk stops at the first OID outside the root subtree. The prefix test
                // includes the trailing dot, so for root "1.2.3" an OID of "1.2.30" is outside. Only the
                // first variable of each response is read.
                while (walkResults[0].ObjectIdentifier.StartsWith(oid + ".", StringComparison.Ordinal))
                {
                    result.Add(walkResults[0]);
                    walkResults = this.GetNext(snmpCommunicationOptions, walkResults[0].ObjectIdentifier);
                }

                return result;
            }
            catch (Exception ex)
            {
                EapLog.EapNetworkLibLog.Warn("USB Snmp.Walk exception with message=" + ex.Message + " thrown for the device address=" + snmpCommunicationOptions.DeviceAddress.HostAddress + " rootoid=" + oid + " timeout=" + snmpCommunicationOptions.Timeout);
                throw;
            }
        }

        /// <summary>
        /// Common protocol manager functionality for the different supported versions. Uses
        /// cached user network credentials. After sending the HTTP request, the SNMP response
        /// is returned from the server.
        /// </summary>
        /// <param name="snmpCommunicationOptions">
        /// The options to use during the network communication.
        /// </param>
        /// <param name="request">
        /// An SNMP request in byte-encoded format.
        /// </param>
        /// <returns>The SNMP response to the request.</returns>
        protected byte[] ExecuteSnmpRequest(SnmpCommunicationOptions snmpCommunicationOptions, byte[] request)
        {
            EapHttpResponseMessage<Byte[]> result;
            // Every version sends its encoded SNMP message as the body of a POST to this device's
            // /snmp path over plain HTTP.
            string uriString = $"http://{snmpCommunicationOptions.DeviceAddress.HostAddress}/snmp";

            var client = this.EapWebClientFactory.Create(snmpCommunicationOptions.DeviceAddress.HostAddress, null, null);

            string requestString = null;
            try
            {
                // Empty admin credentials are sent with the request.
                var httpMessage = EapHttpRequestMessage.Create(HttpMethod.Post, uriString, new NetLibDeviceCredentials { AdminUserName = "", AdminPassword = "" });
                // The timeout is a fixed 30 seconds and is not taken from
                // snmpCommunicationOptions.Timeout.
                httpMessage.Timeout = (int)TimeSpan.FromSeconds(30).TotalSeconds;

                httpMessage.Content = new ByteArrayContent(request);
                httpMessage.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");

                requestString = "    src=snmpusb"
                                + " url=" + uriString
                                + " ";

                // Invoke the SNMP request
                result = UploadData(client, httpMessage);
                EapLog.EapNetworkLibLog.Debug($"{requestString} = {result.Content?.Length} byte response");
            }
            catch (EapWebProtocolException fe)
            {
                string message = $"{requestString} status={fe.Status}, reason={fe.Reason}, message={fe.Message}";
                // Bearer-authenticated responses are handled first, so a 401 or 403 with bearer
                // authentication never reaches the generic status mapping below.
                if (fe.AuthenticationType == AuthenticationType.Bearer)
                {
                    if (fe.Status == HttpStatusCode.Unauthorized)
                    {
                        throw new EapOAuthAccessException(fe.Message, fe);
                    }

                    if (fe.Status == HttpStatusCode.Forbidden)
                    {
                        // A bearer 403 with no body is treated as an access failure, while a
                        // bearer 403 with a body is treated as a missing resource.
                        if (string.IsNullOrEmpty(fe.Content))
                        {
                            throw new EapOAuthAccessException(message, fe);
                        }

                        EapLog.EapNetworkLibLog.Info(message + ", content=" + fe.Content);

                        // Special case interpret 403s with content as a resource not found error.
                        throw new EapResourceNotFoundException(string.Empty);
                    }
                }

                if (fe.Status == HttpStatusCode.Forbidden)
                {
                    EapLog.EapNetworkLibLog.Error($"{message}");
                    // Each version decides what a 403 means. Version 3 reports bad credentials,
                    // and the community versions report a timeout.
                    this.ThrowAuthenticationFailureException(fe);
                }
                else if (fe.Status == HttpStatusCode.NotFound)
                {
                    EapLog.EapNetworkLibLog.Error($"{message}");
                    throw new EapResourceNotFoundException(message, fe);
                }
                else if (fe.Status == HttpStatusCode.InternalServerError)
                {
                    EapLog.EapNetworkLibLog.Error($"{message}");
                    throw new EapNetworkException(message, fe);
                }
                else if (fe.Status == HttpStatusCode.Gone)
                {
                    // Hopefully infrequent.
                    throw new EapConnectionException("USB device disconnected.");
                }

                // HTTP statuses not handled above, including a non-bearer 401, become a generic
                // network error.
                throw new EapNetworkException(message, fe);
            }
            catch (EapWebException ewe)
            {
                string message = $"{requestString} WebExceptionStatus={ewe.Status}, exceptionType= {ewe.GetType().Name}, exceptionMessage= {ewe.Message}";
                if (ewe.Status == WebExceptionStatus.Timeout)
                {
                    // The message contains no format placeholders, so it is used as is.
                    string exceptionMessage = string.Format(message, ewe.Status);
                    EapLog.EapNetworkLibLog.InfoFormat(exceptionMessage);
                    throw new EapSnmpTimeoutException(exceptionMessage);
                }

                // These statuses mean the connection itself failed, so they map to a connection
                // error rather than a network error.
                if (ewe.Status == WebExceptionStatus.ConnectFailure || ewe.Status == WebExceptionStatus.ReceiveFailure || ewe.Status == WebExceptionStatus.SendFailure || ewe.Status == WebExceptionStatus.PipelineFailure || ewe.Status == WebExceptionStatus.RequestCanceled || ewe.Status == WebExceptionStatus.ConnectionClosed || ewe.Status == WebExceptionStatus.ConnectionClosed || ewe.Status == WebExceptionStatus.KeepAliveFailure || ewe.Status == WebExceptionStatus.Pending || ewe.Status == WebExceptionStatus.UnknownError)
                {
                    EapLog.EapNetworkLibLog.Error($"{message}");
                    throw new EapConnectionException($"{message}");
                }

                EapLog.EapNetworkLibLog.Error($"{message}");
                throw new EapNetworkException(message, ewe);
            }

            return result.Content;
        }

        private static EapHttpResponseMessage<Byte[]> UploadData(IEapWebClient client, EapHttpRequestMessage request)
        {
            try
            {
                return client.UploadData(request);
            }
            finally
            {
                // The request content is disposed whether or not the upload succeeds.
                request.Content?.Dispose();
            }
        }

        protected abstract SnmpVariableCollection GetSnmpVariableCollection(SnmpCommunicationOptions snmpCommunicationOptions, CommonPduBase pdu);

        protected static void ValidatePdu(CommonPduBase pdu)
        {
            // Any nonzero error status in the response fails the whole request, and the failing
            // variable is identified by ErrorIndex.
            if (pdu.ErrorStatus != 0)
            {
                throw new SnmpSettingException($"{pdu.ErrorStatus} error at index {pdu.ErrorIndex}");
            }
        }

        /// <summary>
        /// Implementations must throw. ExecuteSnmpRequest relies on this call for a 403 and does
        /// not itself throw after it.
        /// </summary>
        protected abstract void ThrowAuthenticationFailureException(Exception e);
    }
}
