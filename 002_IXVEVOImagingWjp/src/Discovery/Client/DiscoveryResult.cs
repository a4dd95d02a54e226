using System;

namespace IXVEVO.Imaging.Wjp.Discovery.Client
{
    //======================================================================================
    // DiscoveryResult
    // 
    /// <summary>
    /// An enumeration that stores the possible results of discovery.
    /// </summary>
    //======================================================================================
    [Serializable]
    public enum DiscoveryResult
    {
        /// <summary>
        /// Success is 0, so it is the default. Values are implicit, so keep the member order.
        /// </summary>
        Success,
        Failure,
        Stopped
    }
}
