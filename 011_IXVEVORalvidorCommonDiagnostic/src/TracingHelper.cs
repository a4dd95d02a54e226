/*
 * Logs a message together with dictionary entries as one comma-separated line through a wrapped
 * ITracer, at error, info or debug level. Entries come first as key=value, in the dictionary's
 * enumeration order, followed by the message; nothing is logged when both are empty. Error logging
 * copies the dictionary before adding the exception's type and message, so the caller's dictionary
 * is left untouched. Static helpers merge two dictionaries without overwriting and render an
 * object as JSON to append to a trace message.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using IXVEVO.Ralvidor.Common.Utility;
using Newtonsoft.Json;

namespace IXVEVO.Ralvidor.Common.Diagnostic
{
    public class TracingHelper : ITracingHelper
    {
        public TracingHelper(ITracer tracer)
        {
            Guard.ArgumentNotNull(tracer, "tracer");
            this.tracer = tracer;
        }

        public ITracer Tracer
        {
            get { return this.tracer; }
        }
        public void LogError(string msg,System.Exception ex)
        {
            LogError(msg, ex, null);
        }
        public void LogError(string msg, System.Exception ex, IDictionary<string, object> data)
        {
            IDictionary<string, object> exData = null;
            if (ex != null)
            {
                // Add throws ArgumentException if the given dictionary already has an Exception or
                // ExceptionMessage key.
                exData = data != null ? new Dictionary<string, object>(data) : new Dictionary<string, object>();
                exData.Add("Exception", ex.GetType().FullName);
                exData.Add("ExceptionMessage", ex.Message);
            }
            // The lambda calls the one-argument ErrorMsg, so the joined text is not run through
            // string.Format. Example: msg "failed", data {id=5} and an exception with message
            // "bad" give "id=5, Exception=<full type name>, ExceptionMessage=bad, failed", with
            // entry order following the copy's enumeration.
            WriteFormattedLog(s => this.tracer.ErrorMsg(s), msg, exData ?? data);
        }

        public void LogInfo(string msg)
        {
            LogInfo(msg, null);
        }

        public void LogInfo(string msg, IDictionary<string, object> data)
        {
            WriteFormattedLog(s => this.tracer.InfoMsg(s), msg, data);
        }

        public void LogDebug(string msg)
        {
            LogDebug(msg, null);
        }

        public void LogDebug(string msg, IDictionary<string, object> data)
        {
            WriteFormattedLog(s => this.tracer.DebugMsg(s), msg, data);
        }

        /// <summary>
        /// Merges all properties in second dictionary into first.
        /// If first already had a value specified with a key that is also in second dictionary, the value is not overwritten.
        /// </summary>
        public static IDictionary<string, object> Merge(IDictionary<string, object> first, IDictionary<string, object> second)
        {
            var ret = first != null ? new Dictionary<string, object>(first) : new Dictionary<string, object>();
            second = second ?? new Dictionary<string, object>();
            // Keys already in first win; for example, first {a=1} and second {a=2, b=3} give {a=1,
            // b=3}. Either argument may be null, and a new dictionary is always returned.
            foreach (var pair in second.Where(pair => !ret.ContainsKey(pair.Key)))
            {
                ret.Add(pair.Key, pair.Value);
            }

            return ret;
        }

        public static string CreateTraceData(object data)
        {
            // The object's data as JSON after a space, to be appended to a trace message; null
            // gives "{null}" as TraceData does.
            if (data == null)
            {
                return " {null}";
            }

            // Reference loops are skipped instead of throwing, so an object graph that points back
            // to itself still serializes.
            return " " + JsonConvert.SerializeObject(data, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
        }

        private static void WriteFormattedLog(System.Action<string> action, string msg, IDictionary<string, object> data) // passing in action as a closure
        {
            var builder = new List<string>();
            if (data != null)
            {
                builder.AddRange(
                    data.Keys.Select(
                        k => string.Format(CultureInfo.InvariantCulture, "{0}={1}", k, data[k] ?? "null")));
            }

            if (!string.IsNullOrEmpty(msg))
            {
                builder.Add(msg);
            }

            // With no entries and an empty message, the action is never called.
            if (builder.Count > 0)
            {
                action(string.Join(", ", builder.ToArray()));
            }
        }

        private ITracer tracer;
    }
}
