/*
 * Creates tracers keyed by type or by an explicit logger name, optionally team-tagged, plus file
 * and performance variants; InstrumentationFactory forwards every call to one instance.
 */
namespace IXVEVO.Ralvidor.Common.Diagnostic
{
    using System;

    public interface ITracerFactory
    {
        ITracer CreateTracer(Type type);
        ITracer CreateTracer<T>(TDTeam team);

        ITracer CreateTracer(string name, Type type);
        ITracer CreateTracer<T>(string name, TDTeam team);

        // Create a tracer for Output -> File rather than Telemetry
        IFileTracer CreateFileTracer(Type type);

        IPerformanceTracer CreatePerformanceTracer(Type type);
        IPerformanceTracer CreatePerformanceTracer<T>(TDTeam team);
    }
}
