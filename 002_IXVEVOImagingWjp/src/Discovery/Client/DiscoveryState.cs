using System;

namespace IXVEVO.Imaging.Wjp.Discovery.Client
{
    //======================================================================================
    // DiscoveryState
    // 
    /// <summary>
    /// An enumeration that stores the possible states of discovery.
    /// </summary>
    //======================================================================================
    [Serializable]
    public enum DiscoveryState
    {
        /// <summary>
        /// Running is 0, so an unset state reads as Running.
        /// </summary>
        Running,
        Stopped,
        Completed,
        /// <summary>
        /// A discovery that has started is running.
        /// </summary>
        Started = Running
    }
}
