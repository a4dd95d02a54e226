// Stand-in for Enterprise Library's logging exception handler: writes the exception, with its inner
// exceptions and stack traces, to log categories at Error severity.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Practices.EnterpriseLibrary.Logging;

namespace Microsoft.Practices.EnterpriseLibrary.ExceptionHandling
{
    public class LoggingExceptionHandler : IExceptionHandler
    {
        private readonly List<string> categories;

        public LoggingExceptionHandler(IEnumerable<string> categories)
        {
            this.categories = new List<string>(categories);
        }

        public Exception HandleException(Exception exception, Guid handlingInstanceId)
        {
            var entry = new LogEntry
            {
                Title = "Enterprise Library Exception Handling",
                Severity = TraceEventType.Error,
                Message = "HandlingInstanceID: " + handlingInstanceId + Environment.NewLine + exception
            };
            foreach (string category in categories)
            {
                entry.Categories.Add(category);
            }

            Logger.Write(entry);
            return exception;
        }
    }
}
