namespace EapNetworkLib
{
    using log4net;
    using NetToolWorks.Snmp;
    using System;
    using System.Net;
    using System.Net.Http.Headers;
    using static System.FormattableString;

    /// <summary>
    /// Base <see cref="EapNetworkLib.SnmpWppManagerBase" />
    /// </summary>
    public abstract class SnmpWppManagerBase
    {
        /// <summary>
        /// Gets or sets the local end point.
        /// </summary>
        /// <value>The local end point.</value>
        public IPEndPoint LocalEndPoint { get; set; }

        /// <summary>
        /// Generates a unique request ID using an incremented static ID.
        /// </summary>
        /// <value>The RequestID.</value>
        public int RequestID => RequestId++;

        protected string OAuthToken { get; set; } = string.Empty;

        /// <summary>
        /// Backing field for EapWebClientFactory, created lazily on first use.
        /// </summary>
        private IEapWebClientFactory eapWebClientFactory;

        internal IEapWebClientFactory EapWebClientFactory
        {
            // Never returns null: the getter builds a default factory on first use, and setting
            // null restores the default.
            get =>
                this.eapWebClientFactory ?? (this.eapWebClientFactory = new EapWebClientFactory());
            set =>
                this.eapWebClientFactory = value ?? new EapWebClientFactory();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SnmpWppManagerBase"/> class.
        /// </summary>
        protected SnmpWppManagerBase()
        {
        }

        /// <summary>
        /// The request identifier
        /// </summary>
        protected static int RequestId = 1;

        /// <summary>
        /// Retrieves a single variable from the SNMP agent.
        /// </summary>
        /// <param name="snmpCommunicationOptions">The snmp communication options.</param>
        /// <param name="oid">The object identifier.</param>
        /// <returns>SnmpVariableCollection.</returns>
        public SnmpVariableCollection Get(SnmpCommunicationOptions snmpCommunicationOptions, string oid)
        {
            EapLog.EapNetworkLibLog.DebugFormat("  {0}.Get({1},{2},{3})", this, snmpCommunicationOptions.DeviceAddress.HostAddress, oid, snmpCommunicationOptions.Timeout);

            var getVarsPdu = new GetPdu { RequestID = this.RequestID };

            // A Get carries each OID with a null value; the agent fills in the values.
            getVarsPdu.Variables.Add(new SnmpNullVariable(oid));

            return this.GetSnmpVariableCollection(snmpCommunicationOptions, getVarsPdu);
        }

        /// <summary>
        /// Gets the specified SNMP communication options.
        /// </summary>
        /// <param name="snmpCommunicationOptions">The snmp communication options.</param>
        /// <param name="oids">The oids.</param>
        /// <returns>SnmpVariableCollection.</returns>
        public SnmpVariableCollection Get(SnmpCommunicationOptions snmpCommunicationOptions, string[] oids)
        {
            EapLog.EapNetworkLibLog.DebugFormat("  {0}.Get({1},{2} oids,{3})", this, snmpCommunicationOptions.DeviceAddress.HostAddress, oids.Length, snmpCommunicationOptions.Timeout);

            var getVarsPdu = new GetPdu { RequestID = this.RequestID };

            foreach (var oid in oids)
            {
                EapLog.EapNetworkLibLog.DebugFormat("    {0}.Get({1})", this, oid);

                getVarsPdu.Variables.Add(new SnmpNullVariable(oid));
            }

            return this.GetSnmpVariableCollection(snmpCommunicationOptions, getVarsPdu);
        }

        /// <summary>
        /// Gets the next.
        /// </summary>
        /// <param name="snmpCommunicationOptions">The snmp communication options.</param>
        /// <param name="oid">The object identifier.</param>
        /// <returns>SnmpVariableCollection.</returns>
        public SnmpVariableCollection GetNext(SnmpCommunicationOptions snmpCommunicationOptions, string oid)
        {
            EapLog.EapNetworkLibLog.DebugFormat("  {0}.GetNext({1},{2},{3})", this, snmpCommunicationOptions.DeviceAddress.HostAddress, oid, snmpCommunicationOptions.Timeout);

            var getNextPdu = new GetNextPdu { RequestID = this.RequestID };

            getNextPdu.Variables.Add(new SnmpNullVariable(oid));

            return this.GetSnmpVariableCollection(snmpCommunicationOptions, getNextPdu);
        }

        /// <summary>
        /// Sets the specified SNMP communication options.
        /// </summary>
        /// <param name="snmpCommunicationOptions">The snmp communication options.</param>
        /// <param name="variables">The variables.</param>
        /// <returns>SnmpVariableCollection.</returns>
        public SnmpVariableCollection Set(SnmpCommunicationOptions snmpCommunicationOptions, SnmpVariableCollection variables)
        {
            EapLog.EapNetworkLibLog.DebugFormat("  {0}.Set({1},{2} oids,{3})", this, snmpCommunicationOptions.DeviceAddress.HostAddress, variables.Count, snmpCommunicationOptions.Timeout);

            // The caller's collection is placed directly in the PDU, and its values are what get
            // written.
            var setPdu = new SetPdu { RequestID = this.RequestID, Variables = variables };

            return this.GetSnmpVariableCollection(snmpCommunicationOptions, setPdu);
        }

        /// <summary>
        /// Walks an OID using GetNext.
        /// </summary>
        /// <param name="snmpCommunicationOptions">The snmp communication options.</param>
        /// <param name="oid">The object identifier.</param>
        /// <returns>SnmpVariableCollection.</returns>
        public SnmpVariableCollection Walk(SnmpCommunicationOptions snmpCommunicationOptions, string oid)
        {
            try
            {
                EapLog.EapNetworkLibLog.Verbose("WPP Snmp.Walk device address=" + snmpCommunicationOptions.DeviceAddress.HostAddress + " rootoid=" + oid + " timeout=" + snmpCommunicationOptions.Timeout.ToString());
                var results = new SnmpVariableCollection();

                var next = this.GetNext(snmpCommunicationOptions, oid);

                // The walk stops at the first OID outside the root subtree. The prefix test
                // includes the trailing dot, so root "1.3.6.1.2.1.1" does not match "1.3.6.1.2.1.10". A null or
                // empty reply throws here and is logged and rethrown below.
                while (next[0].ObjectIdentifier.StartsWith(oid + ".", StringComparison.Ordinal))
                {
                    results.Add(next[0]);

                    next = this.GetNext(snmpCommunicationOptions, next[0].ObjectIdentifier);
                }

                return results;
            }
            catch (Exception e)
            {
                EapLog.EapNetworkLibLog.Warn("WPP Snmp.Walk exception with message=" + e.Message + " thrown for the device address=" + snmpCommunicationOptions.DeviceAddress.HostAddress + " rootoid=" + oid + " timeout=" + snmpCommunicationOptions.Timeout.ToString());

                throw;
            }
        }

        /// <summary>
        /// Performs the specified SNMP request with error handling.
        /// </summary>
        /// <param name="snmpCommunicationOptions">The snmp communication options.</param>
        /// <param name="request">The request.</param>
        /// <returns>The response data.</returns>
        /// <exception cref="EapNetworkException">
        /// The exceptions.
        /// </exception>
        protected byte[] ExecuteSnmpRequest(SnmpCommunicationOptions snmpCommunicationOptions, byte[] request)
        {
            EapHttpResponseMessage<byte[]> responseBytes = null;
            // SNMP bytes are tunnelled as an HTTP POST body to the device's /snmp endpoint over
            // plain http.
            var snmpWppUrl = Invariant($"http://{snmpCommunicationOptions.DeviceAddress.HostAddress}/snmp");
            var webClient = this.EapWebClientFactory.Create(snmpCommunicationOptions.DeviceAddress.HostAddress, null, null);

            string exceptionMessagePrefix = null;
            try
            {
                // Fixed guest account with an empty password; only the OAuth token varies between
                // managers.
                var requestMessage = EapHttpRequestMessage.Create(System.Net.Http.HttpMethod.Post, snmpWppUrl, new NetLibDeviceCredentials { AdminUserName = "guest", AdminPassword = string.Empty, OAuthToken = this.OAuthToken });
                requestMessage.Content = new System.Net.Http.ByteArrayContent(request);
                requestMessage.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                // The prefix is set after the request is built, so a failure raised before this
                // line is reported with a null prefix.
                exceptionMessagePrefix = "    src=snmpwpp url=" + snmpWppUrl + " ";
                responseBytes = webClient.UploadData(requestMessage);

                EapLog.EapNetworkLibLog.Debug($"{exceptionMessagePrefix} = {responseBytes.Content.Length} byte response");
            }
            catch (EapWebProtocolException webProtocolException)
            {
                var message = $"{exceptionMessagePrefix} status={webProtocolException.Status}, reason={webProtocolException.Reason}, message={webProtocolException.Message}";

                // 401 means the OAuth token was rejected.
                if (webProtocolException.Status == HttpStatusCode.Unauthorized)
                {
                    throw new EapOAuthAccessException(webProtocolException.Message, webProtocolException);
                }

                // A 403 with no body is also treated as an OAuth failure; a 403 with a body is
                // logged and reported as resource-not-found.
                if (webProtocolException.Status == HttpStatusCode.Forbidden)
                {
                    if (string.IsNullOrEmpty(webProtocolException.Content))
                    {
                        throw new EapOAuthAccessException(message, webProtocolException);
                    }

                    EapLog.EapNetworkLibLog.Info(message + ", content=" + webProtocolException.Content);
                    throw new EapResourceNotFoundException(string.Empty);
                }

                // 404 and 405 mean the device has no SNMP-over-web endpoint, so callers can fall
                // back to another transport.
                if (webProtocolException.Status == HttpStatusCode.NotFound || webProtocolException.Status == HttpStatusCode.MethodNotAllowed)
                {
                    EapLog.EapNetworkLibLog.Error(message);
                    throw new EapSnmpOverWppNotSupportedException(message, webProtocolException);
                }

                if (webProtocolException.Status == HttpStatusCode.InternalServerError)
                {
                    EapLog.EapNetworkLibLog.Error(message);
                    throw new EapNetworkException(message, webProtocolException);
                }

                throw new EapNetworkException(message, webProtocolException);
            }
            catch (EapWebException webException)
            {
                var message = $"{exceptionMessagePrefix} status={webException.Status}, reason={webException.Reason}, exceptionType= {webException.GetType().Name}, message={webException.Message}";

                if (webException.Status == WebExceptionStatus.Timeout)
                {
                    // The message contains no {0} placeholder, so Format leaves it unchanged;
                    // braces inside the message text would make Format throw.
                    var timeoutMessage = string.Format(message, webException.Status);
                    EapLog.EapNetworkLibLog.InfoFormat(timeoutMessage);
                    throw new EapSnmpOverHttpTimeoutException(timeoutMessage);
                }

                // Connection-level failures are rethrown without the inner exception; any other
                // status keeps it.
                if (webException.Status == WebExceptionStatus.ConnectFailure
                    || webException.Status == WebExceptionStatus.ReceiveFailure
                    || webException.Status == WebExceptionStatus.SendFailure
                    || webException.Status == WebExceptionStatus.PipelineFailure
                    || webException.Status == WebExceptionStatus.RequestCanceled
                    || webException.Status == WebExceptionStatus.ConnectionClosed
                    || webException.Status == WebExceptionStatus.ConnectionClosed
                    || webException.Status == WebExceptionStatus.KeepAliveFailure
                    || webException.Status == WebExceptionStatus.Pending
                    || webException.Status == WebExceptionStatus.UnknownError)
                {
                    EapLog.EapNetworkLibLog.Error(message);
                    throw new EapNetworkException(message);
                }

                EapLog.EapNetworkLibLog.Error(message);
                throw new EapNetworkException(message, webException);
            }

            // Null only if the client returned a null message; callers treat null as "no
            // response".
            return responseBytes?.Content;
        }

        /// <summary>
        /// Performs the specified SNMP request with error handling.
        /// </summary>
        /// <param name="snmpCommunicationOptions">The snmp communication options.</param>
        /// <param name="pdu">The PDU.</param>
        /// <returns>SnmpVariableCollection.</returns>
        protected abstract SnmpVariableCollection GetSnmpVariableCollection(SnmpCommunicationOptions snmpCommunicationOptions, CommonPduBase pdu);

        /// <summary>
        /// Validates the PDU.
        /// </summary>
        /// <param name="pdu">The PDU.</param>
        /// <exception cref="SnmpSettingException">Exception for SNMP-specific errors</exception>
        protected static void ValidatePdu(CommonPduBase pdu)
        {
            // Any nonzero SNMP error status, such as noSuchName or readOnly, fails the whole
            // request; ErrorIndex is the 1-based position of the offending variable.
            if (pdu.ErrorStatus != 0)
            {
                throw new SnmpSettingException($"{pdu.ErrorStatus} error at index {pdu.ErrorIndex}");
            }
        }
    }
}
