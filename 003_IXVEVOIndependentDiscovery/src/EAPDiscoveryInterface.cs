using System;
using System.Collections.Generic;

namespace IXVEVO.IndependentDiscovery
{
    #region Classes
    /// <summary>
    /// This class stores the credential information to be used to communicate with the printers.
    /// Must contain the SNMPv1 string to read the required information from the printer.
    /// </summary>
    public class DiscoveryCredentials
    {
        /// <summary>
        /// This array will contain the SNMPv1 community strings.
        /// All strings in this array will be tried when the device is pinged.
        /// </summary>
        public string[] snmpV1credentials;    
        
        /// <summary>
        /// The credential that will be used for SNMPv3 discovery; 
        /// May be null if SNMPv3 will not be used to discover printers
        /// </summary>
        public SnmpV3Credential[] snmpV3credentials;

        /// <summary>
        /// These domain fields are plain public strings with no checks; any of them may be null
        /// when only SNMP credentials are supplied.
        /// </summary>
        public string userName;
        /// <summary>
        /// Held as plain text in a public field for as long as this object is alive.
        /// </summary>
        public string password;
        public string domainName;        
    }

    /// <summary>
    /// This class is to specify the SNMP v3 credentials required for SNMP v3 communication for discovery
    /// </summary>
    public class SnmpV3Credential
    {
        /// <summary>
        /// The user that will be used for identification
        /// </summary>
        public string userName;
        /// <summary>
        /// The password to be used for Privacy
        /// </summary>
        public string privPassword;
        /// <summary>
        /// The password to be used for Authentication
        /// </summary>
        public string authPassword    ;
        /// <summary>
        /// The context to be used for V3 conversation
        /// </summary>
        public string contextstring   ;
        /// <summary>
        /// The authentication  protocol to  bused (MD5 or SHA)
        /// </summary>
        public SnmpV3AuthenticationProtocolType snmpV3AuthenticationProtocolType;
        /// <summary>
        /// The encyption protocol to be used (DES or AES)
        /// </summary>
        public SnmpV3PrivacyProtocolType snmpV3PrivacyProtocolType;
    }

    /// <summary>
    /// Parameters returned containing all pertinent information about discovered devices.
    /// </summary>
    public class PrinterIdentificationTicket
    {
        /// <summary>
        /// Lets a ticket delivered through NodesDiscovered be matched to the Guid passed to
        /// StartDiscovery and later to DiscoveryComplete.
        /// </summary>
        public Guid DiscoveryID { get; set; }

        public string HostName { get; set; }

        public string IPv4Address { get; set; }

        public string Ipv6Address { get; set; }

        public string ModelName { get; set; }

        public string SerialNumber { get; set; }

        public string MacAddress { get; set; }

        public string BitronicsId { get; set; }

        public string DeviceClass { get; set; }

        public string DeviceType { get; set; }

        public string DeviceManufacturer { get; set; }

        public string GdStatusId { get; set; }

        /// <summary>
        /// Integer properties in this class default to 0 when a value is never assigned, so 0
        /// cannot be told apart from an unset value.
        /// </summary>
        public int IpPrintPort { get; set; }

        public string Mcid { get; set; }

        public string FamilyName { get; set; }

        /// <summary>
        /// Defaults to false when never set, the same as a device reported as not supporting it.
        /// </summary>
        public bool IsLpdwwSupported { get; set; }

        public string NicModel { get; set; }

        public string NicVersion { get; set; }

        public string NicManufacturer { get; set; }

        public int NumberOfPorts { get; set; }

        public string PrinterFirmwareVersion { get; set; }

        public int Port { get; set; }

        public string ResourceMibId { get; set; }

        public string ModelNumber { get; set; }

        public int SnmpPort { get; set; }

        public int SnmpState { get; set; }

        public string StandardPrinterId { get; set; }

        public bool StandardPrinterMib { get; set; }

        public string SystemDescription { get; set; }

        /// <summary>
        /// The property name is spelled as shown; renaming it would break every caller that binds
        /// to this public name.
        /// </summary>
        public string SytemName { get; set; }

        public int DownloadImageState { get; set; }

        /// <summary>
        /// Null unless assigned; callers should check before reading or enumerating it.
        /// </summary>
        public Dictionary<string, string> ResolvedOids { get; set; }
    }

