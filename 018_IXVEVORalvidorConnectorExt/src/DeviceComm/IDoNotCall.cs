/*
 * Keeps cloud ids that must not be called; Add marks one and CannotCall checks it.
 */
namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    public interface IDoNotCall
    {
        bool CannotCall(string cloudId);
        void Add(string cloudId);
    }
}
