/*
 * Defines SNMP enums for get styles, read or write manager roles, value types, operation kinds and
 * protocol versions.
 */
namespace EapNetworkLib
{
    /// <summary>
    /// Covers only reading styles: single get, get-next and walk.
    /// </summary>
    public enum SnmpGetOperationType
    {
        SnmpGet,
        SnmpGetNext,
        SnmpWalk
    }

    public enum SnmpManagerOperationType
    {
        Read,
        Write
    }

    /// <summary>
    /// Value types carry explicit codes from 0x00 to 0x10, so casts to and from integers keep these
    /// numbers. Each member's position matches its code.
    /// </summary>
    public enum SnmpOidType
    {
        Null = 0x00,
        Integer = 0x01,
        UnsignedInteger = 0x02,
        OctetString = 0x03,
        HexString = 0x04,
        IntegerString = 0x05,
        RealNumberString = 0x06,
        ObjectIdentifier = 0x07,
        IPAddress = 0x08,
        Counter32 = 0x09,
        Counter64 = 0x0A,
        TimeTicks = 0x0B,
        NSAP = 0x0C,
        NoSuchObjectException = 0x0D,
        NoSuchInstanceException = 0x0E,
        HPProprietaryOctetString = 0x0F,
        Gauge32 = 0x10,
    }

    /// <summary>
    /// Unlike SnmpGetOperationType, this also includes SnmpSet.
    /// </summary>
    public enum SnmpOperationType
    {
        SnmpGet,
        SnmpGetNext,
        SnmpSet,
        SnmpWalk
    }

    /// <summary>
    /// The SNMP version constants.
    /// </summary>
    public enum SnmpVersionType
    {
        /// <summary>
        /// The SNMP v1
        /// </summary>
        SnmpVersion1,

        /// <summary>
        /// The SNMP v2 c
        /// </summary>
        SnmpVersion2C,

        /// <summary>
        /// The SNMP v3
        /// </summary>
        SnmpVersion3
    }
}
