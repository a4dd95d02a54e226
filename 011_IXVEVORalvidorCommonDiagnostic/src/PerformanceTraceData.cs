using System;

namespace IXVEVO.Ralvidor.Common.Diagnostic {
    /// <summary>
    /// Represents performance trace data, built from either a key and value
    /// or an exception.
    /// </summary>
    public class PerformanceTraceData : TraceData {

        /// <summary>
        /// Protected, so only derived types can create instances.
        /// </summary>
        protected PerformanceTraceData(string key, string value) : base(key, value) { }

		/// <summary>
		/// The exception form is passed directly to the TraceData constructor.
		/// </summary>
		protected PerformanceTraceData(Exception ex) : base(ex) {}
	}
}
