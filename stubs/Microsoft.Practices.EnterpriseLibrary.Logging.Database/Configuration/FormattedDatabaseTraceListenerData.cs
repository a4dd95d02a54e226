// Stand-in for Enterprise Library's Logging.Database.Configuration.FormattedDatabaseTraceListenerData
// (databaseInstanceName, writeLogStoredProcName, addCategoryStoredProcName, formatter).
using System.Diagnostics;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Logging.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Logging.Database.Configuration
{
    public class FormattedDatabaseTraceListenerData : TraceListenerData
    {
        protected override TraceListener CoreBuildTraceListener(LoggingSettings settings)
        {
            return new FormattedDatabaseTraceListener(
                DatabaseFactory.CreateDatabase(Attributes["databaseInstanceName"]),
                Attributes["writeLogStoredProcName"] ?? "WriteLog",
                Attributes["addCategoryStoredProcName"] ?? "AddCategory",
                settings.GetFormatter(Formatter));
        }
    }
}
