// Stand-in for NetToolWorks.Snmp: the msgFlags of an SNMPv3 message (RFC 3412).
using System;

namespace NetToolWorks.Snmp
{
    /// <summary>
    /// SNMPv3 message flags; the callers use several names for the same bits.
    /// </summary>
    [Flags]
    public enum SnmpMessageFlags
    {
        None = 0,
        Authentication = 1,
        Authenticated = Authentication,
        Encryption = 2,
        Encrypted = Encryption,
        Privacy = Encryption,
        Reportable = 4
    }
}
