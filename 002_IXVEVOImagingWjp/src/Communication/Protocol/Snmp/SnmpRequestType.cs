using System;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp
{
    //======================================================================================
    // SnmpRequestType Enum
    //
    /// <summary>
    /// An enumeration that stores the different types of possible Snmp request types.
    /// </summary>
    //======================================================================================
    public enum SnmpRequestType
    {
        /// <summary>
        /// These are local ordinals, not PDU type tags. GetBulk needs SNMP version 2c or later.
        /// </summary>
        Get    = 0,
        GetNext,
        Set,
        GetBulk
    }
}
