/*
 * One SNMP value: settable identifier and value, read-only type tag.
 */
namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp
{
    public interface ISnmpVariable
    {
        string ObjectIdentifier { get; set; }

        SnmpOidType SnmpOidType { get; }

        object Value { get; set; }
    }
}
