/*
 * Lists SNMP value types, each name matching one ISnmpVariableFactory creator. The exception
 * entries stand for missing objects, missing instances or ended views.
 */
namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp
{
    public enum SnmpOidType
    {
        Counter32,

        Counter64,

        EndOfMibViewException,

        Gauge32,

        IPAddress,

        Integer,

        Nsap,

        NoSuchInstanceException,

        NoSuchObjectException,

        Null,

        ObjectIdentifier,

        OctetString,

        Opaque,

        TimeTicks,

        UnsignedInteger
    }
}
