using IXVEVO.Imaging.Wjp.Discovery.Client;
using System;

namespace IXVEVO.IndependentDiscovery
{
    /// <summary>
    /// No access modifier is given, so the interface is internal to its assembly.
    /// </summary>
    interface IDiscoveryBase
    {
        /// <summary>
        /// Unique ID used to identify a discovery session
        /// </summary>
        Guid DiscoveryId { get; }
        DiscoveryAgent Agent { get; }
        void Discover();
        void Cancel();
    }
}
