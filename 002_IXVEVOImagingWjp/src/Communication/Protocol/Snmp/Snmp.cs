namespace IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.NetworkInformation;

    using IXVEVO.Imaging.Wjp.Communication.Throttle;
    using IXVEVO.Imaging.Wjp.Core.Framework.Utility;
    using IXVEVO.Imaging.Wjp.Discovery.Manager;
    using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;
    using NetToolWorks.Snmp;
    using NetToolWorks.Snmp.Management;

    /// <summary>
    /// A concrete wrapper for Snmp communication.
    /// </summary>
    public class Snmp : ISnmp
    {
        /// <summary>
        /// Retry's setting string constant
        /// </summary>
        private const string retriesSetting = "SnmpRetries";

        /// <summary>
        /// V1 Timeout setting string constant
        /// </summary>
        private const string timeoutV1Setting = "Snmpv1Timeout";

        /// <summary>
        /// V3 Timeout setting string constant
        /// </summary>
        private const string timeoutV3Setting = "Snmpv3Timeout";

        /// <summary>
        /// Port setting string constant
        /// </summary>
        private const string portSetting = "SnmpPort";

        /// <summary>
        /// Packet size setting string constant
        /// </summary>
        private const string packetSizeSetting = "SnmpMaxPacketSize";

        /// <summary>
        /// MaxConcurrentOids setting string constant
        /// </summary>
        private const string maxConcurrentOids = "Snmp.MaxConcurrentOids";

        /// <summary>
        /// Default retries setting.
        /// </summary>
        private const int defaultRetries = 3;

        /// <summary>
        /// Default V1 timeout setting.
        /// </summary>
        private const int defaultV1Timeout = 500;

        /// <summary>
        /// Default V3 timeout setting.
        /// </summary>
        private const int defaultV3Timeout = 1000;

        /// <summary>
        /// Default port setting.
        /// </summary>
        private const int defaultPort = 161;

        /// <summary>
        /// Default packet size setting.
        /// </summary>
        private const int defaultPacketSize = 4096;

        /// <summary>
        /// Default max concurrent number of Oids request per call.
        /// </summary>
        private const int defaultMaxConcurrentOids = 25;

        /// <summary>
        /// The IXVEVO enterprise OID.
        /// </summary>
        private const string HPEnterpriseOid = "1.3.6.1.4.1.11";

        /// <summary>
        /// Stores the random number generator.
        /// </summary>
        private readonly System.Random random;

        /// <summary>
        /// Stores the communication settings for Snmp.
        /// </summary>
        private readonly CommunicationSettings settings;

        /// <summary>
        /// Stores the snmp per IP throttle
        /// </summary>
        private readonly IThrottle throttle;

        /// <summary>
        /// The protocol helper instance.
        /// </summary>
        private readonly ProtocolHelper protocolHelper;

        /// <summary>
        /// Snmp Oids of the usm statistics indicating credential failures
        /// </summary>
        private const string UsmUnknownUserNames = "1.3.6.1.6.3.15.1.1.3.0", UsmWrongDigests = "1.3.6.1.6.3.15.1.1.5.0";

        /// <summary>
        /// The tracer instance.
        /// </summary>
        private static readonly ITracer tracer = InstrumentationFactory.CreateTracer(typeof(Snmp));

        /// <summary>
        /// Initializes a new instance of the Snmp class.
        /// </summary>
        /// <param name="iThrottle">A instance of <see cref="IThrottle"/></param>
        public Snmp(IPThrottle iThrottle)
        {
            Guard.ArgumentNotNull(iThrottle, "iThrottle");

            this.throttle = iThrottle;
            this.random = new Random();
            this.settings = new CommunicationSettings("Snmp");
            this.protocolHelper = new ProtocolHelper();
        }

        #region ISnmp Members - Defaults

        /// <summary>
        /// Gets or sets the number of retries to be used if required.
        /// </summary>
        public int Retries
        {
            get
            {
                return settings.GetIntSetting(retriesSetting, defaultRetries);
            }

            set
            {
                settings.SetSetting(retriesSetting, value);
            }
        }

        /// <summary>    
        /// Gets or sets the timeout for a request.    
        /// </summary>    
        public int TimeoutV1
        {
            get
            {
                return settings.GetIntSetting(timeoutV1Setting, defaultV1Timeout);
            }

            set
            {
                settings.SetSetting(timeoutV1Setting, value);
            }
        }

        /// <summary>    
        /// Gets or sets the timeout for a request.    
        /// </summary>    
        public int Timeout
        {
            get
            {
                return this.TimeoutV1;
            }

            set
            {
                this.TimeoutV1 = value;
            }
        }


        /// <summary>    
        /// Gets or sets the timeout for a request.    
        /// </summary>    
        public int TimeoutV3
        {
            get
            {
                return settings.GetIntSetting(timeoutV3Setting, defaultV3Timeout);
            }

            set
            {
                settings.SetSetting(timeoutV3Setting, value);
            }
        }

        /// <summary>    
        /// Gets or sets the port used for sending Snmp requests.
        /// </summary>    
        public int DefaultPort
        {
            get
            {
                return settings.GetIntSetting(portSetting, defaultPort);
            }

            set
            {
                settings.SetSetting(portSetting, value);
            }
        }

        /// <summary>    
        /// Gets or sets the maximum packet size to be used.    
        /// </summary>    
        public int MaxPacketSize
        {
            get
            {
                return settings.GetIntSetting(packetSizeSetting, defaultPacketSize);
            }

            set
            {
                settings.SetSetting(packetSizeSetting, value);
            }
        }

        /// <summary>    
        /// Gets or sets number of concurrent Oids to be requested in one SnmpRequest.   
        /// </summary>    
        public int MaxConcurrentOids
        {
            get
            {
                return settings.GetIntSetting(maxConcurrentOids, defaultMaxConcurrentOids);
            }

            set
            {
                settings.SetSetting(maxConcurrentOids, value);
            }
        }
        #endregion

        #region ISnmp Members

        /// <summary>
        /// Returns the requested values.        
        /// </summary>
        /// <param name="args">Args.</param>
        /// <returns>Returns the results of the Snmp operation.</returns>
        public SnmpResults SnmpRequest(BaseSnmpArgs args)
        {
            tracer.Debug("SnmpLib SnmpRequest() - ENTRY");
            if (args == null)
            {
                tracer.Debug("SnmpLib SnmpRequest() - argument exception occured.");
                throw new ArgumentNullException("args");
            }

            // The throttle slot is keyed by the address text, so requests to one device share a
            // single limit while other devices proceed.
            string remoteAddress = (string)(AbstractIPAddress)args.Address;
            try
            {
                //Since this api is a Blocking API, Wait until queue is free!!
                throttle.WaitOne(remoteAddress);
            }
            catch (System.TimeoutException)
            {
                tracer.Debug("SnmpLib SnmpRequest() - Timeout exception occured.");
                throw new SnmpTimeoutException("SnmpLib SnmpRequest() - Throttle timedout");
            }
            
            try
            {
                // The first pass may put all OIDs in one batch, capped by MaxConcurrentOids; the
                // overload below halves the batch size on TooBig.
                return SnmpRequest(args, args.Count);
            }
            finally
            {
                //Release the IP address resource after the SNMP communication request completes
                throttle.Release(remoteAddress);

                tracer.Debug("SnmpLib SnmpRequest() - EXIT");
            }
        }

        /// <summary>
        /// Returns the requested values.        
        /// </summary>
        /// <param name="args">Args.</param>
        /// <param name="maxConcurrentOid">maxConcurrentOID to be used for the first request.</param>
        /// <returns>Returns the results of the Snmp operation.</returns>
        private SnmpResults SnmpRequest(BaseSnmpArgs args, int maxConcurrentOid)
        {
            int index = 0, count;
            // Example: with 60 OIDs and a limit of 25, the batches are 25, 25 and 10, the last
            // trimmed by the check inside the loop.
            count = MaxConcurrentOids > maxConcurrentOid ? maxConcurrentOid : MaxConcurrentOids;
            SnmpResults results = new SnmpResults();
            results.RequestArgs = args;

            try
            {
                List<string> oids = null;

                while (index < args.Count)
                {
                    oids = new List<string>();

                    if ((count + index) > args.Count)
                    {
                        count = args.Count - index;
                    }

                    for (int i = 0; i < count; i++)
                    {
                        oids.Add(args[index + i].Oid);
                    }

                    this.ProcessRequest(args, oids.ToArray(), results);

                    index = index + count;
                }
            }
            catch (SnmpTooBigDataException)
            {
                // Halving drives the sizes toward one, for example 25, 12, 6, 3, 1. Below one, the
                // TooBig error is passed up to the caller.
                maxConcurrentOid = (maxConcurrentOid / 2);

                // If the Response made by a group of OIDs is too big, minimum OIDs in a group are 1.
                if (maxConcurrentOid == 0)
                {
                    throw;
                }

                // The retry starts over from the first OID with an empty result set, so replies
                // from the batches that succeeded are requested again.
                results = this.SnmpRequest(args, maxConcurrentOid);
            }

            return results;
        }

        /// <summary>
        /// Processes the request.
        /// </summary>
        /// <param name="args">Input Argumets.</param>
        /// <param name="arrOIDs">Request oids.</param>
        /// <param name="results">Results.</param>
        private void ProcessRequest(BaseSnmpArgs args, string[] arrOIDs, SnmpResults results)
        {
            tracer.Debug("SnmpLib ProcessRequest() - ENTRY");            
            string remoteAddress = (string)(AbstractIPAddress)args.Address;
            bool isIPv6Address = this.protocolHelper.IsValidIPv6Address(remoteAddress);

            ManagerFactory mgrFactory = null;
            IManager mgr = null;

            // A zero or negative retry count in args falls back to the configured setting; if that
            // is also zero or less, the loop never runs and nothing is requested.
            int retries = args.Retries <= 0 ? Retries : args.Retries;
            for (int i = 1; i <= retries; i++)
            {
                try
                {
                    mgrFactory = new ManagerFactory();

                    if (args is Snmpv1Args)
                    {
                        tracer.Debug("SnmpLib ProcessRequest() - Get V1 Manager");
                        // For IPv6 targets the manager binds to IPv6Any on an ephemeral port;
                        // without that binding the IPv6 overloads are not used.
                        mgr = isIPv6Address ? mgrFactory.GetVersion1Manager(((Snmpv1Args)args).CommunityName, new IPEndPoint(IPAddress.IPv6Any, 0))
                                            : mgrFactory.GetVersion1Manager(((Snmpv1Args)args).CommunityName);
                    }
                    else if (args is Snmpv2cArgs)
                    {
                        tracer.Debug("SnmpLib ProcessRequest() - Get V2 Manager");
                        mgr = isIPv6Address ? mgrFactory.GetVersion2CManager(((Snmpv2cArgs)args).CommunityName, new IPEndPoint(IPAddress.IPv6Any, 0))
                                            : mgrFactory.GetVersion2CManager(((Snmpv2cArgs)args).CommunityName);
                    }
                    else if (args is Snmpv3Args)
                    {
                        Snmpv3Args v3Args = args as Snmpv3Args;
                        SnmpContextInformation context = new SnmpContextInformation();
                        context.Name = v3Args.Context;
                        // Engine discovery may return null when it fails; the manager is then
                        // given a context with no engine ID.
                        context.EngineID = this.GetEngineID(remoteAddress, v3Args);

                        SnmpAuthenticationAlgorithm agreedAuthAlgorithm = SnmpAuthenticationAlgorithm.MD5;
                        // The credential's protocols are used as they are: MD5 or SHA for
                        // authentication, DES or AES for privacy.
                        if (v3Args.AuthProtocolType == SnmpV3AuthenticationProtocolType.SHA)
                        {
                            agreedAuthAlgorithm = SnmpAuthenticationAlgorithm.Sha1Authentication;
                        }

                        SnmpPrivacyAlgorithm agreedPrivacyAlgorithm = SnmpPrivacyAlgorithm.DES;
                        if (v3Args.PrivacyProtocolType == SnmpV3PrivacyProtocolType.AES)
                        {
                            agreedPrivacyAlgorithm = SnmpPrivacyAlgorithm.AesPrivacy;
                        }

                        tracer.Debug("SnmpLib ProcessRequest() - Get V3 Manager");
                        mgr = isIPv6Address ? mgrFactory.GetVersion3Manager(v3Args.Username, v3Args.AuthPassword, agreedAuthAlgorithm, v3Args.PrivatePassword, agreedPrivacyAlgorithm, context, new IPEndPoint(IPAddress.IPv6Any, 0))
                                            : mgrFactory.GetVersion3Manager(v3Args.Username, v3Args.AuthPassword, agreedAuthAlgorithm, v3Args.PrivatePassword, agreedPrivacyAlgorithm, context);
                    }
                    else
                    {
                        tracer.Debug("SnmpLib ProcessRequest() - Unsupported SnmpVersion" + args.GetType().ToString());
                        throw new SnmpException("ProcessRequest() - Unsupported SnmpVersion " + args.GetType().ToString());
                    }

                    SnmpVariableCollection responseVars = null;
                    if (args.Port == 0)
                    {
                        // Writes the default port back into args, so later retries and batches
                        // also see 161.
                        args.Port = defaultPort;
                    }

                    if (args.Type == SnmpRequestType.Get)
                    {
                        tracer.Debug("SnmpLib ProcessRequest() - Get of response variables for " + remoteAddress);
                        responseVars = mgr.Get(remoteAddress, args.Port, arrOIDs, args.Timeout);
                    }
                    else if (args.Type == SnmpRequestType.GetNext)
                    {
                        tracer.Debug("SnmpLib ProcessRequest() - Get Next of response variables for " + remoteAddress);
                        responseVars = mgr.GetNext(remoteAddress, args.Port, arrOIDs, args.Timeout);
                    }

                    tracer.Debug("SnmpLib ProcessRequest() - Copy Results of response variables for " + remoteAddress);
                    // If Type is neither Get nor GetNext, responseVars stays null and CopyResults
                    // fails; that failure surfaces as a generic SnmpException.
                    this.CopyResults(results, responseVars);

                    //Oid get success, Break this retry loop
                    break;
                }
                catch (SnmpManagementException ex)
                {
                    // Authorization, NoSuchName and TooBig errors are raised at once without
                    // retrying, because resending the same request would get the same reply.
                    if (ex.SnmpMessage != null)
                    {
                        if (ex.SnmpMessage.PDU is ResponsePdu)
                        {
                            ResponsePdu response = (ResponsePdu)ex.SnmpMessage.PDU;

                            // Check for credential errors
                            if (response.ErrorStatus == SnmpErrorStatus.AuthorizationError)
                            {
                                tracer.Error("SnmpLib ProcessRequest() - AuthorizationError caught");
                                throw new SnmpCredentialsException("SnmpLib ProcessRequest() - AuthorizationError");
                            }

                            if (response.ErrorStatus == SnmpErrorStatus.NoSuchName)
                            {
                                tracer.Warning("SnmpLib ProcessRequest() - NoSuchName caught, Oid requested does not exist on the device");
                                throw new SnmpNoSuchNameException("SnmpLib ProcessRequest() - NoSuchNameError");
                            }
                            
                            if (response.ErrorStatus == SnmpErrorStatus.TooBig)
                            {
                                tracer.Warning("SnmpLib ProcessRequest() - TooBig caught, Oid requested return too big data error");
                                throw new SnmpTooBigDataException("SnmpLib ProcessRequest() - TooBigError", ex);
                            }
                        }
                        else if (ex.SnmpMessage.PDU is ReportPdu)
                        {
                            ReportPdu response = (ReportPdu)ex.SnmpMessage.PDU;

                            // A ReportPdu is examined through its first variable only.
                            if (response.Variables[0] != null)
                            {
                                tracer.Error("SnmpLib ProcessRequest() - ReportPdu - OID : " + response.Variables[0].ObjectIdentifier);
                                if (this.IsSnmpV3CredentialFailure(response.Variables[0]))
                                {
                                    throw new SnmpCredentialsException("SnmpLib ProcessRequest() - AuthorizationError");
                                }
                            }
                        }
                    }

                    tracer.Error("SnmpLib ProcessRequest() - SnmpManagementException caught", ex);

                    // Any other management error is retried, and after the last attempt it is
                    // reported as a timeout whatever its actual cause was.
                    if (i != retries)
                    {
                        tracer.Error("SnmpLib ProcessRequest() - Retrying on SnmpManagementException");
                    }
                    else
                    {
                        tracer.Error("SnmpLib ProcessRequest() - Throwing TimeOut Exception after retrying");
                        throw new SnmpTimeoutException("SnmpLib ProcessRequest() - Snmp Communication Timeout");
                    }
                }
                catch (NetToolWorks.Snmp.SnmpException e)
                {
                    tracer.Error("SnmpLib ProcessRequest() - SnmpException caught", e);
                    throw new SnmpException("SnmpRequest() - Unexpected Snmp Exception", e);
                }
                catch (Exception e)
                {
                    tracer.Debug("SnmpLib ProcessRequest() - exception caught", e);
                    throw new SnmpException("SnmpLib ProcessRequest() - Unexpected Exception", e);
                }
                finally
                {
                    // Each attempt creates and disposes its own manager, so no connection state
                    // carries over from one retry to the next.
                    if (mgr != null)
                    {
                        mgr.Dispose();
                        mgr = null;
                    }

                    if (mgrFactory != null)
                    {
                        mgrFactory = null;
                    }
                }
            }

            tracer.Debug("SnmpLib ProcessRequest() - EXIT");
        }

        /// <summary>
        /// Determines if the given variable indicates a snmp v3 credential issue
        /// </summary>
        /// <param name="snmpVariable">Snmp Variable</param>
        /// <returns>true if the variable indicates a credential issue, else false</returns>
        private bool IsSnmpV3CredentialFailure(SnmpVariable snmpVariable)
        {
            if (!string.IsNullOrEmpty(snmpVariable.ObjectIdentifier))
            {
                // These are the usmStatsUnknownUserNames and usmStatsWrongDigests counters, which
                // an SNMPv3 agent reports for an unknown user or a bad digest.
                return (snmpVariable.ObjectIdentifier.Equals(UsmUnknownUserNames) || snmpVariable.ObjectIdentifier.Equals(UsmWrongDigests));
            }

            return false;
        }

        /// <summary>
        /// Gets the engine ID of the peer device
        /// </summary>
        /// <param name="address">Peer device address</param>
        /// <param name="v3Args">V3Args</param>
        /// <returns>engine ID</returns>
        private byte[] GetEngineID(string address, Snmpv3Args v3Args)
        {
            SnmpVersion3Discovery svd = null;
            try
            {
                svd = this.protocolHelper.IsValidIPv6Address(address) ? new NetToolWorks.Snmp.Management.SnmpVersion3Discovery(new IPEndPoint(IPAddress.IPv6Any, 0))
                                                                       : new NetToolWorks.Snmp.Management.SnmpVersion3Discovery();
                
                // Discovery goes to the port of the request (the SnmpPort setting when it has none)
                // with a 6000 ms timeout, ignoring the configured timeouts.
                return svd.Discover(address, new NetToolWorks.Snmp.SnmpUser(v3Args.Username), v3Args.Port == 0 ? this.DefaultPort : v3Args.Port, 6000, null).ContextEngineID;
            }
            catch (Exception ex)
            {
                tracer.Error(string.Format("address={0}, eType={1}, eMsg={2}", address, ex.GetType(), ex.Message));
            }
            finally
            {
                if (svd != null)
                {
                    svd.Close();
                }
            }

            return null;
        }

        /// <summary>
        /// Creates encoded Snmpv3 packet.
        /// </summary>
        /// <param name="var">Variable.</param>
        /// <param name="type">Type of request.</param>
        /// <param name="version">Version of Snmp.</param>
        /// <param name="communityName">Community name.</param>
        /// <returns>Returns encoded snmp packet on success. Null on failure.</returns>
        public byte[] CreateEncodedSnmpPacket(SnmpVar var, SnmpRequestType type, SnmpVersionType version, string communityName)
        {
            SnmpResults results = new SnmpResults();
            // The request id is random on each call, so encoding the same variable twice gives
            // different bytes.
            int requestID = random.Next();

            // CreatePdu returns null for any request type except Get, and the null PDU is still
            // encoded.
            PduBase pdu = this.CreatePdu(var, type, requestID, results);
            switch (version)
            {
                case SnmpVersionType.Version1:
                    SnmpVersion1 v1Snmp = new SnmpVersion1();
                    v1Snmp.Community = communityName;
                    v1Snmp.PDU = pdu;

                    return v1Snmp.Encode();
                case SnmpVersionType.Version2C:
                    SnmpVersion2C v2CSnmp = new SnmpVersion2C();
                    v2CSnmp.Community = communityName;
                    v2CSnmp.PDU = pdu;

                    return v2CSnmp.Encode();
                case SnmpVersionType.Version3:
                    SnmpVersion3 v3Snmp = new SnmpVersion3();
                    v3Snmp.PDU = pdu;
                    return v3Snmp.Encode();
                default:
                    tracer.Debug("CreateEncodedSnmpPacket() - unknown version");
                    return null;
            }
        }

        /// <summary>
        /// This methods checks if the gives OID has any alphanumeric character
        /// in it. If it has a data type mismatch would occur when encoding.
        /// </summary>
        /// <param name="oid">OID string to check.</param>
        /// <returns>True if the OID is good.</returns>
        private bool CheckOidFormat(string oid)
        {
            string[] segments = oid.Split('.');
            foreach (string segment in segments)
            {
                // Split never yields null segments. Empty segments, for example from "1..3" or a
                // leading dot, fail TryParse and reject the OID.
                if (segment == null)
                {
                    return false;
                }
                else
                {
                    int i = -1;
                    if (!int.TryParse(segment, out i))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Parses off the PDU Response.
        /// </summary>
        /// <param name="response">Response PDU.</param>
        /// <param name="results">Results variable.</param>
        /// <returns>Returns index of SnmpResult where an error is encountered.</returns>
        private int ParseError(ResponsePdu response, SnmpResults results)
        {
            // ErrorIndex is 1-based; zero becomes -1, meaning no single variable is blamed and
            // every variable not already in the results is marked with the error.
            int index = response.ErrorIndex - 1;
            SnmpErrorType error;
            error = ConvertFromNTWSnmpError(response.ErrorStatus);

            results.Error = error;

            if (index < 0)
            {
                foreach (SnmpVariable var in response.Variables)
                {
                    if (!results.Contains(var.ObjectIdentifier))
                    {
                        results.Add(new SnmpVar(var.ObjectIdentifier, error));
                    }
                }
            }
            else
            {
                // Replaces any earlier value for the failing OID so the result holds the error
                // rather than stale data.
                string oid = response.Variables[index].ObjectIdentifier;
                SnmpVar var = new SnmpVar(oid, error);
                if (results.Contains(oid))
                {
                    results.Remove(oid);
                }

                results.Add(var);
            }
            return index;
        }

        /// <summary>
        /// Copies the results of the response vars into the results.
        /// </summary>
        /// <param name="results">Results instance.</param>
        /// <param name="variables">Variables.</param>
        private void CopyResults(SnmpResults results, SnmpVariableCollection variables)
        {
            foreach (SnmpVariable variable in variables)
            {
                SnmpVar resultVar = this.ConvertFromNTWVariable(variable);
                // results.Error keeps only the last failing variable's error; a later success does
                // not clear it.
                if (resultVar.Error != SnmpErrorType.NoError)
                {
                    results.Error = resultVar.Error;
                }

                // Removing before adding lets a later batch or retry overwrite an OID without
                // adding a duplicate.
                if (results.Contains(variable.ObjectIdentifier))
                {
                    results.Remove(variable.ObjectIdentifier);
                }

                results.Add(resultVar);
            }
        }

        /// <summary>
        /// Adds a variable to a SnmpVarCollection.
        /// </summary>
        /// <param name="vars">NTW Vars.</param>
        /// <param name="oid">Oid in string format.</param>
        /// <param name="type">Type of variable.</param>
        private void AddVariable(SnmpVariableCollection vars, string oid, SnmpValueType type)
        {
            // The parse by name requires SnmpValueType names to match SnmpVariableType names; an
            // unmatched name throws ArgumentException.
            SnmpVariableType ntwType = (SnmpVariableType)System.Enum.Parse(typeof(SnmpVariableType), type.ToString());
            SnmpVariable ntwVariable = null;
            string emptyString = null;
            switch (ntwType)
            {
                case SnmpVariableType.OctetString:
                    ntwVariable = new SnmpOctetStringVariable(oid, emptyString);
                    break;
                case SnmpVariableType.Integer:
                    ntwVariable = new SnmpIntegerVariable(oid, -1);
                    break;
                case SnmpVariableType.UnsignedInteger:
                    ntwVariable = new SnmpUnsignedIntegerVariable(oid, 0);
                    break;
                case SnmpVariableType.ObjectIdentifier:
                    ntwVariable = new SnmpObjectIdentifierVariable(oid, emptyString);
                    break;
                case SnmpVariableType.IPAddress:
                    ntwVariable = new SnmpIPAddressVariable(oid, emptyString);
                    break;
                case SnmpVariableType.TimeTicks:
                    ntwVariable = new SnmpTimeTicksVariable(oid, 0);
                    break;
                case SnmpVariableType.Counter32:
                    ntwVariable = new SnmpCounter32Variable(oid, 0);
                    break;
                case SnmpVariableType.Gauge32:
                    ntwVariable = new SnmpGauge32Variable(oid, 0);
                    break;
                case SnmpVariableType.Opaque:
                    ntwVariable = new SnmpOpaqueVariable(oid, emptyString);
                    break;
                case SnmpVariableType.NSAP:
                    ntwVariable = new SnmpNSAPVariable(oid, emptyString);
                    break;
                case SnmpVariableType.Counter64:
                    ntwVariable = new SnmpCounter64Variable(oid, 0);
                    break;
                default:
                    tracer.Warning("AddVariable() - variable type " + ntwType.ToString() + " not supported");
                    break;
            }

            if (ntwVariable != null)
            {
                vars.Add(ntwVariable);
            }
        }

        /// <summary>
        /// Creates an NTW Pdu.
        /// </summary>
        /// <param name="var">Variable to include in the pdu.</param>
        /// <param name="type"> The type of request, get, get next . . .</param>
        /// <param name="requestID">The SNMP Packet requestID for this request.</param>
        /// <param name="results">Results used for any error messages.</param>
        /// <returns>Returns a new NTW Pdu.</returns>
        private PduBase CreatePdu(SnmpVar var, SnmpRequestType type, int requestID, SnmpResults results)
        {
            PduBase pdu = null;

            if (type == SnmpRequestType.Get)
            {
                GetPdu getPdu = new GetPdu();
                getPdu.RequestID = requestID;
                if (this.CheckOidFormat(var.Oid))
                {
                    this.AddVariable(getPdu.Variables, var.Oid, var.Type);
                }
                else
                {
                    results.Add(new SnmpVar(var.Oid, SnmpErrorType.BadOid));
                }

                pdu = getPdu;
            }
            else
            {
                tracer.Debug("CreatePdu() - Request type " + type.ToString() + " not supported");
            }

            return pdu;
        }

        /// <summary>
        /// Converts an NTW variable to an SnmpVar.
        /// </summary>
        /// <param name="variable">SnmpVariable to be converted.</param>
        /// <returns>Returns an NTW SnmpVar instance.</returns>
        private SnmpVar ConvertFromNTWVariable(SnmpVariable variable)
        {
            string oid = variable.ObjectIdentifier;
            tracer.Debug("ConvertFromNTWVariable() - type " + variable.Type.ToString());
            switch (variable.Type)
            {
                case SnmpVariableType.OctetString:
                    SnmpOctetStringVariable osv = variable as NetToolWorks.Snmp.SnmpOctetStringVariable;

                    // Only values under the enterprise OID prefix are decoded from the proprietary
                    // prefix encoding, and the decoded text and bytes are written back onto the
                    // library variable.
                    if (osv.ObjectIdentifier.ToString().StartsWith(HPEnterpriseOid))
                    {
                        HPProprietaryOctetString hhpos = HPProprietaryOctetString.Create(variable as NetToolWorks.Snmp.SnmpOctetStringVariable);
                        osv.Value = hhpos.ToString();
                        osv.ValueByteArray = hhpos.ValueByteArray;
                    }

                    return new SnmpVar(oid, SnmpValueType.OctetString, osv.Value, osv.ValueByteArray);
                default:
                    // SNMPv2 exception values are reported as NoSuchName so callers see one error
                    // for all versions.
                    if (variable.Type == SnmpVariableType.NoSuchInstance || variable.Type == SnmpVariableType.NoSuchObject || variable.Type == SnmpVariableType.EndOfMibView)
                    {
                        return new SnmpVar(oid, SnmpErrorType.NoSuchName);
                    }

                    SnmpValueType type;
                    type = (SnmpValueType)System.Enum.Parse(typeof(SnmpValueType), variable.Type.ToString());
                    return new SnmpVar(oid, type, variable.GetObjectValue());
            }
        }

        /// <summary>
        /// Converts an SnmpErrorStatus into an SnmpErrorType.
        /// </summary>
        /// <param name="error">Error retrieved.</param>
        /// <returns>Returns an SnmpErrorType.</returns>
        private SnmpErrorType ConvertFromNTWSnmpError(SnmpErrorStatus error)
        {
            // The mapping is by enum name, so every SnmpErrorStatus name must also exist in
            // SnmpErrorType or the parse throws.
            return (SnmpErrorType)System.Enum.Parse(typeof(SnmpErrorType), error.ToString());
        }

        /// <summary>
        /// Executes when we receive a ServerStarted event.
        /// </summary>
        private void ProcessServerStartedEvent()
        {
        }
        #endregion
    }
}
