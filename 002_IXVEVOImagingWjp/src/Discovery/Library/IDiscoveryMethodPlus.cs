namespace IXVEVO.Imaging.Wjp.Discovery.Library
{
    using Client;

    //======================================================================================
    // IDiscoveryMethodPlus
    //
    /// <summary>
    /// An interface definition describing the functionality required for registering methods to the discovery manager.
    /// </summary>
    //======================================================================================
    public interface IDiscoveryMethodPlus : IDiscoveryMethod
    {
        /// <summary>
        /// These are setters for the read-only progress counters of IDiscoveryMethod; no range is
        /// enforced here.
        /// </summary>
        void SetNodesDiscovered(int nodesDiscovered);

        void SetPercentComplete(int percentComplete);
    }
}
