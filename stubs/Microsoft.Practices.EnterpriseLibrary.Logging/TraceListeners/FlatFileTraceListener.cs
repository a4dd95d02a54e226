// Stand-in for Enterprise Library's Logging.TraceListeners.FlatFileTraceListener: appends each
// entry, formatted and between the header and footer lines, to a file (relative to the
// application's folder). Writes are serialized in the process, so entries of threads logging at once all land.
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;

namespace Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners
{
    public class FlatFileTraceListener : TraceListener
    {
        private static readonly object FileLock = new object();
        private readonly string fileName;
        private readonly string header;
        private readonly string footer;

        public FlatFileTraceListener(string fileName, string header, string footer, ILogFormatter formatter)
        {
            this.fileName = Path.IsPathRooted(fileName) ? fileName : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            this.header = header;
            this.footer = footer;
            Formatter = formatter;
        }

        public ILogFormatter Formatter { get; }

        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
        {
            var entry = data as LogEntry;
            lock (FileLock)
            {
                if (!string.IsNullOrEmpty(header))
                {
                    WriteLine(header);
                }

                WriteLine(entry != null && Formatter != null ? Formatter.Format(entry) : (entry != null ? entry.Message : data?.ToString()));
                if (!string.IsNullOrEmpty(footer))
                {
                    WriteLine(footer);
                }
            }
        }

        public override void Write(string message)
        {
            string folder = Path.GetDirectoryName(fileName);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }

            lock (FileLock)
            {
                File.AppendAllText(fileName, message);
            }
        }

        public override void WriteLine(string message)
        {
            Write(message + Environment.NewLine);
        }
    }
}
