/*
 * SNMP protocol versions; Version1 is first and therefore the default.
 */
namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp
{
    public enum SnmpVersion
    {
        Version1,

        Version2C,

        Version3
    }
}
