// Stand-in for Enterprise Library's Logging.Configuration.FlatFileTraceListenerData (fileName, header, footer).
using System.Diagnostics;
using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;

namespace Microsoft.Practices.EnterpriseLibrary.Logging.Configuration
{
    public class FlatFileTraceListenerData : TraceListenerData
    {
        protected override TraceListener CoreBuildTraceListener(LoggingSettings settings)
        {
            return new FlatFileTraceListener(Attributes["fileName"] ?? "trace.log", Attributes["header"], Attributes["footer"], settings.GetFormatter(Formatter));
        }
    }
}
