namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The type of an SNMP variable.
    /// </summary>
    public enum type
    {
        Null,
        Integer,
        OctetString,
        ObjectIdentifier,
        IpAddress,
        IpAddressString,
        Counter,
        Counter64,
        UnsignedInt32,
        TimeTicks,
        BitString,
        NoSuchObject,
        NoSuchInstance
    }
}