    /// <summary>
    /// This is a collection of PrinterIdentificationTicket, it will hold a list of PITs that is returned in the 
    /// discovery callback.
    /// </summary>
    public class PrinterIdentificationTicketCollection : List<PrinterIdentificationTicket>
    {
    }

    /// <summary>
    /// This class defines an IP range used for IP Range Discovery
    /// </summary>
    public class IPRange
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public IPRange() { }

        /// <summary>
        /// Create an IPRange object.
        /// </summary>
        /// <param name="startIPAddress">The starting IP address for the range.</param>
        /// <param name="endIPAddress">The ending IP address for the range.</param>
        public IPRange(string startIPAddress, string endIPAddress)
        {
            // The constructor does no validation: either address may be null, malformed or out of
            // order, and is stored as given.
            _startIpAddress = startIPAddress;
            _endIpAddress = endIPAddress;
        }

        /// <summary>
        /// Addresses are held as strings, not parsed IPAddress values, so any format check or
        /// ordering of start against end is left to whoever consumes the range.
        /// </summary>
        private string _startIpAddress;
        private string _endIpAddress;

        /// <summary>
        /// The starting IP address for the discovery range.
        /// ex: 10.10.10.2
        /// </summary>
        public string StartIpAddress
        {
            // The setter accepts any string, including null or empty, without checking it against
            // EndIpAddress.
            set { _startIpAddress = value; }
            get { return _startIpAddress; }
        }

