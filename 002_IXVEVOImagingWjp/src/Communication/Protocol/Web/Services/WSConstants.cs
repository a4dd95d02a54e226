namespace IXVEVO.Imaging.Wjp.Communication.Protocol.Web.Services
{
    //=============================================================================================
    // WSConstants
    //
    /// <summary>
    /// Internal class for storing Web Services constants.
    /// </summary>
    //
    //=============================================================================================
    static class WSConstants
    {
        // xml namespace constants
        internal const string UriWSAddressing = "http://schemas.xmlsoap.org/ws/2004/08/addressing";
        /// <summary>
        /// Namespace URIs are compared as exact strings, so any change to the text or date stops
        /// matching device replies.
        /// </summary>
        internal const string UriWSDiscovery = "http://schemas.xmlsoap.org/ws/2005/04/discovery";
        internal const string UriHPDiscovery = "http://www.hp.com/schemas/imaging/con/discovery/2006/09/19";
        internal const string UriWsdp = "http://schemas.xmlsoap.org/ws/2006/02/devprof";
        internal const string UriDataDictionary = "http://www.hp.com/schemas/imaging/con/dictionaries/1.0";
        internal const string UriPrinterWorkingGroup = "http://www.hp.com/schemas/imaging/con/pwg/sm/1.0";

        // Element names
        internal const string XAddrs = "XAddrs";
        internal const string DataDictionaryDeviceId = "DeviceID";
        internal const string ProbeMatchElementName = "ProbeMatch";
        internal const string PwgDeviceId = "DeviceId";

        //
        // Probe and match constants
        //

        // Transmit time to live
        internal const int Ttl = 4;

        /// <summary>
        /// 64000 is slightly under 64 KiB (65536).
        /// </summary>
        internal const int WSDiscoverySocketBufferSize = 64000;  // Socket buffer size

        internal const int NumberProbeTransmissions = 3;  // Number of times to probe when finding WS devices over ipv6 and ipv4
        /// <summary>
        /// 050 is plain decimal 50 in C#; a leading zero does not make it octal. With three
        /// transmissions, the last probe goes out about 100 ms after the first.
        /// </summary>
        internal const int RetransmissionDelay = 050;     // Delay in milliseconds between retransmits when finding WS devices over ipv6 and ipv4

        /// <summary>
        /// Measured in milliseconds, like the retransmit delay, so replies are awaited for up to 5
        /// s.
        /// </summary>
        internal const int WSDiscoveryReceiveTimeout = 5000;  // receive timeout when waiting for probe responses

        //
        // Transfer constants
        //

        //  XML Namespace Constants
        internal const string UriSoap = "http://www.w3.org/2003/05/soap-envelope";

        /// <summary>
        /// Equals UriWSDiscovery with "/Probe" appended.
        /// </summary>
        internal const string UriWSProbe = "http://schemas.xmlsoap.org/ws/2005/04/discovery/Probe";
        internal const string UriLedm = "http://www.hp.com/schemas/imaging/con/ledm/discoverytree/2007/07/01";
        /// <summary>
        /// The urn form of the same WS-Discovery namespace, used as the address of a multicast
        /// probe.
        /// </summary>
        internal const string UriProbeTo = "urn:schemas-xmlsoap-org:ws:2005:04:discovery";
        internal const string ProbeTypeHPDevice = "hpd:hpDevice";

        // Element names
        internal const string ReferenceParameters = "ReferenceParameters";
        internal const string EndpointReference = "EndpointReference";

        internal const string ProtocolHttps = "https";

        /// <summary>
        /// Each of the four connection timeouts is 60 seconds, so an open, send, receive and close
        /// that all run out take up to 4 minutes.
        /// </summary>
        internal const int OpenTimeout = 60; // When establishing a connection to the WS device - Adding more seconds for more default contigency
        internal const int CloseTimeout = 60; // Closing the connection to the WS device
        internal const int SendTimeout = 60;  // Timeout when sending data on an established connection.
        internal const int ReceiveTimeout = 60; // Timeout when receiving data on an established connection.
        /// <summary>
        /// 6553600 bytes is 100 × 65536, about 6.25 MiB.
        /// </summary>
        internal const int MaxReceivedMessageSize = 6553600; // Unextended DSS MaxEnvelope size.  @100 Mb / 8 bits, x 60 seconds (we picked 10x because some devices take longer to reply to oids) = 6000000 Mbytes
        /// <summary>
        /// 65536 bytes is 64 KiB.
        /// </summary>
        internal const int ElementMaxBufferSize = 65536;  // The reliable messaging protocol requires 64K if receiving messages larger than MaxReceivedMessageSize
        /// <summary>
        /// Spelled as the WCF TransferMode member StreamedRequest, which streams requests and
        /// buffers responses.
        /// </summary>
        internal const string ElementTransferMode = "StreamedRequest";

        // constants used for findng proxy servers
        internal const int WSDiscoveryPort = 3702;
        /// <summary>
        /// Discovery and listener default to the same port 27893; changing one does not change the
        /// other.
        /// </summary>
        internal const int WsLedmProxyDiscoveryPortDefault = 27893;
        internal const int WsLedmProxyListenerPortDefault = 27893;
        /// <summary>
        /// Equals the local part of ProbeTypeHPDevice ("hpd:hpDevice").
        /// </summary>
        internal const string HPDeviceType = "hpDevice";
        internal const string HPLedmDeviceType = "hpLEDMDeviceType";

        //
        // Constants for GetAdaptedProbeMatch
        //
        internal const string UriSystemConfiguration = "urn:hp:imaging:con:service:systemconfiguration:SystemConfigurationService:DeviceIdentification";
        internal const string UrixmlSchema = "http://www.w3.org/2001/XMLSchema-instance";
        internal const string UriwsSchema = "http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd";
        /// <summary>
        /// Same value as UriTransferGet below; the two must be kept equal by hand.
        /// </summary>
        internal const string UriXmlSoap = "http://schemas.xmlsoap.org/ws/2004/09/transfer/Get";
        internal const string UriAddress = "http://schemas.xmlsoap.org/ws/2004/08/addressing/role/anonymous";
        internal const string UriGetProbeMatch = "http://www.hp.com/schemas/imaging/con/service/digitalsending/2009/03/11/GetAdaptedProbeMatch";
        internal const string UriXmlSchemaXsd = "http://www.w3.org/2001/XMLSchema";
        /// <summary>
        /// The verbatim @ changes nothing here since there are no escapes. UriGetProbeMatch is this
        /// value plus "/GetAdaptedProbeMatch".
        /// </summary>
        internal const string UriGetAdaptedProbe = @"http://www.hp.com/schemas/imaging/con/service/digitalsending/2009/03/11";
        

        // Constants for GetXmlRest
        internal const string UriTransferGet = "http://schemas.xmlsoap.org/ws/2004/09/transfer/Get";
        /// <summary>
        /// Has a trailing slash, unlike UriDataDictionary. Exact string comparison treats them as
        /// different namespaces.
        /// </summary>
        internal const string UriDictionariesNS = @"http://www.hp.com/schemas/imaging/con/dictionaries/1.0/";
    }
}
