/*
 * An SNMP error status together with an integer Index.
 */
namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp
{
    public interface ISnmpError
    {
        SnmpErrorStatus Status
        {
            get;
        }
        int Index
        {
            get;
        }
    }
}
