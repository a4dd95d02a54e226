using System;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp
{
    //======================================================================================
    // SnmpGenericTrapType Enum
    //
    /// <summary>
    /// A enumeration that stores the types of possible Snmp generic trap types.
    /// </summary>
    //======================================================================================
    public enum SnmpGenericTrapType
    {
        /// <summary>
        /// 0 to 6 match the SNMPv1 generic-trap field, so the wire value can be cast directly.
        /// </summary>
        ColdStart = 0,
        WarmStart,
        LinkDown,
        LinkUp,
        AuthenticationFailure,
        EgpNeighborLoss,
        EnterpriseSpecific
    }
}
