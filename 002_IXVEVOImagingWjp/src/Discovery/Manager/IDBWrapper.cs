/*
 * Declares one call that returns the discovered nodes held in a database.
 */
using IXVEVO.Imaging.Wjp.Discovery.Client;

namespace IXVEVO.Imaging.Wjp.Discovery.Manager
{
    public interface IDBWrapper
    {
        NetworkNodeCollection GetDiscoveredNodesDatabase();
    }
}
