using System;

namespace IXVEVO.JamServices.Libraries.Wpp
{
    /// <summary>
    /// Creates tracers that write through the tracer support the host last handed in.
    /// </summary>
    internal static class InstrumentationFactory
    {
        /// <summary>
        /// Set by WppClient and JamServicesClient; shared by every tracer created afterwards.
        /// </summary>
        public static ITracerSupport TracerSupport { get; set; }

        public static ITracer CreateTracer(Type type)
        {
            Guard.ArgumentNotNull(type, nameof(type));

            return new Tracer(type.FullName, TracerSupport);
        }
    }
}
