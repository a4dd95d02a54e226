/*
 * Adapts an ITracer for performance tracing in which every message leads with an event type. Each
 * method first checks the wrapped tracer's matching enabled flag and drops the call when that
 * level is off. Format-style methods prefix "et=<type>, " to the format string and let the wrapped
 * tracer substitute the arguments. Structured methods build one comma-separated line from the
 * event type, title, shortened correlation id and TraceData items, passing at most one exception
 * along. Overloads without a correlation id pass Guid.Empty, which leaves the cid out.
 */
namespace IXVEVO.Ralvidor.Common.Diagnostic
{
    using System;
    using System.Globalization;
    using System.Linq;
    using IXVEVO.Ralvidor.Common.Utility;
    using System.Collections.Generic;

    public sealed class Log4NetPerformanceTracer : IPerformanceTracer
    {
        private readonly ITracer tracer;

        /// <summary>
        /// The shown factory builds it over a tracer whose logger name starts with "Perf.", so
        /// these traces go to their own logger hierarchy.
        /// </summary>
        internal Log4NetPerformanceTracer(ITracer tracer)
        {
            Guard.ArgumentNotNull(tracer, "tracer");

            this.tracer = tracer;
        }

        internal ITracer Log4NetTracer 
        { 
            get 
            {
                return this.tracer;
            }
        }
        
        #region IPerformanceTracer Public Methods

        public void InfoFormat(string et, string format, params object[] parameters)
        {
            if (this.tracer.IsInfoEnabled)
            {
                // The event type becomes part of the format string, which the wrapped tracer then
                // formats with the parameters; a blank et leaves the format unchanged.
                format = PrependEventType(et, format);
                // A null exception with the parameter array selects the formatting overload; with
                // Log4NetTracer that formats with invariant culture and drops the message if
                // formatting fails.
                this.tracer.InfoMsg(format, null, parameters);
            }
        }

        public void Info(string et, string title, params TraceData[] parameters)
        {
            // Guid.Empty tells FormatAndTrace to leave out the cid part.
            this.Info(et, title, Guid.Empty, parameters);
        }

        public void Info(string et, string title, Guid cid, params TraceData[] parameters)
        {
            if (this.tracer.IsInfoEnabled)
            {
                // The method group binds to the (string, Exception) overload, so the joined line
                // is logged as is and never run through string.Format.
                FormatAndTrace(this.tracer.InfoMsg, et, title, cid, parameters);
            }
        }

        public void WarnFormat(string et, string format, params object[] parameters)
        {
            if (this.tracer.IsWarningEnabled)
            {
                format = PrependEventType(et, format);
                this.tracer.WarningMsg(format, null, parameters);
            }
        }

        public void Warn(string et, string title, params TraceData[] parameters)
        {
            this.Warn(et, title, Guid.Empty, parameters);
        }

        public void Warn(string et, string title, Guid cid, params TraceData[] parameters)
        {
            if (this.tracer.IsWarningEnabled)
            {
                FormatAndTrace(this.tracer.WarningMsg, et, title, cid, parameters);
            }
        }

        public void ErrFormat(string et, string format, params object[] parameters)
        {
            if (this.tracer.IsErrorEnabled)
            {
                format = PrependEventType(et, format);
                this.tracer.ErrorMsg(format, null, parameters);
            }
        }

        public void Err(string et, string title, params TraceData[] parameters)
        {
            this.Err(et, title, Guid.Empty, parameters);
        }

        public void Err(string et, string title, Guid cid, params TraceData[] parameters)
        {
            if (this.tracer.IsErrorEnabled)
            {
                FormatAndTrace(this.tracer.ErrorMsg, et, title, cid, parameters);
            }
        }

        public void DebugFormat(string et, string format, params object[] parameters)
        {
            if (this.tracer.IsDebugEnabled)
            {
                format = PrependEventType(et, format);
                this.tracer.DebugMsg(format, null, parameters);
            }
        }

        public void Debug(string et, string title, params TraceData[] parameters)
        {
            this.Debug(et, title, Guid.Empty, parameters);
        }

        public void Debug(string et, string title, Guid cid, params TraceData[] parameters)
        {
            if (this.tracer.IsDebugEnabled)
            {
                FormatAndTrace(this.tracer.DebugMsg, et, title, cid, parameters);
            }
        }
        #endregion

        #region Private Methods
        private static string PrependEventType(string et, string format)
        {
            if (!string.IsNullOrWhiteSpace(et))
            {
                // Example: et "Sync" and format "took {0}s" give "et=Sync, took {0}s".
                format = string.Format(CultureInfo.InvariantCulture, "et={0}, {1}", et, format);
            }
            return format;
        }

        private static void FormatAndTrace(Action<string, Exception> trace, string et, string title, Guid cid, IEnumerable<TraceData> parameters)
        {
            System.Exception traceException = null;
            List<string> parts = new List<string>();

            // A blank event type is still recorded, as et=NONE, whereas the format methods simply
            // omit it.
            string eventType = string.IsNullOrWhiteSpace(et) ? "NONE" : et;
            parts.Add("et=" + eventType);

            if (!string.IsNullOrWhiteSpace(title))
            {
                parts.Add(title);
            }

            if (cid != Guid.Empty)
            {
                // Default Guid text has 36 characters, so index 24 starts the final 12 hex digits,
                // uppercased; TraceData.Custom shortens a cid key the same way.
                parts.Add("cid=" + cid.ToString().Substring(24).ToUpperInvariant());
            }

            if (parameters != null)
            {
                foreach (TraceData data in parameters)
                {
                    // Only the first exception-bearing item is passed to the trace call; a later
                    // one falls to the else branch and, since its key is "exception", is rendered
                    // as ex=<type name>.
                    if (traceException == null && data.HasException)
                    {
                        traceException = data.ExceptionContent;
                    }
                    else if (data.HasKey)
                    {
                        // Items without a key, such as TraceData.Elapsed given a null stopwatch,
                        // are skipped.
                        parts.Add(data.ToString());
                    }
                }
            }
            // Example: et "Sync", title "done", a non-empty cid and an elapsed time of 1.5 s give
            // "et=Sync, done, cid=<12 hex digits>, elapsed=1.500".
            trace(string.Join(", ", parts), traceException);
        }
        #endregion
    }
}
