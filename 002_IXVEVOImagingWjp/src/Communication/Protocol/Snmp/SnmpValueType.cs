using System;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp
{
    //======================================================================================
    // SnmpValueType Enum
    //
    /// <summary>
    /// An enumeration that stores the types of possible Snmp return value types.
    /// </summary>
    //======================================================================================
    public enum SnmpValueType
    {
        /// <summary>
        /// These are local ordinals, not ASN.1 tags. Counter64 cannot appear in version 1 replies.
        /// </summary>
        Null = 0,
        Integer,
        OctetString,
        ObjectIdentifier,
        IPAddress,
        Counter32,
        Gauge32,
        TimeTicks,
        Opaque,
        NSAP,
        Counter64,
        UnsignedInteger,
        Error
    }
}
