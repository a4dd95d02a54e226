using IXVEVO.Imaging.Wjp.Discovery.Client;
using IXVEVO.Imaging.Wjp.Discovery.Library;

namespace IXVEVO.Imaging.Wjp.Discovery.Manager
{
    /// <summary>
    /// Wrapper class to give EOS clients easier access to accessing the database.
    /// </summary>
    public class DbWrapper : IDBWrapper
    {
        /// <summary>
        /// This default database is replaced at once by the constructor argument, so a null
        /// argument leaves db null.
        /// </summary>
        private Database db = new Database();

        /// <summary>
        /// The constructor which uses the given database.
        /// </summary>
        /// <param name="database">The database to wrap.</param>
        public DbWrapper(Database database)
        {
            db = database;
        }

        /// <summary>
        /// Adds a network node to the database.
        /// </summary>
        /// <param name="node"></param>
        public void AddNodeDatabase(NetworkNode node)
        {
            try
            {
                this.db.AddNetworkNode(node);
            }
            catch (DiscoveryDatabaseException)
            {
                // The catch blocks rethrow unchanged, so database exceptions reach the caller as
                // they are.
                throw;
            }
        }

        /// <summary>
        /// Retrieves a cached(previously discovered) network nodes from the database.
        /// </summary>
        /// <returns></returns>
        public NetworkNodeCollection GetDiscoveredNodesDatabase()
        {
            try
            {
                return db.GetNetworkNodes();
            }
            catch (DiscoveryDatabaseException)
            {
                throw;
            }
        }

        /// <summary>
        /// Find a network node in the database.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public NetworkNode FindNodeDatabase(NetworkNode node)
        {
            NetworkNode findNode = null;
            try
            {
                // Lookup is by IPv4 first; the host name is used only when there is no IPv4
                // address, and with neither the result is null.
                if (node.AddressIpv4 != null)
                {
                    findNode = this.db.FindByIpv4Address(node.AddressIpv4);
                }
                else if (node.Hostname != null)
                {
                    findNode = this.db.FindByHostname(node.Hostname);
                }

                return findNode;
            }
            catch (DiscoveryDatabaseException)
            {
                throw;
            }
        }

        /// <summary>
        /// Find the node in the database and set time discovered as well as GUID and IsDiscovered
        /// properties on the node.
        /// </summary>
        /// <param name="node"></param>
        public void FindNodeSetProperties(ref NetworkNode node)
        {
            // The node is only looked up here, never written; callers must store it themselves
            // with AddNodeDatabase.
            NetworkNode dbnode = this.FindNodeDatabase(node);
            if (null == dbnode)
            {
                // A new node gets fresh times and a new GUID, and keeps the TimeDiscoveredFirst
                // set by the listener.
                node.TimeDiscoveredFirst = System.DateTime.Now;
                node.TimeDiscoveredLast = System.DateTime.Now;
                node.TimeResolvedFirst = System.DateTime.Now;
                node.TimeResolvedLast = System.DateTime.Now;
                node.GuidNetworkNode = System.Guid.NewGuid();

            }
            else
            {
                // For a known node the stored record is updated, and its first-seen times and GUID
                // are kept.
                dbnode.TimeDiscoveredLast = System.DateTime.Now;
                dbnode.GuidDiscovery = node.GuidDiscovery;
                dbnode.AddDiscoveryMethods(node.DiscoveryMethods);
                // AdObjects and ManagedUnitType always take the incoming values, even null, while
                // Data, LastDiscoveryMethod and Hostname only replace stored values when they are
                // non-null.
                dbnode.AdObjects = node.AdObjects;
                dbnode.ManagedUnitType = node.ManagedUnitType;

                if (null != node.Data)
                {
                    dbnode.Data = node.Data;
                }

                if (null != node.LastDiscoveryMethod)
                {
                    dbnode.LastDiscoveryMethod = node.LastDiscoveryMethod;
                }

                if (null != node.Hostname && !node.Hostname.Equals(dbnode.Hostname))
                {
                    dbnode.Hostname = node.Hostname;
                }

                // The merged stored record is copied back into the caller's node through the ref
                // parameter.
                node.Copy(dbnode);
            }
       }

        /// <summary>
        /// Deletes the Node from the database.
        /// </summary>
        /// <param name="node"></param>
        public void DeleteNodeDatabase(NetworkNode node)
        {
            try
            {
                // Rows are deleted by IPv4 address only, so a node known only by host name gives a
                // null key here.
                this.db.DeleteNetworkNode(node.AddressIpv4);
            }
            catch (DiscoveryDatabaseException)
            {
                throw;
            }
        }

        /// <summary>
        /// Clears the contents of the network node table.
        /// </summary>
        public void ClearDatabase()
        {
            try
            {
                db.DeleteAllRows();
            }
            catch (DiscoveryDatabaseException)
            {
                throw;
            }
        }

        /// <summary>
        /// Deletes the database and all its tables.
        /// </summary>
        public void DeleteDatabase()
        {
            try
            {
                db.DeleteTables();
            }
            catch (DiscoveryDatabaseException)
            {
                throw;
            }
        }
    }
}
