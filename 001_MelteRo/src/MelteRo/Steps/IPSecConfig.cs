using System.Collections.Generic;
using Newtonsoft.Json;

namespace MelteRo.Steps
{
    #region using
    using System.Collections.Generic;
    using Newtonsoft.Json;
    #endregion
    /// <summary>
    /// Class to get IPsec details from Json file and to pass to EAP server
    /// </summary>
    public class IPSecConfig
    {

        #region Properties

        /// <summary>
        /// Initializes a new instance of the <see cref="IPSecConfig"/> class.
        /// </summary>
        public IPSecConfig()
        {

        }

        /// <summary>
        /// it has the mapping names for the IPsecAdvancedSettings details for Json file/ Payload details
        /// </summary>
        public class IPsecAdvancedSettings
        {
            /// <summary>
            /// The property names have no JsonProperty attributes; Json.NET's default matching
            /// ignores case, so the JSON names must agree with these names apart from case.
            /// </summary>
            public string FailsafeOption { get; set; }
            public IList<string> BroadcastMulticastBypassService { get; set; }
        }

        /// <summary>
        /// it has the mapping names for the IPsecSpecificSettings details for Json file/ Payload details
        /// </summary>
        public class IPsecSpecificSettings
        {
            /// <summary>
            /// Numeric values such as retries and intervals are kept as strings, so no range or
            /// format is checked while deserializing.
            /// </summary>
            public string Retries { get; set; }
            public string RetransmitInterval { get; set; }
        }

        /// <summary>
        /// it has the mapping names for the IPAddressPrefix details for Json file/ Payload details
        /// </summary>
        public class IPAddressPrefix
        {
            public string IPAddress { get; set; }
            public string Prefix { get; set; }

        }

        /// <summary>
        /// it has the mapping names for the IPAddressRange details for Json file/ Payload details
        /// </summary>
        public class IPAddressRange
        {
            public string IpAddressStart { get; set; }
            public string IpAddressEnd { get; set; }
        }

        /// <summary>
        /// it has the mapping names for the AddressRange details for Json file/ Payload details
        /// </summary>
        public class AddressRange
        {
            /// <summary>
            /// RangeType decides which of IPAddressRange, IPAddress or IPAddressPrefix is filled
            /// in; the others may be null.
            /// </summary>
            public string RangeType { get; set; }
            public IPAddressRange IPAddressRange { get; set; }
            public string IPAddress { get; set; }
            public IPAddressPrefix IPAddressPrefix { get; set; }

        }

        /// <summary>
        /// it has the mapping names for the IPsecAddressTemplates details for Json file/ Payload details
        /// </summary>
        public class IPsecAddressTemplates
        {
            public string AddressTemplateName { get; set; }
            public string AddressTemplateType { get; set; }
            public AddressRange LocalAddressRange { get; set; }
            public AddressRange RemoteAddressRange { get; set; }

        }

        /// <summary>
        /// it has the mapping names for the PortRange details for Json file/ Payload details
        /// </summary>
        public class PortRange
        {
            public string PortStart { get; set; }
            public string PortEnd { get; set; }
        }

        /// <summary>
        /// it has the mapping names for the ServicePortRange details for Json file/ Payload details
        /// </summary>
        public class ServicePortRange
        {
            /// <summary>
            /// RangeType decides whether PortRange or the single Port is used.
            /// </summary>
            public string RangeType { get; set; }
            public PortRange PortRange { get; set; }
            public string Port { get; set; }
        }


        /// <summary>
        /// it has the mapping names for the IPsecServices details for Json file/ Payload details
        /// </summary>
        public class IPsecServices
        {
            public string ServiceId { get; set; }
            public string ServiceName { get; set; }
            public string ServiceType { get; set; }
            public string ServiceTransportType { get; set; }
            public ServicePortRange ServiceSendPortRange { get; set; }
            public ServicePortRange ServiceRecvPortRange { get; set; }
        }

        /// <summary>
        /// it has the mapping names for the ServiceTemplate details for Json file/ Payload details
        /// </summary>
        public class ServiceTemplate
        {
            public string ServiceTemplateName { get; set; }
            public string ServiceTemplateType { get; set; }
            /// <summary>
            /// Lists the ServiceId values that refer to entries in IPsecServices.
            /// </summary>
            public IList<string> ServiceId { get; set; }

        }

