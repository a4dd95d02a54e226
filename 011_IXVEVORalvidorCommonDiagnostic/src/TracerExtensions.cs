/*
 * Adds ITracer shortcuts: a verbose entry trace, and format-only overloads from Error to Verbose
 * that pass a null exception to the tracer's three-argument methods.
 */
namespace IXVEVO.Ralvidor.Common.Diagnostic
{
    using System;

    public static class TracerExtensions
    {
        // Used for tracing function entry
        public static void TraceEnter(this ITracer tracer, string methodName)
        {
            // A null tracer or method name silently skips the trace.
            if (tracer != null && methodName != null)
            {
                tracer.VerboseMsg("Entering " + methodName);
            }
        }

        // Used for formatted messages without an exception, e.g. InfoMsg("device={0}", id)
        public static void ErrorMsg(this ITracer tracer, string format, params object[] parameters)
        {
            // The cast makes the call bind to the interface's three-argument method. A single
            // Exception after the format still binds to the interface's (string, Exception)
            // overload rather than to this one.
            tracer.ErrorMsg(format, (Exception)null, parameters);
        }

        public static void WarningMsg(this ITracer tracer, string format, params object[] parameters)
        {
            tracer.WarningMsg(format, (Exception)null, parameters);
        }

        public static void InfoMsg(this ITracer tracer, string format, params object[] parameters)
        {
            tracer.InfoMsg(format, (Exception)null, parameters);
        }

        public static void DebugMsg(this ITracer tracer, string format, params object[] parameters)
        {
            tracer.DebugMsg(format, (Exception)null, parameters);
        }

        public static void VerboseMsg(this ITracer tracer, string format, params object[] parameters)
        {
            tracer.VerboseMsg(format, (Exception)null, parameters);
        }
    }
}
