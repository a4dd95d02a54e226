namespace IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp
{
    //======================================================================================
    // SnmpV3PrivacyProtocolType
    //
    /// <summary>
    /// An enumeration that stores the different types of possible Snmp version 3 privacy protocol types.
    /// </summary>
    //======================================================================================
    public enum SnmpV3PrivacyProtocolType
    {
        /// <summary>
        /// DES is 0, so an unset value selects DES. SNMPv3 applies privacy only together with
        /// authentication.
        /// </summary>
        DES = 0,
        AES
    }
}
