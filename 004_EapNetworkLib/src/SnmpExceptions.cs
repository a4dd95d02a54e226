/*
 * Defines the exceptions for SNMP setting failures: one verify failure that carries the affected
 * settings, and a set of SNMPv3 credential failures derived from
 * EapInvalidSnmpV3CredentialsException. Each credential exception except the engine ID discovery
 * one is paired with a fixed OID through a public Oid constant, so the type and its identifier
 * travel together. All of them only pass their message, and the settings list where there is one,
 * to their base constructors.
 */
using EapNetworkLib;
using System;
using System.Collections.Generic;

namespace EapNetworkLib
{
    [Serializable]
    public class SnmpSettingVerifyException : EapSettingVerifyException
    {
        /// <summary>
        /// The list of settings goes to the base type with the message, so the settings travel with
        /// the failure.
        /// </summary>
        public SnmpSettingVerifyException(string message, List<Setting> settings) : base(message, settings)
        {
        }
    }

    [Serializable]
    public class SnmpUsmStatsUnsupportedSecLevelsException : EapInvalidSnmpV3CredentialsException
    {
        /// <summary>
        /// Oid is a compile-time constant, so another assembly that uses it gets the value copied
        /// in when that assembly is built.
        /// </summary>
        public const string Oid = "1.3.6.1.6.3.15.1.1.1.0";
        
        public SnmpUsmStatsUnsupportedSecLevelsException(string message) : base(message)
        {
        }
    }

    [Serializable]
    public class SnmpUsmStatsNotInTimeWindowsException : EapInvalidSnmpV3CredentialsException
    {
        public const string Oid = "1.3.6.1.6.3.15.1.1.2.0";
        public SnmpUsmStatsNotInTimeWindowsException(string message)
            : base(message)
        {
        }
    }

    [Serializable]
    public class SnmpUsmStatsUnknownUserNamesException : EapInvalidSnmpV3CredentialsException
    {
        public const string Oid = "1.3.6.1.6.3.15.1.1.3.0";
        public SnmpUsmStatsUnknownUserNamesException(string message)
            : base(message)
        {
        }
    }

    [Serializable]
    public class SnmpUsmStatsUnknownEngineIDsException : EapInvalidSnmpV3CredentialsException
    {
        public const string Oid = "1.3.6.1.6.3.15.1.1.4.0";
        public SnmpUsmStatsUnknownEngineIDsException(string message)
            : base(message)
        {
        }
    }

    [Serializable]
    public class SnmpUsmStatsWrongDigestsException : EapInvalidSnmpV3CredentialsException
    {
        public const string Oid = "1.3.6.1.6.3.15.1.1.5.0";
        public SnmpUsmStatsWrongDigestsException(string message)
            : base(message)
        {
        }
    }

    [Serializable]
    public class SnmpUsmStatsDecryptionErrorsException : EapInvalidSnmpV3CredentialsException
    {
        public const string Oid = "1.3.6.1.6.3.15.1.1.6.0";
        public SnmpUsmStatsDecryptionErrorsException(string message)
            : base(message)
        {
        }
    }

    [Serializable]
    public class SnmpUsmUnknownContextException : EapInvalidSnmpV3CredentialsException
    {
        public const string Oid = "1.3.6.1.6.3.12.1.5.0";
        public SnmpUsmUnknownContextException(string message)
            : base(message)
        {
        }
    }

    [Serializable]
    public class SnmpUsmUnknownPduException : EapInvalidSnmpV3CredentialsException 
    {
        public const string Oid = "1.3.6.1.6.3.11.2.1.3.0";
        public SnmpUsmUnknownPduException(string message)
            : base(message)
        {
        }
    }

    [Serializable]
    public class SnmpDiscoverAuthoritativeEngineIDException : EapInvalidSnmpV3CredentialsException
    {
        /// <summary>
        /// Unlike the other credential exceptions this type has no Oid constant, so only its type
        /// and message tell it apart.
        /// </summary>
        public SnmpDiscoverAuthoritativeEngineIDException(string message)
            : base(message)
        {
        }
    }
}
