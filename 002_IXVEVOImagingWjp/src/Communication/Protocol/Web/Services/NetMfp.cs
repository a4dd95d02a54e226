namespace IXVEVO.Imaging.Wjp.Communication.Protocol.Web.Services
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Xml;
    using System.Xml.XPath;
    using CommunicationWS;
    using IXVEVO.Imaging.Wjp.Communication.Throttle;
    using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

    /// <summary>
    /// NetMfp - the Web Services client of discovery: WS-Discovery probes (unicast and multicast,
    /// soap over udp) and WS-Transfer Get / XML REST requests (soap over http), built from the
    /// documents of WSInternalHelper and WSHelper.
    /// </summary>
    public class NetMfp : IDiscovery, ITransfer
    {
        #region Private Members

        private static readonly ITracer tracer = InstrumentationFactory.CreateTracer(typeof(NetMfp));

        private readonly IThrottle throttle;

        private readonly IXmlRest xmlRest;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the client.
        /// </summary>
        /// <param name="throttle">Limits the concurrent http requests per device</param>
        /// <param name="xmlRest">Posts the soap requests over http</param>
        public NetMfp(IPThrottle throttle, IXmlRest xmlRest)
        {
            this.throttle = throttle;
            this.xmlRest = xmlRest;
        }

        #endregion

        #region Probe Settings

        /// <summary>
        /// Gets or sets the multicast time to live of a probe (1 to 255).
        /// </summary>
        public static int Ttl
        {
            get { return WSConfigShared.GetTtl(); }
            set { WSConfigShared.SetTtl(CheckRange(value, 1, 255, "Ttl")); }
        }

        /// <summary>
        /// Gets or sets the time in milliseconds to wait for probe matches.
        /// </summary>
        public static int ReceiveTimeout
        {
            get
            {
                try
                {
                    return WSConfigShared.GetProbeReceiveTimeout();
                }
                catch (ConfigurationException)
                {
                    // not persisted yet
                    WSConfigShared.SetProbeReceiveTimeout(WSConstants.WSDiscoveryReceiveTimeout);
                    return WSConstants.WSDiscoveryReceiveTimeout;
                }
            }

            set { WSConfigShared.SetProbeReceiveTimeout(CheckRange(value, 1, int.MaxValue, "ReceiveTimeout")); }
        }

        /// <summary>
        /// Gets or sets the number of times a probe is sent.
        /// </summary>
        public static int NumberProbeTransmissions
        {
            get
            {
                try
                {
                    return WSConfigShared.GetNumberProbeTransmissions();
                }
                catch (ConfigurationException)
                {
                    WSConfigShared.SetNumberProbeTransmissions(WSConstants.NumberProbeTransmissions);
                    return WSConstants.NumberProbeTransmissions;
                }
            }

            set { WSConfigShared.SetNumberProbeTransmissions(CheckRange(value, 1, int.MaxValue, "NumberProbeTransmissions")); }
        }

        /// <summary>
        /// Gets or sets the delay in milliseconds between two transmissions of a probe.
        /// </summary>
        public static int RetransmissionDelay
        {
            get
            {
                try
                {
                    return WSConfigShared.GetProbeRetransmissionDelay();
                }
                catch (ConfigurationException)
                {
                    WSConfigShared.SetProbeRetransmissionDelay(WSConstants.RetransmissionDelay);
                    return WSConstants.RetransmissionDelay;
                }
            }

            set { WSConfigShared.SetProbeRetransmissionDelay(CheckRange(value, 0, int.MaxValue, "RetransmissionDelay")); }
        }

        #endregion

        #region ITransfer Members

        public string DeviceId { get; set; }

        public string MacAddress { get; set; }

        public string NetworkId { get; set; }

        /// <summary>
        /// WS-Transfer Get of the device metadata at the transfer address of the probe match.
        /// Returns the first element of the soap body of the reply, or null.
        /// </summary>
        public XmlElement Get(IXPathNavigable xpathProbeMatch, CredentialList creds, bool isLEDMAdapted)
        {
            Uri transferUri = WSHelper.GetIpTransferUriFromProbeMatch(xpathProbeMatch, isLEDMAdapted);
            if (transferUri == null)
            {
                tracer.Debug("Get() - no transfer address in the probe match");
                return null;
            }

            string request = WSHelper.GetRequestFormat(transferUri.ToString(), null, false, WSConstants.UriTransferGet, this.DeviceId, this.MacAddress, this.NetworkId);
            XmlDocument reply = this.Post(request, transferUri);

            return GetBodyElement(reply);
        }

        #endregion

        #region IDiscovery Members

        /// <summary>
        /// Unicast probe of one address; returns the first probe match that answers it, or null.
        /// </summary>
        public XmlDocument Probe(IPAddress ipAddress)
        {
            if (ipAddress == null)
            {
                return null;
            }

            Collection<XmlDocument> matches = this.SendProbe(new IPEndPoint(ipAddress, WSConstants.WSDiscoveryPort), 0, true);
            return matches.Count > 0 ? matches[0] : null;
        }

        /// <summary>
        /// IPv4 multicast probe on the given port; returns every distinct probe match.
        /// </summary>
        public Collection<XmlDocument> Probe(int port, int ttl)
        {
            return this.SendProbe(new IPEndPoint(WSHelper.MulticastIpv4Address, port), ttl, false);
        }

        /// <summary>
        /// IPv4 and IPv6 multicast probes on the given port, the matches keyed by address family.
        /// </summary>
        public Dictionary<AddressFamily, Collection<XmlDocument>> Probes(int port, int ttl)
        {
            Dictionary<AddressFamily, Collection<XmlDocument>> matches = new Dictionary<AddressFamily, Collection<XmlDocument>>();
            matches[AddressFamily.InterNetwork] = this.Probe(port, ttl);
            matches[AddressFamily.InterNetworkV6] = this.SendProbe(new IPEndPoint(WSHelper.MulticastIpv6Address, port), ttl, false);
            return matches;
        }

        /// <summary>
        /// Classifies the probe match of a device (probing it when none is given) and, for an
        /// LEDM device, adapts it through the LEDM adaptor service unless that call is skipped.
        /// </summary>
        public Collection<WSProbeResult> MultiProbeAndAdapt(IPAddress ipAddress, XmlDocument originalProbeMatch, bool adaptIfLEDM, bool allowWSNetworkDevices, bool allowWSProxyDevices, bool skipDSSCallforAdaptedProbeMatch)
        {
            Collection<WSProbeResult> results = new Collection<WSProbeResult>();

            Stopwatch watch = Stopwatch.StartNew();
            XmlDocument probeMatch = originalProbeMatch ?? this.Probe(ipAddress);
            watch.Stop();

            if (probeMatch == null || probeMatch.DocumentElement == null)
            {
                return results;
            }

            XmlElement element = probeMatch.DocumentElement;
            WSProbeResult result = new WSProbeResult();
            result.OriginalProbeMatch = probeMatch;
            result.ProbeTime = watch.Elapsed;
            result.IsValid = WSHelper.IsProbeMatch(element) && WSHelper.GetIpTransferUriFromProbeMatch(element) != null;
            result.IsHPDevice = WSHelper.IsHPDevice(element);
            result.IsLEDMDevice = WSHelper.IsHPLedmDevice(element);
            try
            {
                result.IsProxied = WSHelper.IsProxiedDevice(element);
            }
            catch (FormatException)
            {
                result.IsProxied = false;
            }

            if (result.IsValid && result.IsLEDMDevice && adaptIfLEDM && !skipDSSCallforAdaptedProbeMatch)
            {
                watch = Stopwatch.StartNew();
                result.AdaptedProbeMatch = this.GetAdaptedProbeMatch(probeMatch);
                result.AdaptTime = watch.Elapsed;
            }

            results.Add(result);
            return results;
        }

        public XmlDocument GetAdaptedProbeMatch(XmlDocument ledmProbeMatch)
        {
            return this.GetAdaptedProbeMatch(ledmProbeMatch, null);
        }

        /// <summary>
        /// Asks the LEDM adaptor service (WSHelper.LedmAdaptorUri) for the adapted form of an LEDM
        /// probe match; returns null when the service gives none.
        /// </summary>
        public XmlDocument GetAdaptedProbeMatch(XmlDocument ledmProbeMatch, WebCredential cred)
        {
            if (ledmProbeMatch == null)
            {
                return null;
            }

            Uri adaptorUri = WSHelper.LedmAdaptorUri;
            string request = WSHelper.GetRequestFormat(adaptorUri.ToString(), ledmProbeMatch.OuterXml, true, WSConstants.UriGetProbeMatch);
            XmlElement body = GetBodyElement(this.Post(request, adaptorUri));
            if (body == null)
            {
                return null;
            }

            // The adapted probe match comes back either as elements or as escaped text.
            XmlDocument adapted = new XmlDocument();
            if (body.GetElementsByTagName("ProbeMatches", WSConstants.UriWSDiscovery).Count > 0)
            {
                adapted.LoadXml(body.OuterXml);
                return adapted;
            }

            adapted = XmlRest.CreateXmlDocument(body.InnerText);
            return adapted != null && WSHelper.IsProbeMatch(adapted.DocumentElement) ? adapted : null;
        }

        /// <summary>
        /// Transfer Get of the device identification from the given web service of a device.
        /// </summary>
        public XmlDocument GetXmlRestDoc(string messageId, IPAddress ipAddress, string endPoint)
        {
            if (ipAddress == null || endPoint == null)
            {
                return null;
            }

            string host = ipAddress.AddressFamily == AddressFamily.InterNetworkV6 ? "[" + ipAddress + "]" : ipAddress.ToString();
            Uri serviceUri = new Uri(WSConstants.ProtocolHttps + "://" + host + ":" + WSHelper.LedmAdaptorUri.Port + "/" + endPoint);
            string request = WSInternalHelper.GetXmlString(messageId ?? NewMessageId(), serviceUri.ToString());

            return this.Post(request, serviceUri);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns the value, or throws ArgumentException when it is outside min..max.
        /// </summary>
        private static int CheckRange(int value, int min, int max, string name)
        {
            if (value < min || value > max)
            {
                throw new ArgumentOutOfRangeException(name, value, name + " must be between " + min + " and " + max);
            }

            return value;
        }

        private static string NewMessageId()
        {
            return "urn:uuid:" + Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Posts a soap request to the uri, one request per device at a time; returns the reply
        /// document or null.
        /// </summary>
        private XmlDocument Post(string request, Uri uri)
        {
            if (request == null || this.xmlRest == null)
            {
                return null;
            }

            string host = uri.Host;
            try
            {
                this.throttle.WaitOne(host);
            }
            catch (TimeoutException)
            {
                tracer.Warning("Post() - throttle timed out for " + host);
                return null;
            }

            try
            {
                return XmlRest.CreateXmlDocument(this.xmlRest.PostXmlRest(request, uri.ToString()));
            }
            finally
            {
                this.throttle.Release(host);
            }
        }

        /// <summary>
        /// Returns the first element of the soap body, or null.
        /// </summary>
        private static XmlElement GetBodyElement(XmlDocument reply)
        {
            if (reply == null)
            {
                return null;
            }

            XmlNodeList bodies = reply.GetElementsByTagName("Body", WSConstants.UriSoap);
            XmlNode body = bodies.Count > 0 ? bodies[0] : null;
            if (body == null)
            {
                return reply.DocumentElement;
            }

            foreach (XmlNode child in body.ChildNodes)
            {
                if (child is XmlElement)
                {
                    return (XmlElement)child;
                }
            }

            return null;
        }

        /// <summary>
        /// Sends a WS-Discovery probe to the target (NumberProbeTransmissions times,
        /// RetransmissionDelay apart) and collects the probe matches that answer it until
        /// ReceiveTimeout has passed, or until the first one when firstOnly is set.
        /// </summary>
        private Collection<XmlDocument> SendProbe(IPEndPoint target, int ttl, bool firstOnly)
        {
            Collection<XmlDocument> matches = new Collection<XmlDocument>();
            string messageId = NewMessageId();
            byte[] probe = Encoding.UTF8.GetBytes(WSInternalHelper.GetProbeDocumentString(messageId));

            try
            {
                using (UdpClient client = new UdpClient(target.AddressFamily))
                {
                    if (ttl > 0)
                    {
                        if (target.AddressFamily == AddressFamily.InterNetworkV6)
                        {
                            client.Client.SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.MulticastTimeToLive, ttl);
                        }
                        else
                        {
                            client.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, ttl);
                        }
                    }

                    for (int i = 0; i < Math.Max(1, NumberProbeTransmissions); i++)
                    {
                        if (i > 0)
                        {
                            System.Threading.Thread.Sleep(RetransmissionDelay);
                        }

                        client.Send(probe, probe.Length, target);
                    }

                    DateTime end = DateTime.UtcNow.AddMilliseconds(ReceiveTimeout);
                    while (DateTime.UtcNow < end)
                    {
                        client.Client.ReceiveTimeout = Math.Max(1, (int)(end - DateTime.UtcNow).TotalMilliseconds);
                        IPEndPoint sender = null;
                        byte[] reply;
                        try
                        {
                            reply = client.Receive(ref sender);
                        }
                        catch (SocketException)
                        {
                            break;
                        }

                        XmlDocument match = XmlRest.CreateXmlDocument(Encoding.UTF8.GetString(reply));
                        if (match == null || !WSHelper.IsProbeMatch(match.DocumentElement) || !WSHelper.MatchesMessageId(messageId, match.DocumentElement)
                            || WSHelper.IsDuplicateProbeMatch(matches, match.DocumentElement))
                        {
                            continue;
                        }

                        matches.Add(match);
                        if (firstOnly)
                        {
                            break;
                        }
                    }
                }
            }
            catch (SocketException ex)
            {
                tracer.Warning("SendProbe() - probe to " + target + " failed", ex);
            }

            return matches;
        }

        #endregion
    }
}
