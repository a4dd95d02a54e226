// Stand-in for Enterprise Library's Logging.Formatters.TextFormatter: fills a template's tokens
// ({timestamp}, {timestamp(format)}, {message}, {category}, {severity}, {title}, {priority},
// {eventid}, {machine}, {appDomain}, {processId}, {processName}, {threadName}, {win32ThreadId},
// {newline}, {tab}) from the entry.
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Microsoft.Practices.EnterpriseLibrary.Logging.Formatters
{
    public class TextFormatter : ILogFormatter
    {
        public const string DefaultTemplate = "Timestamp: {timestamp}{newline}Message: {message}{newline}Category: {category}{newline}Priority: {priority}{newline}EventId: {eventid}{newline}Severity: {severity}{newline}Title:{title}{newline}Machine: {machine}{newline}Process Id: {processId}{newline}Process Name: {processName}{newline}Thread Name: {threadName}{newline}Win32 Thread Id:{win32ThreadId}{newline}";

        private static readonly Regex Token = new Regex(@"\{(\w+)(?:\((local:)?([^)]*)\))?\}");

        public TextFormatter()
            : this(DefaultTemplate)
        {
        }

        public TextFormatter(string template)
        {
            Template = string.IsNullOrEmpty(template) ? DefaultTemplate : template;
        }

        public string Template { get; }

        public string Format(LogEntry log)
        {
            return Token.Replace(Template, match =>
            {
                switch (match.Groups[1].Value.ToLowerInvariant())
                {
                    case "timestamp":
                        DateTime time = match.Groups[2].Success ? log.TimeStamp.ToLocalTime() : log.TimeStamp;
                        return match.Groups[3].Success && match.Groups[3].Value.Length > 0
                            ? time.ToString(match.Groups[3].Value, CultureInfo.CurrentCulture)
                            : time.ToString(CultureInfo.CurrentCulture);
                    case "message":
                        return log.Message;
                    case "category":
                        return string.Join(", ", log.Categories);
                    case "severity":
                        return log.Severity.ToString();
                    case "title":
                        return log.Title;
                    case "priority":
                        return log.Priority.ToString(CultureInfo.InvariantCulture);
                    case "eventid":
                        return log.EventId.ToString(CultureInfo.InvariantCulture);
                    case "machine":
                        return log.MachineName;
                    case "appdomain":
                        return log.AppDomainName;
                    case "processid":
                        return log.ProcessId;
                    case "processname":
                        return log.ProcessName;
                    case "threadname":
                        return log.ManagedThreadName;
                    case "win32threadid":
                        return log.Win32ThreadId;
                    case "newline":
                        return Environment.NewLine;
                    case "tab":
                        return "\t";
                    default:
                        return match.Value;
                }
            });
        }
    }
}
