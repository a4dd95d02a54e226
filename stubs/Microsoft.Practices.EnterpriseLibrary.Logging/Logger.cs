// Stand-in for Enterprise Library's Logging.Logger: the process-wide log writer.
using System;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    public static class Logger
    {
        private static ILogWriter writer;

        public static ILogWriter Writer
        {
            get
            {
                if (writer == null)
                {
                    throw new InvalidOperationException("The log writer is not set; call Logger.SetLogWriter first.");
                }

                return writer;
            }
        }

        public static void SetLogWriter(ILogWriter logWriter, bool throwIfSet = true)
        {
            if (writer != null && throwIfSet)
            {
                throw new InvalidOperationException("The log writer is already set.");
            }

            writer = logWriter;
        }

        public static void Write(LogEntry log)
        {
            Writer.Write(log);
        }
    }
}
