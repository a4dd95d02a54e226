// Stand-in for NetToolWorks.Snmp: the SMI types of a variable binding, valued by their BER tags.
namespace NetToolWorks.Snmp
{
    /// <summary>
    /// Types of SNMP variables. Callers use several spellings for one type and parse ToString() by name
    /// (Integer, Null, Counter32, Gauge32, NSAP, UnsignedInteger, NoSuchObject, NoSuchInstance, EndOfMibView);
    /// the order of the aliases is the one for which Mono's Enum.ToString gives those names.
    /// </summary>
    public enum SnmpVariableType
    {
        Integer = 0x02,
        Int = Integer,
        OctetString = 0x04,
        Null = 0x05,
        NullObject = Null,
        ObjectIdentifier = 0x06,
        IPAddress = 0x40,
        Counter = 0x41,
        Counter32 = Counter,
        Gauge = 0x42,
        Gauge32 = Gauge,
        TimeTicks = 0x43,
        Opaque = 0x44,
        NSAPAddress = 0x45,
        Nsap = NSAPAddress,
        NSAP = NSAPAddress,
        Counter64 = 0x46,
        Unsigned32 = 0x47,
        UnsignedInteger = Unsigned32,
        NoSuchObject = 0x80,
        NoSuchObjectException = NoSuchObject,
        NoSuchInstance = 0x81,
        NoSuchInstanceException = NoSuchInstance,
        EndOfMibView = 0x82,
        EndOfMibViewException = EndOfMibView
    }
}
