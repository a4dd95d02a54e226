using System;

namespace IXVEVO.Imaging.Wjp.Discovery.Client
{
    //======================================================================================
    // ListenerState
    //
    /// <summary>
    /// An enumeration that stores the possible states of a Listener.
    /// </summary>
    //======================================================================================
    [Serializable]
    public enum ListenerState
    {
        /// <summary>
        /// Running is 0 and the default. Error is a separate state from Stopped.
        /// </summary>
        Running,
        Stopped,
        Error
    }
}
