// Stand-in for Enterprise Library's Logging.LogEntry: one message, its severity and categories.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    public class LogEntry
    {
        public LogEntry()
        {
            Categories = new List<string>();
            Severity = TraceEventType.Information;
            Priority = -1;
            Title = string.Empty;
            Message = string.Empty;
            TimeStamp = DateTime.UtcNow;
            MachineName = Environment.MachineName;
            AppDomainName = AppDomain.CurrentDomain.FriendlyName;
            using (Process process = Process.GetCurrentProcess())
            {
                ProcessId = process.Id.ToString();
                ProcessName = process.ProcessName;
            }

            ManagedThreadName = Thread.CurrentThread.Name;
            Win32ThreadId = Thread.CurrentThread.ManagedThreadId.ToString();
        }

        public string Message { get; set; }

        public string Title { get; set; }

        public TraceEventType Severity { get; set; }

        public int Priority { get; set; }

        public int EventId { get; set; }

        public ICollection<string> Categories { get; set; }

        public DateTime TimeStamp { get; set; }

        public string MachineName { get; set; }

        public string AppDomainName { get; set; }

        public string ProcessId { get; set; }

        public string ProcessName { get; set; }

        public string ManagedThreadName { get; set; }

        public string Win32ThreadId { get; set; }
    }
}