        /// <summary>
        /// Then ending IP Address for the discovery range.
        /// ex: 10.10.11.0
        /// </summary>
        public string EndIpAddress
        {
            // As with StartIpAddress, nothing here ensures this address is not below the start of
            // the range.
            set { _endIpAddress = value; }
            get { return _endIpAddress; }
        }
    }

    /// <summary>
    /// A collection of IPRange objects used for IP Range Discovery
    /// </summary>
    public class IPRangeCollection : List<IPRange>
    {
    }
    #endregion

    #region Enums
    /// <summary>
    /// Passed to IDiscoveryObject.DiscoveryComplete together with the total count of discovered
    /// devices.
    /// </summary>
    public enum DiscoveryResult
    {
        Succeeded,
        Failed,
        Cancelled,
        /// <summary>
        /// The names the discovery agents and their callers use for the same three results; a
        /// stopped discovery is a cancelled one.
        /// </summary>
        Success = Succeeded,
        Failure = Failed,
        Stopped = Cancelled
    }

    /// <summary>
    /// Discovery Interface
    /// </summary>
    public interface IDiscoveryFacade
    {
        //Indicates the NotificationSlice. It default to 0 and will call discovery for every point. If set to 10, 
        //the discovery will call discovery for every 10 points.
        int NotificationSlice { get; set; }

        //Indicates the refreshing of the configuration file. If this is true, the discovery will read the config file
        //at the start of discovery. Set this to false to ignore the config file and use values set in the drivers.
        //Setting a NotificationSlice above, if the config file value is set, that value is overwritten.
        bool RefreshConfigurationItems { get; set; }

        /// <summary>
        /// This flag when set will enable PC connect printer discovery.  This differs from the standard LPDWW discovery as it uses 
        /// standard SNMP OID's for discovery.  Be sure to set the oidCollection parameter with the OIDs from the printer for PC connect discovery.
        /// </summary>
        bool EnablePCConnectDiscovery { get; set; }

        /// <summary>
        /// Starts Discovery
        /// </summary>
        void StartDiscovery(Guid discoveryId, IPRangeCollection ipCollection, DiscoveryCredentials dc, IDiscoveryObject callbackObj);

        /// <summary>
        /// Starts a discovery process for the given discovery id.
        /// </summary>
        /// <param name="discoveryId">The discovery Id.</param>
        /// <param name="ipCollection">The IP Ranges to be discovered.</param>
        /// <param name="dc">The credentials for the discovery.</param>
        /// <param name="callbackObj">An object implementing the IDiscoveryObject to return the discovery results.</param>
        void StartDiscovery(Guid discoveryId, IPRangeCollection ipCollection, DiscoveryCredentials dc, IDiscoveryObject callbackObj, IDictionary<string, OidType> oidCollection, IEnumerable<string> hpSupportedDeviceModelCollection);

        /// <summary>
        /// Starts a discovery process for the given discovery id.
        /// </summary>
        /// <param name="discoveryId">The discovery Id.</param>
        /// <param name="ldapTree">the name of the LDAP tree for the discovery.</param>
        /// <param name="skipAd">Whether or not discovery should skip the active directory search.</param>
        /// <param name="numberOfRouterHops">The maximum number of hops to use for the discovery.</param>
        /// <param name="dc">The credentials for the discovery.</param>
        /// <param name="callbackObj">An object implementing the IDiscoveryObject to return the discovery results.</param>
        void StartDiscovery(Guid discoveryId, string ldapTree, bool skipAd, int numberOfRouterHops, DiscoveryCredentials dc,  IDiscoveryObject callbackObj);
        
        /// <summary>
        /// Starts a discovery process for the given discovery id.
        /// </summary>
        /// <param name="discoveryId">The discovery Id.</param>
        /// <param name="ldapTree">the name of the LDAP tree for the discovery.</param>
        /// <param name="skipAd">Whether or not discovery should skip the active directory search.</param>
        /// <param name="numberOfRouterHops">The maximum number of hops to use for the discovery.</param>
        /// <param name="dc">The credentials for the discovery.</param>
        /// <param name="callbackObj">An object implementing the IDiscoveryObject to return the discovery results.</param>
        void StartDiscovery(Guid discoveryId, string ldapTree, bool skipAd, int numberOfRouterHops, DiscoveryCredentials dc, IDiscoveryObject callbackObj, IDictionary<string, OidType> oidCollection, IEnumerable<string> hpSupportedDeviceModelCollection );

        /// <summary>
        /// Cancels discovery for a given discovery id.
        /// </summary>
        /// <param name="discoveryId">The discovery Id of the discovery to cancel.</param>
        void CancelDiscovery(Guid discoveryId);

        /// <summary>
        /// Cancels all currently running discovery processes.
        /// </summary>
        void CancelAllDiscovery();

        /// <summary>
        /// Calls cleanup functions.
        /// </summary>
        void Cleanup();
    }

    /// <summary>
    /// Callback objects should implement this interface.
    /// </summary>
    public interface IDiscoveryObject
    {
        /// <summary>
        /// Notification Callback type
        /// </summary>
        void NodesDiscovered(PrinterIdentificationTicketCollection param);

        /// <summary>
        /// Complete Callback type
        /// </summary>
        void DiscoveryComplete(Guid discoveryId, DiscoveryResult result, int totalCount);
    }  

       

    /// <summary>
    /// Members are declared from most to least verbose, ending with OFF; reordering them changes
    /// their underlying integer values.
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// DEBUG has the value 0 and OFF the value 5, so any comparison on the numeric value
        /// depends on this order.
        /// </summary>
        DEBUG, INFO, WARN, ERROR, FATAL, OFF
    }

    /// <summary>
    /// Exposing the enum type to identify whether to use standard MIB or multi-vendor MIB for walking the OID table.
    /// </summary>
    public enum OidType
    {
        /// <summary>
        /// Appending new members at the end keeps the numeric values of the existing ones, which
        /// matters wherever the value is stored or compared as an integer.
        /// </summary>
        IXVEVO, MultiVendor, Common, MultiVendorHex
    }

    /// <summary>
    /// Exposing the enum type to identify whether to use standard MD5 or SHA for authentication
    /// </summary>
    public enum SnmpV3AuthenticationProtocolType
    {
        /// <summary>
        /// MD5 is 0, so a SnmpV3Credential whose protocol field is never set holds MD5.
        /// </summary>
        MD5, SHA,
        /// <summary>
        /// The same protocols under the names the connector uses.
        /// </summary>
        Md5 = MD5, Sha = SHA
    }

    /// <summary>
    /// Exposing the enum type to identify whether to use standard DES or AES for privacy/Encryption
    /// </summary>
    public enum SnmpV3PrivacyProtocolType
    {
        /// <summary>
        /// DES is 0, so a SnmpV3Credential whose privacy field is never set holds DES.
        /// </summary>
        DES, AES,
        /// <summary>
        /// The same protocols under the names the connector uses.
        /// </summary>
        Des = DES, Aes = AES
    }
    #endregion
}
