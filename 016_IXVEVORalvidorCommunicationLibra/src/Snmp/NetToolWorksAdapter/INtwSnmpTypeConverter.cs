/*
 * Converts SNMP variables both ways between this library's ISnmpVariable and NetToolWorks'
 * SnmpVariable.
 */
using NetToolWorks.Snmp;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter
{
    internal interface INtwSnmpTypeConverter
    {
        SnmpVariable ConvertFrom(ISnmpVariable snmpVariable);
        ISnmpVariable ConvertTo(SnmpVariable snmpVariable);
    }
}
