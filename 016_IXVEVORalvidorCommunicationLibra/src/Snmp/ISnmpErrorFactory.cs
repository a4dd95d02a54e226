/*
 * Builds an ISnmpError from an index and a status.
 */
namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp
{
    public interface ISnmpErrorFactory
    {
        ISnmpError Create(int index, SnmpErrorStatus status);
    }
}
