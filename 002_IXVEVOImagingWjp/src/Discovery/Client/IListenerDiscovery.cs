using System;

namespace IXVEVO.Imaging.Wjp.Discovery.Client
{
    //======================================================================================
    // IListenerDiscovery
    // 
    /// <summary>
    /// An interface implement by listener discovery to define ways to act upon and acess discovery.
    /// </summary>
    //======================================================================================
    public interface IListenerDiscovery
    {
        /// <summary>
        /// ListenerEnabled is settable, but ListenerState is read-only here; Running is the state's
        /// default value.
        /// </summary>
        bool ListenerEnabled { get; set; }

        ListenerState ListenerState { get; }

        string ListenerName { get; }

        Guid ListenerGuid { get; }
    }
}
