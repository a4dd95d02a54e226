using System;

namespace IXVEVO.Imaging.Wjp.Discovery.Client
{
    //======================================================================================
    // Protocol
    //
    /// <summary>
    /// An enumeration that stores the possible protocols that are used in discovery.
    /// </summary>
    //======================================================================================
    [Serializable]
    public enum Protocol
    {
        /// <summary>
        /// SnmpV1AndV3 is its own member, not a combination. There is no [Flags], so values are not
        /// meant to be OR'ed.
        /// </summary>
        DNS,
        SnmpV1,
        SnmpV3,
        SnmpV1AndV3,
        WMI,
        LargeSubnetDiscovery,
        WsMan
    }
}
