/*
 * Builds key/value items for structured trace lines; ToString renders them as key=value or, for an
 * exception item, as ex=<type name>. The protected constructor normalizes every value: null
 * becomes {null}, blank becomes {empty}, surrounding whitespace is trimmed, and a value containing
 * a space is quoted unless it already starts with a quote. Static helpers fix the key names and
 * turn numbers, times and dates into invariant text. Custom also shortens a GUID given under the
 * key cid to its last 12 hex digits. Log4NetPerformanceTracer skips keyless items and lifts out
 * the first exception.
 */
namespace IXVEVO.Ralvidor.Common.Diagnostic
{
    using System;
    using System.Diagnostics;
    using System.Globalization;

    public class TraceData
    {
        protected TraceData(string key, string value)
        {
            // Normalize empty or null values that were passed in
            // so we can log them without including the length of the empty/null strings
            if (value == null) 
            {
                // Null and blank are replaced before trimming, so a whitespace-only value becomes
                // {empty} rather than an empty string.
                value = "{null}";
            }
            else if (string.IsNullOrWhiteSpace(value))
            {
                value = "{empty}";
            }

            value = value.Trim();
            
            // wrap with quotes if there is any whitespace in the content
            if (value.Contains(" ") && !value.StartsWith("\"", StringComparison.OrdinalIgnoreCase))
            {
                value = "\"" + value + "\"";
            }

            Key = key;
            Value = value;
        }

        protected TraceData(Exception ex)
            : this("exception", CheckForNullException(ex).Message)
        {
            // Value keeps the message, but ToString reports only the exception's type name.
            this.ExceptionContent = ex;
        }

        static Exception CheckForNullException(Exception ex)
        {
            if (ex == null)
            {
                throw new ArgumentNullException("ex");
            }
            return ex;    
        }
        public string Key { get; private set; }
        public string Value { get; private set; }
        public Exception ExceptionContent { get; private set; }

        public bool HasKey
        {
            // Whitespace keys count as missing, and Log4NetPerformanceTracer drops such items.
            get { return !string.IsNullOrWhiteSpace(this.Key); }
        }

        public bool HasException
        {
            get { return this.ExceptionContent != null; }
        }

        /// <summary>
        /// Nullable ids go through Custom, so a missing value logs as {null}.
        /// </summary>
        public static TraceData DevId(long? value)
        {
            return TraceData.Custom("dev_id", value);
        }

        public static TraceData ProxyId(long? value)
        {
            return TraceData.Custom("conn_id", value);
        }
        
        public static TraceData CustomerId(int? value)
        {
            return TraceData.Custom("customer_id", value);
        }

        public static TraceData Elapsed(Stopwatch stopwatch)
        {
            if (stopwatch == null)
            {
                // A null stopwatch yields a keyless item whose ToString is {null}, and
                // Log4NetPerformanceTracer skips it.
                return TraceData.Custom(null, null);
            }
            return TraceData.Elapsed(stopwatch.Elapsed);
        }

        public static TraceData Elapsed(TimeSpan value)
        {
            // Seconds with three decimals; for example, 1234 ms gives elapsed=1.234.
            return new TraceData("elapsed", value.TotalSeconds.ToString("F3", CultureInfo.InvariantCulture));
        }

        public static TraceData Job(object value)
        {
            return TraceData.Custom("job", value);
        }

        public static TraceData WorkItem(long? value)
        {
            if (!value.HasValue)
            {
                return new TraceData("workitem", null);
            }
            // The D format gives plain digits without group separators; for example, 42 gives
            // workitem=42.
            return new TraceData("workitem", value.Value.ToString("D", CultureInfo.InvariantCulture));
        }

        public static TraceData Status(object value)
        {
            return TraceData.Custom("status", value);
        }

        public static TraceData Result(object value)
        {
            return TraceData.Custom("result", value);
        }

        /// <summary>
        /// Strings go straight to the constructor, so null becomes {null} and blank becomes
        /// {empty}.
        /// </summary>
        public static TraceData Model(string value)
        {
            return new TraceData("model", value);
        }

        public static TraceData IP(string value)
        {
            return new TraceData("ipaddr", value);
        }

        public static TraceData IPv6(string value)
        {
            return new TraceData("ipv6addr", value);
        }

        public static TraceData Host(string value)
        {
            return new TraceData("host_name", value);
        }

        public static TraceData DevStatus(object value)
        {
            return TraceData.Custom("dev_status", value);
        }

        public static TraceData DevReason(object value)
        {
            return TraceData.Custom("dev_reason", value);
        }

        public static TraceData ConfigItem(object value)
        {
            return TraceData.Custom("config_item", value);
        }

        public static TraceData UserId(int? value)
        {
            return TraceData.Custom("user_id", value);
        }

        public static TraceData CloudProxyOperationId(long value)
        {
            return TraceData.Custom("cp_op_id", value);
        }
        
        public static TraceData Team(TDTeam teamInfo)
        {
            // Example: TDTeam.Judo gives team=judo, the same text as the prefix Log4NetTracer
            // adds.
            return TraceData.Custom("team", teamInfo.ToString().ToLowerInvariant());
        }

        public static TraceData Custom(string key, object value)
        {
            // Invariant conversion formats numbers and dates the same on every machine.
            string valueAsString = value == null ? "{null}" : Convert.ToString(value, CultureInfo.InvariantCulture);

            // When tracing a correlation id, we trace only the last 12 characters of the string 
            // as that's the only portion that needs to be unique.
            Guid cid;
            // The key match ignores case, but the item is always stored under lowercase cid; a
            // value that does not parse as a GUID is kept whole.
            if (key != null && key.Equals("cid", StringComparison.InvariantCultureIgnoreCase) && Guid.TryParse(valueAsString, out cid))
            {
                return new TraceData("cid", cid.ToString().Substring(24).ToUpperInvariant());
            }
            return new TraceData(key, valueAsString);
        }

        public static TraceData Custom(string key, TimeSpan value)
        {
            // The c format gives the constant form; for example, 1 h 2 min 3 s gives 01:02:03.
            return new TraceData(key, value.ToString("c", CultureInfo.InvariantCulture));
        }

        public static TraceData Custom(string key, DateTime value)
        {
            // The s format gives a sortable form without time zone information.
            return new TraceData(key, value.ToString("s", CultureInfo.InvariantCulture));
        }

        public static TraceData Exception(Exception ex)
        {
            // A null ex throws ArgumentNullException.
            return new TraceData(ex);
        }

        public override string ToString()
        {
            if (this.HasException)
            {
                // For example, ex=InvalidOperationException; the message stays in Value.
                return string.Format(CultureInfo.InvariantCulture, "ex={0}", this.ExceptionContent.GetType().Name);
            }
            if (this.HasKey)
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}={1}", this.Key, this.Value);
            }
            // Keyless items render as the bare value.
            return this.Value;
        }
    }
}