        /// <summary>
        /// it has the mapping names for the IPsecServiceTemplates details for Json file/ Payload details
        /// </summary>
        public class IPsecServiceTemplates
        {
            public ServiceTemplate ServiceTemplate { get; set; }

        }

        /// <summary>
        /// it has the mapping names for the ProtocolInfo details for Json file/ Payload details
        /// </summary>
        public class ProtocolInfo
        {
            public string EncapsulationType { get; set; }
            public string CompressionMethod { get; set; }
            public string ProtocolType { get; set; }
            public IList<string> EncryptionMethod { get; set; }
            public IList<string> AuthenticationMethod { get; set; }
        }
        /// <summary>
        /// it has the mapping names for the PFS details for Json file/ Payload details
        /// </summary>
        public class PFS
        {
            public string PFSFlags { get; set; }
            public IList<string> DHGroup { get; set; }

        }
        /// <summary>
        /// it has the mapping names for the PreSharedKeyType details for Json file/ Payload details
        /// </summary>
        public class PreSharedKeyType
        {
            public string KeyEncodingType { get; set; }
            public string AuthenticationMethod { get; set; }
        }

        /// <summary>
        /// it has the mapping names for the PhaseAuthentication details for Json file/ Payload details
        /// </summary>
        public class PhaseAuthentication
        {
            public string AuthenticationType { get; set; }
            /// <summary>
            /// The pre-shared key is held as plain text, with its encoding given by
            /// PreSharedKeyType.
            /// </summary>
            public string PreSharedKey { get; set; }
            public PreSharedKeyType PreSharedKeyType { get; set; }
        }

        /// <summary>
        /// it has the mapping names for the PhaseSALifetime details for Json file/ Payload details
        /// </summary>
        public class PhaseSALifetime
        {
            public string NumberSeconds { get; set; }
            public string NumberKilobytes { get; set; }
        }

        /// <summary>
        /// it has the mapping names for the IKEvConfig details for Json file/ Payload details
        /// </summary>
        public class IKEvConfig
        {
            public PFS PFS { get; set; }
            public string ReplayDetection { get; set; }
            public IList<string> DHGroup { get; set; }
            public string Phase1NegotiationMode { get; set; }
            public IList<string> EncryptionMethod { get; set; }
            public IList<string> AuthenticationMethod { get; set; }
            public PhaseAuthentication Phase1Authentication { get; set; }
            public PhaseSALifetime Phase1SALifetime { get; set; }
            public PhaseSALifetime Phase2SALifetime { get; set; }
        }

        /// <summary>
        /// it has the mapping names for the IPsecTemplates details for Json file/ Payload details
        /// </summary>
        public class IPsecTemplates
        {
            public string TemplateName { get; set; }
            public string TemplateType { get; set; }
            public ProtocolInfo ProtocolInfo { get; set; }
            public string NegotiationMethod { get; set; }
            /// <summary>
            /// This maps only the JSON property IKEv1Config; the IKEvConfig type is shared by name
            /// only.
            /// </summary>
            public IKEvConfig IKEv1Config { get; set; }
        }

        /// <summary>
        /// it has the mapping names for the IPsecRules details for Json file/ Payload details
        /// </summary>
        public class IPsecRules
        {
            /// <summary>
            /// RulePrecedence is a string, so any ordering of rules by it is textual unless it is
            /// parsed first.
            /// </summary>
            public string RulePrecedence { get; set; }
            public string RuleStatus { get; set; }
            public string RuleType { get; set; }
            public string ActionType { get; set; }
            /// <summary>
            /// These names refer to entries in IPsecTemplates, IPsecAddressTemplates and the
            /// service templates by their names.
            /// </summary>
            public string IPsecTemplateName { get; set; }
            public string AddressTemplateName { get; set; }
            public string ServiceTemplateName { get; set; }

        }

        /// <summary>
        /// it has the mapping names for the IPSec details for Json file/ Payload details
        /// </summary>
        public class IPSec
        {
            public string IPsecState { get; set; }
            public IPsecAdvancedSettings IPsecAdvancedSettings { get; set; }
            public IPsecSpecificSettings IPsecSpecificSettings { get; set; }
            public IList<IPsecAddressTemplates> IPsecAddressTemplates { get; set; }
            public IList<IPsecServices> IPsecServices { get; set; }
            public IPsecServiceTemplates IPsecServiceTemplates { get; set; }
            public IList<IPsecTemplates> IPsecTemplates { get; set; }
            public IList<IPsecRules> IPsecRules { get; set; }
        }

        #endregion
    }
}
