/*
 * Declares a disposable listener that is started with Start and reports a name and a
 * ListenerState, which callers can both read and set.
 */
using System;
using IXVEVO.Imaging.Wjp.Discovery.Client;

namespace IXVEVO.Imaging.Wjp.Discovery.Library
{
    //======================================================================================
    // IListener
    //
    /// <summary>
    /// An interface definition for handling Listeners.
    /// </summary>
    //======================================================================================
    public interface IListener : IDisposable
    {
        void Start();

        string Name { get; }

        ListenerState State { get; set; }
    }
}
