namespace IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp
{
    //======================================================================================
    // SnmpV3AuthenticationProtocolType
    //
    /// <summary>
    /// An enumeration that stores the different types of possible Snmp version 3 Authentication Protocol types.
    /// </summary>
    //======================================================================================
    public enum SnmpV3AuthenticationProtocolType
    {
        /// <summary>
        /// MD5 is 0, so an unset value selects MD5.
        /// </summary>
        MD5 = 0,
        SHA
    }
}
