/*
 * Declares a per-address gate. A caller calls WaitOne with an address string, optionally with its
 * own timeout, and later calls Release with the same address. A default WaitTimeout and a
 * ConcurrentAccess count can be set.
 */
using System;

namespace IXVEVO.Imaging.Wjp.Communication.Throttle
{
    //======================================================================================
    // IThrottle
    // 
    /// <summary>
    /// An interface that defines the Throttle API.
    /// </summary>
    //======================================================================================
    public interface IThrottle
    {
        void WaitOne(string address);
        void WaitOne(string address, TimeSpan timeout);
        void Release(string address);
        TimeSpan WaitTimeout { get; set; }
        int ConcurrentAccess { get; set; }
    }
}
