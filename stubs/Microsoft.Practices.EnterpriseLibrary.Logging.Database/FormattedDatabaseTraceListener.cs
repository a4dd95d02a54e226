// Stand-in for Enterprise Library's Logging.Database.FormattedDatabaseTraceListener: each entry is
// written by the database's write-log stored procedure, then each category is linked to it by the
// add-category procedure; every value goes as a parameter.
using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;

namespace Microsoft.Practices.EnterpriseLibrary.Logging.Database
{
    public class FormattedDatabaseTraceListener : TraceListener
    {
        private readonly Data.Database database;
        private readonly string writeLogProcedure;
        private readonly string addCategoryProcedure;
        private readonly ILogFormatter formatter;

        public FormattedDatabaseTraceListener(Data.Database database, string writeLogProcedure, string addCategoryProcedure, ILogFormatter formatter)
        {
            this.database = database;
            this.writeLogProcedure = writeLogProcedure;
            this.addCategoryProcedure = addCategoryProcedure;
            this.formatter = formatter;
        }

        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
        {
            var entry = data as LogEntry ?? new LogEntry { Message = data?.ToString(), Severity = eventType, EventId = id };
            using (DbConnection connection = database.CreateConnection())
            {
                connection.Open();
                using (DbTransaction transaction = connection.BeginTransaction())
                {
                    DbCommand write = Procedure(connection, transaction, writeLogProcedure);
                    Add(write, "@eventID", entry.EventId);
                    Add(write, "@priority", entry.Priority);
                    Add(write, "@severity", entry.Severity.ToString());
                    Add(write, "@title", entry.Title);
                    Add(write, "@timestamp", entry.TimeStamp);
                    Add(write, "@machineName", entry.MachineName);
                    Add(write, "@AppDomainName", entry.AppDomainName);
                    Add(write, "@ProcessID", entry.ProcessId);
                    Add(write, "@ProcessName", entry.ProcessName);
                    Add(write, "@ThreadName", entry.ManagedThreadName);
                    Add(write, "@Win32ThreadId", entry.Win32ThreadId);
                    Add(write, "@message", entry.Message);
                    Add(write, "@formattedmessage", formatter != null ? formatter.Format(entry) : entry.Message);
                    DbParameter logId = Add(write, "@LogId", 0);
                    logId.Direction = ParameterDirection.Output;
                    write.ExecuteNonQuery();
                    foreach (string category in entry.Categories)
                    {
                        DbCommand add = Procedure(connection, transaction, addCategoryProcedure);
                        Add(add, "@categoryName", category);
                        Add(add, "@logID", logId.Value);
                        add.ExecuteNonQuery();
                    }

                    transaction.Commit();
                }
            }
        }

        public override void Write(string message)
        {
            TraceData(null, string.Empty, TraceEventType.Information, 0, message);
        }

        public override void WriteLine(string message)
        {
            Write(message);
        }

        private static DbCommand Procedure(DbConnection connection, DbTransaction transaction, string name)
        {
            DbCommand command = connection.CreateCommand();
            command.Transaction = transaction;
            command.CommandType = CommandType.StoredProcedure;
            command.CommandText = name;
            return command;
        }

        private static DbParameter Add(DbCommand command, string name, object value)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(parameter);
            return parameter;
        }
    }
}
