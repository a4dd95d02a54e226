using System;

namespace IXVEVO.Imaging.Wjp.Discovery.Client
{
    //======================================================================================
    // MethodState
    //
    /// <summary>
    /// An enumeration that stores the different states of a method.
    /// </summary>
    //======================================================================================
    [Serializable]
    public enum MethodState
    {
        /// <summary>
        /// Only two states; Running is 0, so an unset value reads as Running.
        /// </summary>
        Running,
        Stopped
    }
}
