/*
 * Declares one creator of ISnmpVariable for each SNMP type, each taking the object identifier
 * first. The value parameters differ in strictness: Integer takes an int; counters, gauges, time
 * ticks and unsigned integers take an object; and Null and the three exception kinds take no
 * value.
 */
namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp
{
    public interface ISnmpVariableFactory
    {
        ISnmpVariable CreateCounter32(string oid, object value);
        ISnmpVariable CreateCounter64(string oid, object value);
        ISnmpVariable CreateEndOfMibViewException(string oid);
        ISnmpVariable CreateGauge32(string oid, object value);
        ISnmpVariable CreateInteger(string oid, int value);
        ISnmpVariable CreateIPAddress(string oid, string address);
        ISnmpVariable CreateNoSuchInstanceException(string oid);
        ISnmpVariable CreateNoSuchObjectException(string oid);
        /// <summary>
        /// Nsap and octet-string values can be given either as raw bytes or as a string.
        /// </summary>
        ISnmpVariable CreateNsap(string oid, byte[] value);
        ISnmpVariable CreateNsap(string oid, string value);
        ISnmpVariable CreateNull(string oid);
        ISnmpVariable CreateObjectIdentifier(string oid, string value);
        ISnmpVariable CreateOctetString(string oid, byte[] value);
        ISnmpVariable CreateOctetString(string oid, string value);
        ISnmpVariable CreateOpaque(string oid, string value);
        ISnmpVariable CreateTimeTicks(string oid, object value);
        ISnmpVariable CreateUnsignedInteger(string oid, object value);
    }
}
