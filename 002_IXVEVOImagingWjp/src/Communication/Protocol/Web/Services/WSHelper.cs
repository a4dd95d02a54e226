namespace IXVEVO.Imaging.Wjp.Communication.Protocol.Web.Services
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Net;
    using System.Reflection;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Xml;
    using System.Xml.XPath;
    using IXVEVO.Imaging.Wjp.Communication.Library;
    using IXVEVO.Imaging.Wjp.Discovery.Client;
    using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

    /// <summary>
    /// WSHelper - Helper methods for Gex Session Services
    /// </summary>
    public static class WSHelper
    {
        #region Public Web Helpers

        /// <summary>
        /// Gets the well know WS-Discovery IPv4 Multicast address.
        /// </summary>
        public static IPAddress MulticastIpv4Address
        {
            get
            {
                return IPAddress.Parse("239.255.255.250");
            }
        }

        /// <summary>
        /// Gets the well know WS-Discovery IPv6 Multicast address.
        /// </summary>
        public static IPAddress MulticastIpv6Address
        {
            get
            {
                return IPAddress.Parse("ff02::c");
            }
        }

        /// <summary>
        /// Gets the local ip4 address.
        /// </summary>
        public static IPAddress LocalIP4Address
        {
            get
            {
                return IPTools.LocalIPV4Address;
            }
        }

        /// <summary>
        /// Gets the local ip6 address.
        /// </summary>
        public static IPAddress LocalIP6Address
        {
            get
            {
                return IPTools.LocalIPV6Address;
            }
        }

        /// <summary>
        /// Gets the LEDM Digital Send Service Endpoint URI.
        /// First, tries to find it in the configuration file.
        /// If it is not available, then default to "https://localhost:7627/ledmadaptor/digitalsending"
        /// </summary>
        public static Uri LedmAdaptorUri
        {
            get
            {
                Uri ledmAdaptorUri = null;

                try
                {
                    // A missing setting surfaces as a ConfigurationException, so the catch below
                    // is the normal first-run path and not only an error path.
                    ledmAdaptorUri = WSHelper.GetLedmAdaptorUri(MethodBase.GetCurrentMethod().DeclaringType.FullName);
                }
                #pragma warning disable 168
                catch (ConfigurationException ex)
                {
                    // the LedmAdaptorUri has not been persisted yet.
                    ledmAdaptorUri = new Uri(string.Format(CultureInfo.InvariantCulture, "{0}://{1}:{2}/{3}/{4}", "https", "localhost", 7627, "ledmadaptor", "digitalsending"));
                    WSHelper.SetLedmAdaptorUri(ledmAdaptorUri, MethodBase.GetCurrentMethod().DeclaringType.FullName);
                }

                #pragma warning restore 168

                return ledmAdaptorUri;
            }
        }

        /// <summary>
        /// Gets the Ledm Proxy Discovery Port needed for
        /// UDP communication.
        /// </summary>
        public static int LedmProxyDiscoveryPort
        {
            get
            {
                // default = 27893 (0x6cf5)
                int port = 27893;
                // A missing or unreadable setting is replaced by 27893, and that value is also
                // written to the configuration. A read of this property can therefore update the
                // configuration.
                port = GetLedmProxyDiscoveryPort(MethodBase.GetCurrentMethod().DeclaringType.FullName, port);

                return port;
            }
        }

        /// <summary>
        /// Gets the Ledm Proxy Listener Port needed for
        /// Specific IP Address Query 
        /// </summary>
        public static int LedmProxyListenerPort
        {
            get
            {
                // default = 27894 (0x6cf6)
                int port = 27894;
                // This passes the 27894 default, one above the discovery port. A missing or
                // unreadable setting is written back just as it is for the discovery port.
                port = GetLedmProxyListenerPort(MethodBase.GetCurrentMethod().DeclaringType.FullName, port);

                return port;
            }
        }

        /// <summary>
        /// Gets Ip Address from ProbeMatch element's XAdddrs child.
        /// </summary>
        /// <param name="xmlDoc">Xml Document</param>
        /// <returns>ip transfer Uri from xml document</returns>
        public static Uri GetIpTransferUriFromProbeMatch(IXPathNavigable xmlDoc)
        {
            return GetIpTransferUriFromProbeMatch(xmlDoc, false);
        }

        /// <summary>
        /// Gets Ip Address from ProbeMatch element's XAdddrs child.
        /// </summary>
        /// <param name="xmlDoc">Xml Document</param>
        /// <param name="adaptedProbeMatch">Is the probe match Adapted? true/false</param>        
        /// <returns>ip transfer Uri from xml document</returns>
        public static Uri GetIpTransferUriFromProbeMatch(IXPathNavigable xmlDoc, bool adaptedProbeMatch)
        {
            EndpointAddress endpointAddress = GetIpTransferEndpointAddressFromProbeMatch(xmlDoc, adaptedProbeMatch);

            if (endpointAddress == null)
            {
                return null;
            }

            return endpointAddress.Uri;
        }

        /// <summary>
        /// Gets Ip Address from ProbeMatch element's XAdddrs child.
        /// </summary>
        /// <param name="xmlDoc">Xml Document</param>
        /// <param name="adaptedProbeMatch">Is the probe match Adapted? true/false</param>        
        /// <returns>ip transfer Uri from xml document</returns>
        [SuppressMessage("Microsoft.Design", "CA1055:UriReturnValuesShouldNotBeStrings", Justification = "The return data is an EndpointAddress, and there is an overrided method that accepts IXPathNavigable already.")]
        public static EndpointAddress GetIpTransferEndpointAddressFromProbeMatch(IXPathNavigable xmlDoc, bool adaptedProbeMatch)
        {
            if (xmlDoc == null)
            {
                return null;
            }

            EndpointAddress endpointAddress = null;

            // We're looking for the typical Uri
            Uri ipTransferUri = null;

            // Try to get all the possible data
            XmlElement xmlElement = xmlDoc as XmlElement;

            if (xmlElement == null)
            {
                return null;
            }

            // Find the Endpoint Reference
            XmlNodeList endpointReferenceList = xmlElement.GetElementsByTagName("EndpointReference", "http://schemas.xmlsoap.org/ws/2004/08/addressing");

            // Find all the Xaddrs.
            XmlNodeList xAddrListNodes = xmlElement.GetElementsByTagName("XAddrs", "http://schemas.xmlsoap.org/ws/2005/04/discovery");

            // Find the Reference Parameters
            XmlNodeList referenceParametersNodeList = xmlElement.GetElementsByTagName("ReferenceParameters", "http://schemas.xmlsoap.org/ws/2004/08/addressing");

            // GetElementsByTagName searches all descendants, not just direct children. The first
            // match anywhere in the element is used.
            if (xAddrListNodes != null && endpointReferenceList != null)
            {
                string[] parsedXAddrsString = null;

                // All xAddrs start from the xAddrListNode...it's just the -last- section...which
                // is the transfer uri
                if (xAddrListNodes.Count > 0)
                {
                    // Get that node
                    // Split on a space, since we may have more than one xAddr
                    parsedXAddrsString = xAddrListNodes.Item(0).InnerXml.Split(' ');
                }
                else
                {
                    return null;
                }

                string[] parsedEndpointArray = null;

                // the xaddr source doesn't include the path, so we will
                // chop that off the number of the page count...we should
                // replace it with the proper page count Uri.
                if (endpointReferenceList.Count > 0)
                {
                    // Used for hp devices that don't have a path at all.
                    parsedEndpointArray = endpointReferenceList.Item(0).InnerText.Split(':');
                }
                else
                {
                    // Might not be necessary, but a safe guard..
                    return null;
                }

                // For each of the xAddrs
                foreach (string xAddrElementString in parsedXAddrsString)
                {
                    string xAddrString = xAddrElementString;

                    // use a fresh candidate Uri for every xaddr
                    Uri candidateUri = null;

                    // for non-EWS devices, the return string format is different 
                    if (!adaptedProbeMatch)
                    {
                        // Append a trailing '/' to the uri scheme, if missing.
                        if (!xAddrString.EndsWith("/", StringComparison.OrdinalIgnoreCase))
                        {
                            xAddrString += "/";
                        }

                        // Chop to get the "localhost", which, will be appended as
                        // the count number.
                        string endpointUriAppend = parsedEndpointArray[parsedEndpointArray.Length - 1];

                        // Get the full uri
                        string ipTransferUriString = xAddrString + endpointUriAppend;

                        // A malformed combined string leaves candidateUri null for this
                        // candidate, and the loop moves on to the next address.
                        try
                        {
                            // Build an Uri out of it.
                            candidateUri = new Uri(ipTransferUriString);
                        }
                        #pragma warning disable 168
                        catch (Exception ex)
                        {
                            // Just Ignore It.
                        }

                    #pragma warning restore 168
                    }
                    else
                    {
                        // Build an Uri out of it.
                        Uri.TryCreate(xAddrString, UriKind.Absolute, out candidateUri);
                    }

                    if (candidateUri != null)
                    {
                        ipTransferUri = candidateUri;
                    }

                    // If we have a specific Host type for Url, break.
                    if (ipTransferUri?.HostNameType == UriHostNameType.IPv4 ||
                        ipTransferUri?.HostNameType == UriHostNameType.IPv6)
                    {
                        break;
                    }
                }
            }

            if (ipTransferUri == null)
            {
                return null;
            }

            // Get the Extra Address Header Parameters
            if (referenceParametersNodeList != null && referenceParametersNodeList.Count > 0)
            {
                // add the Reference Parameters
                XmlNodeList parametersList = referenceParametersNodeList[0].ChildNodes;                
                AddressHeader[] arrayAddressHeader = new AddressHeader[parametersList.Count];
                for (int i = 0; i < parametersList.Count; i++)
                {
                    XmlNode node = parametersList[i];
                    // Each child element of the first ReferenceParameters becomes an address
                    // header. Its namespace gets a trailing '/' added, so "urn:x" becomes
                    // "urn:x/".
                    arrayAddressHeader[i] = AddressHeader.CreateAddressHeader(node.LocalName, node.NamespaceURI + "/", node.InnerText);
                }

                endpointAddress = new EndpointAddress(ipTransferUri, arrayAddressHeader);
            }

            // Since we didn't need to add anything else to it..create an endpoint address.
            if (endpointAddress == null)
            {
                // Without reference parameters, the address carries an empty header array.
                endpointAddress = new EndpointAddress(ipTransferUri, new AddressHeader[] { });
            }

            return endpointAddress;
        }

        /// <summary>
        /// Gets the IPv4 Address from Probe Match
        /// </summary>
        /// <param name="xmlDoc">The xml doc.</param>
        /// <returns>the IPV4 address or null.</returns>
        public static IPAddress GetIpv4AddressFromProbeMatch(IXPathNavigable xmlDoc)
        {
            if (xmlDoc == null)
            {
                return null;
            }

            IPAddress ipv4Address = null;

            // Try to get all the possible data
            XmlElement xmlElement = xmlDoc as XmlElement;

            if (xmlElement == null)
            {
                return null;
            }

            // Find the IPv4Address section
            XmlNodeList ipv4AddressNodeList = xmlElement.GetElementsByTagName("IPv4Address", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0");

            // Extract the ipv4Address (if it exists)
            if (ipv4AddressNodeList != null && ipv4AddressNodeList.Count > 0)
            {
                // IPAddress.Parse throws a FormatException when the text is not an address. Only
                // the first IPv4Address element is read.
                ipv4Address = IPAddress.Parse(ipv4AddressNodeList[0].InnerXml);
            }

            return ipv4Address;
        }

        /// <summary>
        /// Gets the IPv6 Address from Probe Match.
        /// </summary>
        /// <param name="xmlDoc">The xml doc.</param>
        /// <returns>the IPV6 address or null.</returns>
        public static List<IPAddress> GetIpv6AddressFromProbeMatch(IXPathNavigable xmlDoc)
        {
            if (xmlDoc == null)
            {
                return null;
            }

            IPAddress ipv6Address = null;
            List<IPAddress> IPv6Addresses = new List<IPAddress>();

            // Try to get all the possible data
            XmlElement xmlElement = xmlDoc as XmlElement;

            if (xmlElement == null)
            {
                return null;
            }

            // Find the IPv6Address section
            XmlNodeList ipv6AddressNodeList = xmlElement.GetElementsByTagName("IPv6Address", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0");

            // Extract the ipv6Address (if it exists)
            if (ipv6AddressNodeList != null && ipv6AddressNodeList.Count > 0)
            {
                foreach (var node in ipv6AddressNodeList)
                {
                    // TryParse sets the address to null on failure, and that null is still added
                    // to the list. Callers must skip null entries, as AddIpv6Address does.
                    IPAddress.TryParse(((XmlNode)node).InnerXml, out ipv6Address);
                    IPv6Addresses.Add(ipv6Address);
                }
            }

            // The result is an empty list when no IPv6Address elements exist. It is null only when
            // the input is null or not an XmlElement.
            return IPv6Addresses;
        }

        /// <summary>
        /// Sets the ipv6 address to the right address (based upon scope).
        /// </summary>
        /// <param name="node">The node to add it to.</param>
        /// <param name="ipv6Addr">The ipv6 Addr.</param>
        public static void AddIpv6Address(this NetworkNode node, List<IPAddress> ipv6Addr)
        {
            // Null entries are tolerated and skipped, but a null list throws when the loop starts.
            foreach (IPAddress ipv6AddrInList in ipv6Addr)
            {
                if (ipv6AddrInList == null)
                {
                    continue;
                }

                // The prefix is the first textual group, lowercased. "FE80::1" gives "fe80" and
                // "::1" gives "1". The compressed form also affects the checks below: "fd00::1"
                // gives "fd00", which passes the length test for unique local.
                string prefix = ipv6AddrInList.ToString().Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries)[0].ToLower();
                // The order of these checks matters. Site-local is tested first, then fc/fd unique
                // local, then link-local, then a first hex digit of 2 or 3 as global unicast.
                // Anything else goes to Other.
                if (ipv6AddrInList.IsIPv6SiteLocal || string.Equals(prefix, "fec0"))
                {
                    // A later address of the same class replaces an earlier one, so only the last
                    // address of each class is kept on the node.
                    node.AddressIpv6SiteLocal = ipv6AddrInList;
                }
                else if (prefix.Length >= 4 && (string.Equals(prefix.Substring(0, 2), "fc") || string.Equals(prefix.Substring(0, 2), "fd")))
                {
                    node.AddressIpv6UniqueLocal = ipv6AddrInList;
                }
                else if (ipv6AddrInList.IsIPv6LinkLocal || string.Equals(prefix, "fe80"))
                {
                    node.AddressIpv6LinkLocal = ipv6AddrInList;
                }
                else if (prefix.StartsWith("2") || prefix.StartsWith("3"))
                {
                    node.AddressIpv6GlobalUnicast = ipv6AddrInList;
                }
                else
                {
                    node.AddressIpv6Other = ipv6AddrInList;
                }
            }
        }

        /// <summary>
        /// Gets Message Id From specific ProbeMatch
        /// </summary>
        /// <param name="xmlDoc"> Xml document.</param>
        /// <returns>Message Id of ProbeMatch</returns>
        [SuppressMessage("Microsoft.Design", "CA1055:UriReturnValuesShouldNotBeStrings", Justification = "The return data is a messageId...and there is an overrided method that accepts IXPathNavigable already.")]
        public static Uri GetRelatesToFromProbeMatch(IXPathNavigable xmlDoc)
        {
            if (xmlDoc == null)
            {
                return null;
            }

            XmlElement xmlElement = xmlDoc as XmlElement;

            if (xmlElement == null)
            {
                return null;
            }

            XmlNodeList relatesToNodeList = xmlElement.GetElementsByTagName("RelatesTo", "http://schemas.xmlsoap.org/ws/2004/08/addressing");

            if (relatesToNodeList == null || relatesToNodeList.Count <= 0)
            {
                return null;
            }

            XmlNode relatesToNode = relatesToNodeList[0];

            if (relatesToNode == null)
            {
                return null;
            }

            // new Uri throws a UriFormatException when RelatesTo is not an absolute URI. A
            // "urn:uuid:..." value parses.
            return new Uri(relatesToNode.InnerXml);               
        }

        /// <summary>
        /// Is it a ProbeMatch message formatted in xml?
        /// </summary>
        /// <param name="xmlDoc"> Xml document.</param>
        /// <returns>True or False</returns>
        public static bool IsProbeMatch(IXPathNavigable xmlDoc)
        {
            XmlElement xmlElement = xmlDoc as XmlElement;

            if (xmlElement == null)
            {
                return false;
            }

            XmlNodeList probeMatchNodeList = xmlElement.GetElementsByTagName("ProbeMatches", "http://schemas.xmlsoap.org/ws/2005/04/discovery");

            if (probeMatchNodeList == null)
            {
                return false;
            }

            if (probeMatchNodeList.Count <= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Does the given message id correspond to the given probeMatch document?
        /// </summary>
        /// <param name="messageId"> Message Id.</param>
        /// <param name="xmlDoc"> Xml document.</param>
        /// <returns>True or False</returns>
        public static bool MatchesMessageId(string messageId, IXPathNavigable xmlDoc)
        {
            XmlElement xmlElement = xmlDoc as XmlElement;

            if (xmlElement == null)
            {
                return false;
            }

            Uri relatesToString = WSHelper.GetRelatesToFromProbeMatch(xmlElement);

            if (relatesToString == null)
            {
                return false;
            }

            // This is an exact, case-sensitive string comparison against the parsed Uri's text, so
            // messageId must be in the same form that Uri.ToString produces.
            if (relatesToString.ToString() == messageId)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Does the given probeMatch already exist in the given collection?
        /// </summary>
        /// <param name="xmlDocs">Collection of xml documents.</param>
        /// <param name="xmlDoc">Xml  document.</param>
        /// <returns> returns true or false </returns>
        public static bool IsDuplicateProbeMatch(Collection<XmlDocument> xmlDocs, IXPathNavigable xmlDoc)
        {
            bool ret = false;

            if (xmlDocs == null || xmlDoc == null)
            {
                return false;
            }

            XmlElement xmlElement = xmlDoc as XmlElement;

            if (xmlElement == null)
            {
                return false;
            }

            // Two probe matches count as duplicates when they resolve to the same transfer
            // address. A match with no resolvable address is never treated as a duplicate.
            Uri xmlDocIpTransferString = GetIpTransferUriFromProbeMatch(xmlElement);

            if (xmlDocIpTransferString == null)
            {
                return false;
            }

            foreach (XmlDocument xmlDocumentInList in xmlDocs)
            {
                Uri xmlDocIpTransferStringInList = GetIpTransferUriFromProbeMatch(xmlDocumentInList.DocumentElement);

                if (xmlDocIpTransferStringInList == null)
                {
                    continue;
                }

                // Uri's == operator compares values, not references, so two separately parsed
                // equal addresses match.
                if (xmlDocIpTransferStringInList == xmlDocIpTransferString)
                {
                    ret = true;
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Is it a <Hello/> message with the WS-Discovery schema?
        /// </summary>
        /// <param name="message"> message as string.</param>
        /// <returns>True or False</returns>
        public static bool IsHello(string message)
        {
            ////Basically, search for <Hello/> message

            if (message == null)
            {
                return false;
            }

            XmlDocument xmlDoc = new XmlDocument();

            try
            {
                // A parse failure is swallowed. The document then stays empty, the Hello lookup
                // finds nothing, and the method returns false.
                xmlDoc.LoadXml(message);
            }
            #pragma warning disable 168
            catch (XmlException ex)
            {
            }
            #pragma warning restore 168

            if (xmlDoc == null)
            {
                return false;
            }

            // Find the Hello section
            if (xmlDoc.GetElementsByTagName("Hello", "http://schemas.xmlsoap.org/ws/2005/04/discovery").Count <= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Is it an IXVEVO Device -- assumes the message body 
        /// of the xml doc is a Probe Match
        /// </summary>
        /// <param name="xmlDocStr">Xml Document as String</param>
        /// <returns>true if this is a wsd21/hp ledm probe match</returns>
        public static bool IsHPDevice(string xmlDocStr)
        {
            if (xmlDocStr == null)
            {
                return false;
            }

            XmlDocument xmlDoc = null;

            try
            {
                xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(xmlDocStr);
            }
            #pragma warning disable 168
            catch (XmlException ex)
            {
                xmlDoc = null;
            }

            #pragma warning restore 168

            if (xmlDoc == null)
            {
                return false;
            }

            // Assume the doc is a ProbeMatch
            return (IsHPDevice(xmlDoc.DocumentElement));
        }

        /// <summary>
        /// Is it an IXVEVO Device -- assumes the message body 
        /// of the xml doc is a Probe Match
        /// </summary>
        /// <param name="xmlDoc">Xml Document as IXPathNavigable</param>
        /// <returns>true if this is a wsd21/hp ledm probe match</returns>
        public static bool IsHPDevice(IXPathNavigable xmlDoc)
        {
            if (xmlDoc == null)
            {
                return false;
            }

            XmlElement xmlElement = xmlDoc as XmlElement;

            if (xmlElement == null)
            {
                return false;
            }

            // Find the IXVEVO Marker 
            XmlNodeList typesNodeList = xmlElement.GetElementsByTagName("Types", "http://schemas.xmlsoap.org/ws/2005/04/discovery");

            if (typesNodeList == null || typesNodeList.Count <= 0)
            {
                return false;
            }

            XmlNode typesNode = typesNodeList[0];

            if (typesNode == null)
            {
                return false;
            }

            string typesNodeString = typesNode.InnerXml;

            // This is a plain substring test on the Types text, so any type name containing
            // "hpDevice" counts.
            if (typesNodeString != null && typesNodeString.Contains("hpDevice"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Is it an HPLedm Device -- assumes the message body 
        /// of the xml doc is a Probe Match
        /// </summary>
        /// <param name="xmlDoc">Xml Document as IXPathNavigable</param>
        /// <returns>true if this is a wsd21/hp ledm probe match</returns>
        public static bool IsHPLedmDevice(IXPathNavigable xmlDoc)
        {
            if (xmlDoc == null)
            {
                return false;
            }

            XmlElement xmlElement = xmlDoc as XmlElement;

            if (xmlElement == null)
            {
                return false;
            }

            // Find the IXVEVO Marker 
            XmlNodeList typesNodeList = xmlElement.GetElementsByTagName("Types", "http://schemas.xmlsoap.org/ws/2005/04/discovery");

            if (typesNodeList == null || typesNodeList.Count <= 0)
            {
                return false;
            }

            XmlNode typesNode = typesNodeList[0];

            if (typesNode == null)
            {
                return false;
            }

            string typesNodeString = typesNode.InnerXml;

            // This is a substring test like the one in IsHPDevice, so the two markers are checked
            // independently of each other.
            if (typesNodeString != null && typesNodeString.Contains("hpLEDMDeviceType"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Is it a proxied device -- assumes the message body 
        /// of the xml doc is a Probe Match
        /// </summary>
        /// <param name="xmlDoc">Xml Document as IXPathNavigable</param>
        /// <returns>true if this is proxied</returns>
        public static bool IsProxiedDevice(IXPathNavigable xmlDoc)
        {
            if (xmlDoc == null)
            {
                return false;
            }

            XmlElement xmlElement = xmlDoc as XmlElement;

            if (xmlElement == null)
            {
                return false;
            }

            // Find the proxied marker 
            XmlNodeList typesNodeList = xmlElement.GetElementsByTagName("DeviceProxied", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0");

            if (typesNodeList == null || typesNodeList.Count <= 0)
            {
                return false;
            }

            XmlNode typesNode = typesNodeList[0];

            if (typesNode == null)
            {
                return false;
            }

            string typesNodeString = typesNode.InnerXml;

            if (typesNodeString != null &&
                bool.Parse(typesNodeString))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the Mac Address From Probe Match
        /// </summary>
        /// <param name="xmlDoc">Xml document.</param>
        /// <returns>mac address as string.</returns>
        public static string GetHardwareAddressStringFromProbeMatch(IXPathNavigable xmlDoc)
        {
            if (xmlDoc == null)
            {
                return null;
            }

            XmlElement xmlElement = xmlDoc as XmlElement;

            if (xmlElement == null)
            {
                return null;
            }

            string hardwareAddressString = string.Empty;

            // Find the Hardware Address
            XmlNodeList hardwareAddressNodeList = xmlElement.GetElementsByTagName("HardwareAddress", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0");

            // A missing HardwareAddress gives an empty string, while input that is null or not an
            // XmlElement gives null.
            if (hardwareAddressNodeList.Count > 0)
            {
                hardwareAddressString = hardwareAddressNodeList[0].InnerText;
            }

            return hardwareAddressString;
        }

        /// <summary>
        /// Gets the device id from ProbeMatch xmldoc.
        /// </summary>
        /// <param name="xmlDoc">Xml document.</param>
        /// <returns>device Id in string format.</returns>
        public static string GetDeviceIdStringFromProbeMatch(IXPathNavigable xmlDoc)
        {
            if (xmlDoc == null)
            {
                return null;
            }

            XmlElement xmlElement = xmlDoc as XmlElement;

            if (xmlElement == null)
            {
                return null;
            }

            string deviceIdString = string.Empty;

            // Find the Device Id
            XmlNodeList deviceIdNodeList = xmlElement.GetElementsByTagName("DeviceId", "http://www.hp.com/schemas/imaging/con/pwg/sm/1.0");

            // DeviceId is looked up in the pwg/sm namespace. GetDeviceIdFromAdaptedProbeMatch uses
            // "DeviceID" in the dictionaries namespace instead.
            if (deviceIdNodeList.Count > 0)
            {
                deviceIdString = deviceIdNodeList[0].InnerText;
            }

            return deviceIdString;
        }

        /// <summary>
        /// Gets the NIC model from Probe Match.
        /// </summary>
        /// <param name="probeMatch">Probe Match document.</param>
        /// <returns>NIC Model as string.</returns>
        public static string GetNicModelFromProbeMatch(IXPathNavigable probeMatch)
        {
            return WSHelper.GetVendorExtensionValueFromProbeMatch(probeMatch, "dd:NICIdentification/dd:MakeAndModel");
        }

        /// <summary>
        /// Gets the NIC Firmware Version from ProbeMatch
        /// </summary>
        /// <param name="probeMatch">Probe Match document.</param>
        /// <returns>NIC firmware version as string.</returns>
        public static string GetNicFirmwareVersionFromProbeMatch(IXPathNavigable probeMatch)
        {
            // Non-Spec Firmware ID, but both exist in some firmware implementations, with random data in the fields.
            // Prefer Revision over Date
            string firmware = WSHelper.GetVendorExtensionValueFromProbeMatch(probeMatch, "dd:NICIdentification/dd:Version/dd:Revision");

            // Date is used only when the Revision element is absent. An empty Revision element
            // yields an empty string and is kept.
            if (firmware == null)
            {
                firmware = WSHelper.GetVendorExtensionValueFromProbeMatch(probeMatch, "dd:NICIdentification/dd:Version/dd:Date");
            }

            return firmware;
        }

        /// <summary>
        /// Gets the device model from ProbeMatch.
        /// </summary>
        /// <param name="probeMatch">Probe Match document.</param>
        /// <returns>Device model as string.</returns>
        public static string GetDeviceModelFromProbeMatch(IXPathNavigable probeMatch)
        {
            return WSHelper.GetVendorExtensionValueFromProbeMatch(probeMatch, "dd:DeviceIdentification/dd:MakeAndModel");
        }

        /// <summary>
        /// Gets the Device Firmware Version from ProbeMatch
        /// </summary>
        /// <param name="probeMatch">Probe Match document.</param>
        /// <returns>Device firmware version as string.</returns>
        public static string GetDeviceFirmwareVersionFromProbeMatch(IXPathNavigable probeMatch)
        {
            // Non-Spec Firmware ID, but both exist in some firmware implementations, with random data in the fields.
            // Prefer Revision over Date
            string firmware = WSHelper.GetVendorExtensionValueFromProbeMatch(probeMatch, "dd:DeviceIdentification/dd:Version/dd:Revision");

            if (firmware == null)
            {
                firmware = WSHelper.GetVendorExtensionValueFromProbeMatch(probeMatch, "dd:DeviceIdentification/dd:Version/dd:Date");
            }

            return firmware;
        }

        /// <summary>
        /// Gets the Device Position from ProbeMatch
        /// </summary>
        /// <param name="probeMatch">Probe Match document.</param>
        /// <returns>Device position as number, or -1.</returns>
        public static int GetPositionFromProbeMatch(IXPathNavigable probeMatch)
        {           
            string position = WSHelper.GetVendorExtensionValueFromProbeMatch(probeMatch, "dd:Position");

            int positionAsInt = -1;

            // A missing value comes back as null and fails TryParse, so the result is -1.
            // Non-numeric text also gives -1.
            if (int.TryParse(position, out positionAsInt))
            {
                return positionAsInt;
            }

            return -1;
        }

        /// <summary>
        /// Gets the device family from probeMatch xmldoc.
        /// </summary>
        /// <param name="xmlDocs">Xml document.</param>
        /// <returns>Device family in string format.</returns>
        public static string GetLPDWWMatch(XmlDocument xmlDocs)
        {
            string deviceFamily = string.Empty;
            // The lookup matches the qualified name "dd:MakeAndModelFamily" literally, by prefix
            // and not by namespace. The loop keeps the last match, and the result is empty when
            // there is none.
            XmlNodeList deviceFamilyList = xmlDocs.GetElementsByTagName("dd:MakeAndModelFamily");
            for (int j = 0; j < deviceFamilyList.Count; j++)
            {                 
                 deviceFamily = deviceFamilyList[j].InnerXml;
            }
            return deviceFamily;
        }

        #endregion

        #region Public Web Helpers (Internal/Adapter Use)

        /// <summary>
        /// Gets a the vendor extension information from a specified probe match
        /// </summary>
        /// <param name="probeMatch">Probe Match document.</param>
        /// <param name="xpath">the xpath filter which describes what to look for.</param>
        /// <returns>The first value that exists.</returns>
        private static string GetVendorExtensionValueFromProbeMatch(IXPathNavigable probeMatch, string xpath)
        {
            if (probeMatch == null)
            {
                return null;
            }

            XmlElement xmlElement = probeMatch as XmlElement;
            if (xmlElement == null)
            {
                return null;
            }

            // The prefixes are registered on the document's own name table so they can be used in
            // the XPath below.
            XmlNamespaceManager probeMatchNamespaceManager = new XmlNamespaceManager(xmlElement.OwnerDocument.NameTable);
            probeMatchNamespaceManager.AddNamespace("hpd", "http://www.hp.com/schemas/imaging/con/discovery/2006/09/19");
            probeMatchNamespaceManager.AddNamespace("dd", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0");

            XmlNodeList probeMatchList = xmlElement.GetElementsByTagName("ProbeMatch", "http://schemas.xmlsoap.org/ws/2005/04/discovery");

            if (probeMatchList != null && probeMatchList.Count > 0)
            {
                // Only the first ProbeMatch is searched. The xpath is resolved under its
                // hpd:VendorExtension child, and the element's inner XML is returned, so markup
                // inside it is returned as well.
                XmlNode node = probeMatchList[0].SelectSingleNode("hpd:VendorExtension/" + xpath, probeMatchNamespaceManager);
                if (node != null)
                {
                    return node.InnerXml;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the Device Id From Adapted Probe Match.
        /// </summary>
        /// <param name="xmlDoc">Xml document.</param>
        /// <returns>Device Id as string.</returns>
        public static string GetDeviceIdFromAdaptedProbeMatch(IXPathNavigable xmlDoc)
        {
            if (xmlDoc == null)
            {
                return null;
            }

            XmlElement xmlElement = xmlDoc as XmlElement;

            if (xmlElement == null)
            {
                return null;
            }

            string deviceId = null;

            // Find the Device Id
            XmlNodeList deviceIdNodeList = xmlElement.GetElementsByTagName("DeviceID", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0");

            if (deviceIdNodeList.Count > 0)
            {
                deviceId = deviceIdNodeList[0].InnerXml;
            }

            return deviceId;
        }
        #endregion Public Web Helpers

        public static string GetSerialNumberFromTransferGet(IXPathNavigable xmlElement)
        {
            return GetWsdpItemFromTransferGet(xmlElement, "SerialNumber");
        }

        /// <summary>
        /// Gets the manufacturer from transfer get.
        /// </summary>
        /// <param name="xmlElement">The xml element.</param>
        /// <returns>the manufacturer</returns>
        public static string GetManufacturerFromTransferGet(IXPathNavigable xmlElement)
        {
            return GetWsdpItemFromTransferGet(xmlElement, "Manufacturer");
        }

        /// <summary>
        /// Gets the model number from transfer get.
        /// </summary>
        /// <param name="xmlElement">The xml element.</param>
        /// <returns>the model number</returns>
        public static string GetModelNumberFromTransferGet(IXPathNavigable xmlElement)
        {
            return GetWsdpItemFromTransferGet(xmlElement, "ModelNumber");
        }
        
        public static string GetRequestFormat(string uri, string probeMatchXml, bool isDiscovery, string ProbeUri, string deviceId = null, string macAddress = null, string networkId = null)
        {
            string requestFormat = string.Empty;
            XmlDocument requestDoc;
            XmlElement bodyElement;
            XmlElement envelopeElement;
            XmlElement headerElement;
            XmlElement actionElement;
            XmlElement messageIdElement;
            XmlElement replyToElement;
            XmlElement xDeviceID = null;
            XmlElement xMacAddress = null;
            XmlElement xNetworkID = null;
            // The out arguments line up by position, not by name. bodyElement receives s:Envelope,
            // envelopeElement receives s:Header, headerElement receives a:Action, actionElement
            // receives a:MessageID, messageIdElement receives a:ReplyTo and replyToElement
            // receives a:To. The appends below depend on this mapping.
            CreateXElements(uri, out requestDoc, out bodyElement, out envelopeElement, out headerElement, out actionElement, out messageIdElement, out replyToElement, ProbeUri);
            if (!isDiscovery)
            {
                xDeviceID = requestDoc.CreateElement("DeviceID", @"http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                xDeviceID.AppendChild(requestDoc.CreateTextNode(deviceId));
                xMacAddress = requestDoc.CreateElement("MacAddress", @"http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                xMacAddress.AppendChild(requestDoc.CreateTextNode(macAddress));
                xNetworkID = requestDoc.CreateElement("NetworkID", @"http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                xNetworkID.AppendChild(requestDoc.CreateTextNode(networkId));
            }
            // These appends put Action, MessageID, ReplyTo and To under s:Header, because
            // envelopeElement holds the header here. Their order is the order they take in the
            // output.
            envelopeElement.AppendChild(headerElement);
            envelopeElement.AppendChild(actionElement);
            envelopeElement.AppendChild(messageIdElement);
            envelopeElement.AppendChild(replyToElement);
            // Device, MAC and network identifiers are added to the header only for non-discovery
            // requests. They come after a:To.
            if (!isDiscovery)
            {
                envelopeElement.AppendChild(xDeviceID);
                envelopeElement.AppendChild(xMacAddress);
                envelopeElement.AppendChild(xNetworkID);
            }
            // The header goes into the envelope before the body, which gives the SOAP order Header
            // then Body.
            bodyElement.AppendChild(envelopeElement);
            XmlElement xmlBodyElement = requestDoc.CreateElement("s", "Body", "http://www.w3.org/2003/05/soap-envelope");
            xmlBodyElement.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
            xmlBodyElement.SetAttribute("xmlns:xsd", "http://www.w3.org/2001/XMLSchema");
            if (isDiscovery)
            {   
                XmlElement xGetAdaptedRequestElement = requestDoc.CreateElement("GetAdaptedProbeMatchRequest", "http://www.hp.com/schemas/imaging/con/service/digitalsending/2009/03/11");
                // LedmProbeMatch is created with no namespace, so it does not inherit the
                // namespace of its parent request element.
                XmlElement xProbeMatchElement = requestDoc.CreateElement("LedmProbeMatch", string.Empty);
                // The text node escapes '&' again when serialized. A probe match "<a>" is written
                // as "&amp;lt;a&amp;gt;", so the receiver has to undo two levels of escaping.
                xProbeMatchElement.AppendChild(requestDoc.CreateTextNode(probeMatchXml.Replace("<", "&lt;").Replace(">", "&gt;")));
                xGetAdaptedRequestElement.AppendChild(xProbeMatchElement);

                xmlBodyElement.AppendChild(xGetAdaptedRequestElement);
            }
            bodyElement.AppendChild(xmlBodyElement);
            requestDoc.AppendChild(bodyElement);
            // InnerXml includes the XML declaration added in CreateXElements, so the result starts
            // with "<?xml version=\"1.0\"?>".
            requestFormat = requestDoc.InnerXml;
            return requestFormat;
        }

        static void CreateXElements(string uri, out XmlDocument requestDoc, out XmlElement soapElement,
            out XmlElement headerElement, out XmlElement actionElement, out XmlElement messageIdElement, out XmlElement replyToElement, out XmlElement toElement, string ProbeUri)
        {
            requestDoc = new XmlDocument();
            // An empty version argument still produces a declaration with version 1.0. It must be
            // appended before the root element.
            XmlNode headerNode = requestDoc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
            requestDoc.AppendChild(headerNode);
            soapElement = requestDoc.CreateElement("s", "Envelope", "http://www.w3.org/2003/05/soap-envelope");
            soapElement.SetAttribute("xmlns:a", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
            headerElement = requestDoc.CreateElement("s", "Header", "http://www.w3.org/2003/05/soap-envelope");
            actionElement = requestDoc.CreateElement("a", "Action", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
            actionElement.AppendChild(requestDoc.CreateTextNode(ProbeUri));
            messageIdElement = requestDoc.CreateElement("a", "MessageID", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
            // Each call gets a new urn:uuid MessageID, so two requests built from the same inputs
            // still have different IDs.
            messageIdElement.AppendChild(requestDoc.CreateTextNode("urn:uuid:" + Guid.NewGuid().ToString()));
            replyToElement = requestDoc.CreateElement("a", "ReplyTo", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
            XmlElement address = requestDoc.CreateElement("a", "Address", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
            address.AppendChild(requestDoc.CreateTextNode("http://schemas.xmlsoap.org/ws/2004/08/addressing/role/anonymous"));
            replyToElement.AppendChild(address);
            toElement = requestDoc.CreateElement("a", "To", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
            toElement.AppendChild(requestDoc.CreateTextNode(uri));
        }

        /// <summary>
        /// Gets the specified item from Transfer Metadata Get namespace
        /// </summary>
        /// <param name="xmlDoc">Xml document.</param>
        /// <param name="wsdpItem">item from within WSDP Transfer Metadata-Get.</param>
        /// <returns>value of item.</returns>
        [SuppressMessage("Microsoft.Design", "CA1055:UriReturnValuesShouldNotBeStrings", Justification = "The device type is a string..and there is an overridded method that accepts IXPathNavigable already.")]
        internal static string GetWsdpItemFromTransferGet(IXPathNavigable xmlDoc, string wsdpItem)
        {
            return GetItemFromTransferGetWithNamespace(xmlDoc, wsdpItem, "http://schemas.xmlsoap.org/ws/2006/02/devprof");
        }

        /// <summary>
        /// Gets the specified item from Transfer Get with given namespace.
        /// </summary>
        /// <param name="item">item from within WSDP Transfer Metadata-Get.</param>
        /// <param name="nameSpace">The namespace to reference for this item.</param>
        /// <param name="xmlDoc">Xml document.</param>
        /// <returns>value of item.</returns>
        [SuppressMessage("Microsoft.Design", "CA1055:UriReturnValuesShouldNotBeStrings", Justification = "The device type is a string..and there is an overridded method that accepts IXPathNavigable already.")]
        internal static string GetItemFromTransferGetWithNamespace(IXPathNavigable xmlDoc, string item, string nameSpace)
        {
            if (xmlDoc == null || item == null || nameSpace == null)
            {
                return null;
            }

            XmlElement xmlElement = xmlDoc as XmlElement;

            if (xmlElement == null)
            {
                return null;
            }

            string itemString = null;

            // Find the item
            XmlNodeList itemNodeList = xmlElement.GetElementsByTagName(item, nameSpace);

            if (itemNodeList != null && itemNodeList.Count > 0)
            {
                // The inner XML of the first matching element anywhere below xmlElement is
                // returned. Null means the input was missing or the item was not found.
                itemString = itemNodeList[0].InnerXml;
            }

            return itemString;
        }

        /// <summary>
        /// Gets the Ledm Adapter Service Endpoint Uri from configuration manager; if it is 
        /// not specified, a ConfigurationException is thrown.
        /// sample xml element
        /// <!-- 
        /// LEDM Discovery Adapter Service Endpoint URI.
        /// allows for local https.
        /// [https://localhost:7627/ledmadaptor/digitalsending]
        /// -->
        /// <configurationsetting name="WSHelper.LedmAdaptorUri" description="LEDM Adapter Uri">
        ///     <property name="StringValue" value="https://localhost:7627/ledmadaptor/digitalsending" />
        /// </configurationsetting>
        /// </summary>
        /// <param name="configXmlFileName">configuration file name</param>
        /// <returns>The Uri we can use to communicate with LEDM Adapter Services</returns>
        internal static Uri GetLedmAdaptorUri(string configXmlFileName)
        {
            // The cast throws an InvalidCastException if the stored item is not a string item.
            ConfigurationItemString configurationSetting = (ConfigurationItemString)IXVEVO.Imaging.Wjp.Sdk.Core.Framework.ConfigurationHelper.Instance.GetConfigurationItem("WSHelper.LedmAdaptorUri");

            if (configurationSetting != null && configurationSetting.StringValue != null)
            {
                return new Uri(configurationSetting.StringValue);
            }
            else
            {
                // This exception is the signal LedmAdaptorUri uses to fall back to its default
                // address.
                throw new ConfigurationException();
            }
        }

        /// <summary>
        /// Sets the Ledm Adapter Service Endpoint Uri in the configuration manager.
        /// sample xml element
        /// <!-- 
        /// LEDM Discovery Adapter Service Endpoint URI.
        /// allows for local https.
        /// [https://localhost:7627/ledmadaptor/digitalsending]
        /// -->
        /// <configurationsetting name="WSHelper.LedmAdaptorUri" description="LEDM Adapter Uri">
        ///     <property name="StringValue" value="https://localhost:7627/ledmadaptor/digitalsending" />
        /// </configurationsetting>
        /// </summary>
        /// <param name="configXmlFileName">configuration file name</param>
        /// <param name="uri">ledm uri.</param>
        internal static void SetLedmAdaptorUri(Uri uri, string configXmlFileName)
        {
            if (uri == null || configXmlFileName == null)
            {
                // Both arguments are required, and a null one throws before anything is written.
                throw new ConfigurationException("cannot have null params");
            }

            ConfigurationHelper configurationManager = ConfigurationHelper.Instance;
            ConfigurationItemString configurationSetting = new ConfigurationItemString("WSHelper.LedmAdaptorUri", null);

            configurationSetting.StringValue = uri.ToString();

            // Save the settings back to the file.
            configurationManager.SetConfigurationItem(configurationSetting);
        }

        /// <summary>
        /// Gets the Ledm Adapter Service Endpoint Port from configuration manager and if it is 
        /// not specified, it should return a default value of the passed in port.
        /// sample xml element
        /// <!-- 
        /// LEDM Proxy Discovery Port. 
        /// [27893]
        /// -->
        /// <configurationsetting name="WSHelper.LedmProxyDiscoveryPort" description="LEDM Proxy Discovery Port">
        ///     <property name="StringValue" value="27893" />
        /// </configurationsetting>
        /// </summary>
        /// <param name="configXmlFileName">configuration file name</param>
        /// <param name="defaultPort">default port to use if not specified.</param>
        /// <returns>The Port we can use to communicate with LEDM Adapter Services</returns>
        internal static int GetLedmProxyDiscoveryPort(string configXmlFileName, int defaultPort)
        {
            // assign it a bad value so we know if it is not in the configuration
            // file!
            int discoveryPort = -1;

            ConfigurationItemString configurationSetting = (ConfigurationItemString)IXVEVO.Imaging.Wjp.Sdk.Core.Framework.ConfigurationHelper.Instance.GetConfigurationItem("WSHelper.LedmProxyDiscoveryPort");           

            // The value is reset only when it is present but not numeric. When it is absent it
            // stays -1. A stored "-1" is also treated as missing.
            if (configurationSetting != null && configurationSetting.StringValue != null
                && !int.TryParse(configurationSetting.StringValue, out discoveryPort))
            {
                discoveryPort = -1;
            }

            // if we didn't get the port from the config file, persist
            // the default port to the config file and return.
            if (discoveryPort == -1)
            {
                discoveryPort = defaultPort;
                // The default is persisted at once, so the configuration holds a value after the
                // first read.
                SetLedmProxyDiscoveryPort(discoveryPort, configXmlFileName);
            }

            return discoveryPort;
        }

        /// <summary>
        /// Sets the Ledm Adapter Proxy Discovery Port in the configuration manager.
        /// sample xml element
        /// <!-- 
        /// LEDM Proxy Discovery Port. 
        /// [27893]
        /// -->
        /// <configurationsetting name="WSHelper.LedmProxyDiscoveryPort" description="LEDM Proxy Discovery Port">
        ///     <property name="StringValue" value="27893" />
        /// </configurationsetting>
        /// </summary>
        /// <param name="configXmlFileName">configuration file name</param>
        /// <param name="port">the Ledm Proxy UDP Port.</param>
        internal static void SetLedmProxyDiscoveryPort(int port, string configXmlFileName)
        {
            if (configXmlFileName == null)
            {
                throw new ConfigurationException("cannot have null params");
            }

            ConfigurationHelper configurationManager = ConfigurationHelper.Instance;
            ConfigurationItemString configurationSetting = new ConfigurationItemString("WSHelper.LedmProxyDiscoveryPort", null);

            // The port is stored in invariant culture so it parses back the same way under any
            // locale.
            configurationSetting.StringValue = port.ToString(CultureInfo.InvariantCulture);

            configurationManager.SetConfigurationItem(configurationSetting);
        }

        /// <summary>
        /// Gets the Ledm Adapter Service Endpoint Port from configuration manager and if it is 
        /// not specified, it should return a default value of the passed in port.
        /// sample xml element
        /// <!-- 
        /// LEDM Proxy Listener Port. 
        /// [27894]
        /// -->
        /// <configurationsetting name="WSHelper.LedmProxyListenerPort" description="LEDM Proxy Listener Port">
        ///     <property name="StringValue" value="27894" />
        /// </configurationsetting>
        /// </summary>
        /// <param name="configXmlFileName">configuration file name</param>
        /// <param name="defaultPort">default port to use if not specified.</param>
        /// <returns>The Port we can use to communicate with LEDM Adapter Services</returns>
        internal static int GetLedmProxyListenerPort(string configXmlFileName, int defaultPort)
        {
            // assign it a bad value so we know if it is not in the configuration
            // file!
            int listenerPort = -1;

            ConfigurationItemString configurationSetting = (ConfigurationItemString)IXVEVO.Imaging.Wjp.Sdk.Core.Framework.ConfigurationHelper.Instance.GetConfigurationItem("WSHelper.LedmProxyListenerPort");
           
            // This follows the same rules as the discovery port: absent, non-numeric or "-1" all
            // lead to the default being stored.
            if (configurationSetting != null && configurationSetting.StringValue != null
                && !int.TryParse(configurationSetting.StringValue, out listenerPort))
            {
                listenerPort = -1;
            }

            // if we didn't get the port from the config file, persist
            // the default port to the config file and return.
            if (listenerPort == -1)
            {
                listenerPort = defaultPort;
                SetLedmProxyListenerPort(listenerPort, configXmlFileName);
            }

            return listenerPort;
        }

        /// <summary>
        /// Sets the Ledm Adapter Service Endpoint Port in the configuration manager.
        /// sample xml element
        /// <!-- 
        /// LEDM Proxy Listener Port. 
        /// [27894]
        /// -->
        /// <configurationsetting name="WSHelper.LedmProxyListenerPort" description="LEDM Proxy Listener Port">
        ///     <property name="StringValue" value="27894" />
        /// </configurationsetting>
        /// </summary>
        /// <param name="configXmlFileName">configuration file name</param>
        /// <param name="port">hte listener port.</param>
        internal static void SetLedmProxyListenerPort(int port, string configXmlFileName)
        {
            if (configXmlFileName == null)
            {
                throw new ConfigurationException("cannot have null params");
            }

            ConfigurationHelper configurationManager = ConfigurationHelper.Instance;
            ConfigurationItemString configurationSetting = new ConfigurationItemString("WSHelper.LedmProxyListenerPort", null);

            configurationSetting.StringValue = port.ToString(CultureInfo.InvariantCulture);

            configurationManager.SetConfigurationItem(configurationSetting);
        }
    }
}
