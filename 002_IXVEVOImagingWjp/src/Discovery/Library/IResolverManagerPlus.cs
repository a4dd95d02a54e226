using IXVEVO.Imaging.Wjp.Discovery.Client;

namespace IXVEVO.Imaging.Wjp.Discovery.Library
{
    //======================================================================================
    // IResolverManagerPlus
    //
    /// <summary>
    /// An interface definition describing the functionality required for registering methods to the resolver manager.
    /// </summary>
    //======================================================================================
    public interface IResolverManagerPlus : IResolverManager
    {
        /// <summary>
        /// Registration is kept off IResolverManager, so plain resolver-manager callers cannot add
        /// methods.
        /// </summary>
        void Register(IResolverMethod resolverMethod);
    }
}
