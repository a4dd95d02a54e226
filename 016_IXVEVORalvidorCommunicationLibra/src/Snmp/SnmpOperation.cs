/*
 * SNMP request kinds; NotSupported comes first and so is the default.
 */
namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp
{
    public enum SnmpOperation
    {
        NotSupported,

        Get,

        GetNext,

        Set
    }
}
