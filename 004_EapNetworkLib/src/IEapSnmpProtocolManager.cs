/*
 * Declares SNMP get, get-next, set and walk against a device. Each is shaped by communication
 * options and returns a variable collection.
 */
using NetToolWorks.Snmp;

namespace EapNetworkLib
{
    public interface IEapSnmpProtocolManager
    {
        SnmpVariableCollection Get(SnmpCommunicationOptions snmpCommunicationOptions, string oid);

        /// <summary>
        /// Fetches several OIDs in one call.
        /// </summary>
        SnmpVariableCollection Get(SnmpCommunicationOptions snmpCommunicationOptions, string[] oids);

        SnmpVariableCollection GetNext(SnmpCommunicationOptions snmpCommunicationOptions, string oid);

        SnmpVariableCollection Set(SnmpCommunicationOptions snmpCommunicationOptions, SnmpVariableCollection variables);

        SnmpVariableCollection Walk(SnmpCommunicationOptions snmpCommunicationOptions, string oid);
    }
}
