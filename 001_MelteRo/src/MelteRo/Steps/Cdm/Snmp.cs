/*
 * Groups plain data classes, with no logic, that describe SNMP settings as named fields. Every
 * setting value, including on/off switches and numeric limits, is held as a string. There are two
 * families: flat classes that carry a version field beside one or more settings, and wrapper
 * classes whose single property nests a settings object, as snmpV3Cdm holds snmpV3Config.
 */
using System.Collections;
using System.Collections.Generic;

namespace MelteRo.Steps.Cdm
{
    public class Snmp
    {
        /// <summary>
        /// The top of a listing of network interfaces, each of which carries a list of links.
        /// </summary>
        public class Rootobject
        {
            public string version { get; set; }
            public IEnumerable<Networkinterface> networkInterfaces { get; set; }
        }

        public class Networkinterface
        {
            public string networkInterfaceName { get; set; }
            public string networkInterfaceType { get; set; }
            public List<Link> links { get; set; }
        }

        /// <summary>
        /// A rel and href pair, one entry in an interface's links.
        /// </summary>
        public class Link
        {
            public string rel { get; set; }
            public string href { get; set; }
        }

        /// <summary>
        /// Full SNMPv3 settings in the flat form, with the passwords held as plain strings beside
        /// the version.
        /// </summary>
        public class SnmpV3
        {
            public string version { get; set; }
            public string snmpv3Enabled { get; set; }
            public string securityName { get; set; }
            public string keyType { get; set; }
            public string authenticationAlgorithm { get; set; }
            public string authenticationPassword { get; set; }
            public string privacyAlgorithm { get; set; }
            public string privacyPassword { get; set; }
        }

        /// <summary>
        /// This class and the five after it each pair version with one SNMPv3 policy setting, so
        /// each carries a single policy value on its own.
        /// </summary>
        public class SnmpV3Complexity
        {
            public string version { get; set; }
            public string complexityEnabled { get; set; }
        }

        public class SnmpV3LockoutEnabled
        {
            public string version { get; set; }
            public string lockoutEnabled { get; set; }
        }

        public class SnmpV3LockoutDuration
        {
            public string version { get; set; }
            public string lockoutDuration { get; set; }
        }

        public class SnmpV3FailedAttempts
        {
            public string version { get; set; }
            public string failedAttempts { get; set; }
        }

        public class SnmpV3LockoutCounterReset
        {
            public string version { get; set; }
            public string lockoutCounterReset { get; set; }
        }

        public class SnmpV3MinPassphraseLength
        {
            public string version { get; set; }
            public string minPassphraseLength { get; set; }
        }

        /// <summary>
        /// SNMP v1/v2 settings in flat form; Snmpv1v2RW below repeats only the enabled and access
        /// fields, without a version.
        /// </summary>
        public class Snmpv1v2
        {
            public string version { get; set; }
            public string snmpv1v2Enabled { get; set; }
            public string accessOption { get; set; }
            public string readOnlyCommunityName { get; set; }
            public string readOnlyPublicAllowed { get; set; }
            public string writeOnlyCommunityName { get; set; }
        }

        public class Snmpv1v2RW
        {
            public string snmpv1v2Enabled { get; set; }
            public string accessOption { get; set; }
        }

        /// <summary>
        /// This class and the next two each hold one community setting, without a version.
        /// </summary>
        public class ReadCommunityName
        {
            public string readOnlyCommunityName { get; set; }
        }

        public class SetCommunityName
        {
            public string writeOnlyCommunityName { get; set; }
        }

        public class GetCommunityNamePublicEnabled
        {
            public string readOnlyPublicAllowed { get; set; }
        }

        /// <summary>
        /// The nested SNMPv3 form names the same settings differently from SnmpV3: enabled rather
        /// than snmpv3Enabled, and passphrase rather than password.
        /// </summary>
        public class snmpV3Config
        {
            public string enabled { get; set; }
            public string securityName { get; set; }
            public string keyType { get; set; }
            public string authenticationAlgorithm { get; set; }
            public string authenticationPassphrase { get; set; }
            public string privacyAlgorithm { get; set; }
            public string privacyPassphrase { get; set; }
        }

        public class snmpV3Cdm
        {
            public snmpV3Config snmpV3Config { get; set; }
        }

        public class SnmpV1V2rwCdm
        {
            public string enabled { get; set; }
            public string accessOption { get; set; }
        }

        /// <summary>
        /// This wrapper and the two below all use the property name snmpV1V2Config, each around a
        /// different inner type, so only the fields of the chosen type are present.
        /// </summary>
        public class SnmpV1V2RwAccessType
        {
            public SnmpV1V2rwCdm snmpV1V2Config { get; set; }
        }

        public class ReadCommunityNameCdm
        {
            public string readOnlyCommunityName { get; set; }
            public string readOnlyCommunityNameSet { get; set; }
        }
        public class ReadWriteCommunityNameCdm
        {
            public string writeOnlyCommunityName { get; set; }
            public string writeOnlyCommunityNameSet { get; set; }
        }

        public class SnmpReadCommunityName
        {
            public ReadCommunityNameCdm snmpV1V2Config { get; set; }
        }

        public class SnmpReadWriteCommunityName
        {
            public ReadWriteCommunityNameCdm snmpV1V2Config { get; set; }
        }
    }
}
