using IXVEVO.Imaging.Wjp.Discovery.Client;

namespace IXVEVO.Imaging.Wjp.Discovery.Library
{
    //======================================================================================
    // IDiscoveryManagerPlus
    //
    /// <summary>
    /// An interface definition describing the functionality required for registering methods to the discovery manager.
    /// </summary>
    //======================================================================================
    public interface IDiscoveryManagerPlus : IDiscoveryManager
    {
        /// <summary>
        /// Registration lives only on this extension, so code holding a plain IDiscoveryManager
        /// cannot register methods.
        /// </summary>
        void Register(IDiscoveryMethod discoveryMethod);
    }
}
