// Stand-in for Enterprise Library's Logging.TraceListeners.CustomTraceListener: the base of a
// listener written by the application; it gets the listener's other configuration attributes in
// Attributes and its formatter in Formatter.
using System.Diagnostics;
using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;

namespace Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners
{
    public abstract class CustomTraceListener : TraceListener
    {
        public ILogFormatter Formatter { get; set; }
    }
}
