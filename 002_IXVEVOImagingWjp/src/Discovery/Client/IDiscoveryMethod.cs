/*
 * Declares one discovery technique. StartDiscovery runs it with settings and credentials and
 * returns the nodes it found as a NetworkNodeCollection. Progress is read through NodesDiscovered,
 * PercentComplete and DiscoveryState; those counters are read-only here, and IDiscoveryMethodPlus
 * adds their setters.
 */
namespace IXVEVO.Imaging.Wjp.Discovery.Client
{
    //======================================================================================
    // IDiscoveryMethod
    // 
    /// <summary>
    /// An interface definition for Discovery Method.
    /// </summary>
    //======================================================================================
    public interface IDiscoveryMethod
    {
        string MethodName { get; }

        MethodState DiscoveryState { get; }

        int NodesDiscovered { get; }

        int PercentComplete { get; }

        DiscoverySettings DefaultDiscoverySettings { get; set; }

        NetworkNodeCollection StartDiscovery(DiscoverySettings settings, Sdk.Core.Framework.CredentialList credentials);

        void StopDiscovery();

        string GetVersion();
    }
}
