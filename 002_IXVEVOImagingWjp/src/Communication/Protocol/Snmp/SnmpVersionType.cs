namespace IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp
{
    //======================================================================================
    // SnmpVersionType Enum
    //
    /// <summary>
    /// An enumeration that stores the types of Snmp requests that are possible.
    /// </summary>
    //======================================================================================
    public enum SnmpVersionType
    {
        /// <summary>
        /// Version1 = 0, Version2C = 1 and Version3 = 3 equal the SNMP message version field.
        /// Unknown is outside that range.
        /// </summary>
        Unknown  = -1,
        Version1 = 0,
        Version2C,
        Version3 = 3
    }
}
