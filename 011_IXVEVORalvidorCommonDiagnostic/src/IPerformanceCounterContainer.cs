/*
 * A disposable holder of performance counters that can reset them.
 */
namespace IXVEVO.Ralvidor.Common.Diagnostic
{
    using System;

    public interface IPerformanceCounterContainer : IDisposable
    {
        void ResetCounters();
    }
}
