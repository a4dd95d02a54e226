namespace IXVEVO.Ralvidor.Common.Diagnostic
{
    public static class TracerExtensions
    {
        // Used for tracing function entry
        public static void TraceEnter(this ITracer tracer, string methodName)
        {
            // A null tracer or method name is ignored rather than throwing.
            if (tracer != null && methodName != null)
            {
                tracer.VerboseMsg("Entering " + methodName);
            }
        }
    }
}
