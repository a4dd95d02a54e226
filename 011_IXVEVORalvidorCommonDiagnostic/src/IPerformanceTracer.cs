namespace IXVEVO.Ralvidor.Common.Diagnostic
{
    using System;

    /// <summary>
    /// Tracing interface for Performance specific traces. This interface eliminates the need to include the performance
    /// counter prefix, which will help avoid any typo there leading to the telemetry traces being routed to the wrong
    /// performance counters (or not appearing in counters at all).
    /// There is no severity level in this interface because Perfomance traces are supposed to be always enabled
    /// so these traces should not be suppressed via configuration.
    /// </summary>
    /// <remarks>
    /// There shouldn't be any logic in the Log4NetPerformanceTracer beyond formatting, so use an object of about fake it
    /// to test the other objects using a Performance Tracer.
    /// </remarks>
    public interface IPerformanceTracer
    {
        void InfoFormat(string et, string format, params object[] parameters);
        void Info(string et, string title, params TraceData[] parameters);
        void Info(string et, string title, Guid cid, params TraceData[] parameters);

        void WarnFormat(string et, string format, params object[] parameters);
        void Warn(string et, string title, params TraceData[] parameters);
        void Warn(string et, string title, Guid cid, params TraceData[] parameters);

        void ErrFormat(string et, string format, params object[] parameters);
        void Err(string et, string title, params TraceData[] parameters);
        void Err(string et, string title, Guid cid, params TraceData[] parameters);

        void DebugFormat(string et, string format, params object[] parameters);
        void Debug(string et, string title, params TraceData[] parameters);
        void Debug(string et, string title, Guid cid, params TraceData[] parameters);
    }
}
