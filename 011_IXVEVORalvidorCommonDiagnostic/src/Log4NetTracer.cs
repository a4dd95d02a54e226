/*
 * Implements ITracer and IFileTracer over a log4net ILog, writing each event through its ILogger
 * together with the source type. Every message passes through PrependTeam, which adds a lowercase
 * team prefix unless the team is Unknown. Plain-text overloads log the text as given. Format
 * overloads first run string.Format with invariant culture, and when formatting fails they log a
 * forced warning instead of the message. Enabled flags query the logger for the matching log4net
 * level, and the file-tracer view reports the directory of the first rolling file appender in the
 * logger's repository.
 */
namespace IXVEVO.Ralvidor.Common.Diagnostic
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using log4net;
    using log4net.Appender;
    using log4net.Core;
    using log4net.Repository.Hierarchy;
    using IXVEVO.Ralvidor.Common.Utility;
    using Log4NetLevel = log4net.Core.Level;

    // A wrapper class encapsulating Log4Net Library, it provides the following benefits
    // 1. Hide the exceptions internally handled by Log4Net client library which
    // would otherwise forced the developers to add try/catch blocks
    // 2. Avoid static constructors (like throwing exception upon failed initialization of Log4Net)
    public sealed class Log4NetTracer : ITracer, IFileTracer
    {

        /// <summary>
        /// Wrapped log4net logger; every level check and every write goes through its Logger.
        /// </summary>
        private readonly ILog tracer;
        /// <summary>
        /// Passed with every ILogger.Log call; the constructors do not check it for null.
        /// </summary>
        private readonly Type sourceType;

        /// <summary>
        /// Untagged tracer: Team is Unknown, so no team prefix is added.
        /// </summary>
        public Log4NetTracer(ILog log4NetLogger, Type type) : this (log4NetLogger, type, TDTeam.Unknown)
        {
        } 
        public Log4NetTracer(ILog log4NetLogger, Type type, TDTeam team)
        {
            Guard.ArgumentNotNull(log4NetLogger, "log4NetLogger");

            this.tracer = log4NetLogger;
            this.sourceType = type;

            this.Team = team;
        }

        // This constructor is for unit test only
        internal Log4NetTracer(ILog log4NetLogger, Type type, Log4NetLevel level, TDTeam team = TDTeam.Unknown)
            : this(log4NetLogger, type, team)
        {
            Guard.ArgumentNotNull(log4NetLogger, "log4NetLogger");

            // Setting a level needs the concrete hierarchy Logger; any other ILogger
            // implementation is rejected with InvalidCastException.
            Logger logger = this.tracer.Logger as Logger;
            if (logger == null)
            {
                throw new System.InvalidCastException("tracer is not a Logger type.");
            }
            // Sets this logger's own level in place of the one it would inherit from
            // configuration, so the enabled flags follow the given level.
            logger.Level = level;
        }

        #region ITracer Members

        /// <summary>
        /// Set once in the constructor and read by PrependTeam on every message.
        /// </summary>
        public TDTeam Team { get; private set; }

        /// <summary>
        /// Each flag is evaluated on every read rather than cached.
        /// </summary>
        public bool IsFatalEnabled
        {
            get { return this.tracer.Logger.IsEnabledFor(Log4NetLevel.Fatal); }
        }

        public bool IsCriticalEnabled
        {
            // log4net's Critical level lies between Error and Fatal, and its Verbose level lies
            // below Debug, which matches the order of the Level enum.
            get { return this.tracer.Logger.IsEnabledFor(Log4NetLevel.Critical); }
        }

        public bool IsErrorEnabled
        {
            get { return this.tracer.Logger.IsEnabledFor(Log4NetLevel.Error); }
        }

        public bool IsWarningEnabled
        {
            // ITracer's Warning maps to log4net's Warn level.
            get { return this.tracer.Logger.IsEnabledFor(Log4NetLevel.Warn); }
        }

        public bool IsInfoEnabled
        {
            get { return this.tracer.Logger.IsEnabledFor(Log4NetLevel.Info); }
        }

        public bool IsDebugEnabled
        {
            get { return this.tracer.Logger.IsEnabledFor(Log4NetLevel.Debug); }
        }

        public bool IsVerboseEnabled
        {
            get { return this.tracer.Logger.IsEnabledFor(Log4NetLevel.Verbose); }
        }

        public void FatalMsg(string nonLocalizedText)
        {
            // Plain-text overloads never format, so braces in the text are logged literally.
            this.TraceMessage(Log4NetLevel.Fatal, nonLocalizedText, null);
        }

        public void FatalMsg(string nonLocalizedText, System.Exception exception)
        {
            this.TraceMessage(Log4NetLevel.Fatal, nonLocalizedText, exception);
        }

        public void FatalMsg(string format, System.Exception exception, params object[] parameters)
        {
            // Format overloads go through the four-argument TraceMessage, which formats before
            // logging.
            this.TraceMessage(Log4NetLevel.Fatal, format, exception, parameters);
        }

        public void CriticalMsg(string nonLocalizedText)
        {
            this.TraceMessage(Log4NetLevel.Critical, nonLocalizedText, null);
        }

        public void CriticalMsg(string nonLocalizedText, System.Exception exception)
        {
            this.TraceMessage(Log4NetLevel.Critical, nonLocalizedText, exception);
        }

        public void CriticalMsg(string format, System.Exception exception, params object[] parameters)
        {
            this.TraceMessage(Log4NetLevel.Critical, format, exception, parameters);
        }

        public void ErrorMsg(string nonLocalizedText)
        {
            this.TraceMessage(Log4NetLevel.Error, nonLocalizedText, null);
        }

        public void ErrorMsg(string nonLocalizedText, System.Exception exception)
        {
            this.TraceMessage(Log4NetLevel.Error, nonLocalizedText, exception);
        }

        public void ErrorMsg(string format, System.Exception exception, params object[] parameters)
        {
            this.TraceMessage(Log4NetLevel.Error, format, exception, parameters);
        }

        public void WarningMsg(string nonLocalizedText)
        {
            this.TraceMessage(Log4NetLevel.Warn, nonLocalizedText, null);
        }

        public void WarningMsg(string nonLocalizedText, System.Exception exception)
        {
            this.TraceMessage(Log4NetLevel.Warn, nonLocalizedText, exception);
        }

        public void WarningMsg(string format, System.Exception exception, params object[] parameters)
        {
            this.TraceMessage(Log4NetLevel.Warn, format, exception, parameters);
        }

        public void InfoMsg(string nonLocalizedText)
        {
            this.TraceMessage(Log4NetLevel.Info, nonLocalizedText, null);
        }

        public void InfoMsg(string nonLocalizedText, System.Exception exception)
        {
            this.TraceMessage(Log4NetLevel.Info, nonLocalizedText, exception);
        }

        public void InfoMsg(string format, System.Exception exception, params object[] parameters)
        {
            this.TraceMessage(Log4NetLevel.Info, format, exception, parameters);
        }

        public void DebugMsg(string nonLocalizedText)
        {
            this.TraceMessage(Log4NetLevel.Debug, nonLocalizedText, null);
        }

        public void DebugMsg(string nonLocalizedText, System.Exception exception)
        {
            this.TraceMessage(Log4NetLevel.Debug, nonLocalizedText, exception);
        }

        public void DebugMsg(string format, System.Exception exception, params object[] parameters)
        {
            this.TraceMessage(Log4NetLevel.Debug, format, exception, parameters);
        }

        public void VerboseMsg(string nonLocalizedText)
        {
            this.TraceMessage(Log4NetLevel.Verbose, nonLocalizedText, null);
        }

        public void VerboseMsg(string nonLocalizedText, System.Exception exception)
        {
            this.TraceMessage(Log4NetLevel.Verbose, nonLocalizedText, exception);
        }

        public void VerboseMsg(string format, System.Exception exception, params object[] parameters)
        {
            this.TraceMessage(Log4NetLevel.Verbose, format, exception, parameters);
        }
        #endregion

        #region Private Methods
        // Method to write message nonLocalizedText into diagnostics trace.
        // Trace also provides exception message, date/time, process/thread information!!!
        private void TraceMessage(Log4NetLevel level, string nonLocalizedText, System.Exception exception)
        {
            // The team prefix is added to the text that is already final.
            nonLocalizedText = PrependTeam(nonLocalizedText);
            // There is no enabled check here because ILogger.Log itself filters by the logger's
            // effective level.
            this.tracer.Logger.Log(sourceType, level, nonLocalizedText, exception);
        }

        private void TraceMessage(Log4NetLevel level, string format, System.Exception exception, object[] parameters)
        {
            // Format the message
            string message = this.CreateFormattedMessage(format, parameters);

            // Null means the format or the parameter array was null, or formatting failed; in
            // those cases the message itself is not logged.
            if (message != null)
            {
                // The prefix is added after formatting, so the team text is never read as a format
                // string.
                message = PrependTeam(message);
                // Log to trace - including outer-most exception wrapper object to
                // preserve message and stack trace with no loss
                this.tracer.Logger.Log(sourceType, level, message, exception);
            }
        }

        /// <summary>
        /// Example: Team Judo and message "x" give "team=judo, x".
        /// </summary>
        private string PrependTeam(string message)
        {
            // Only interested in non-default teams
            if (Team != TDTeam.Unknown)
            {
                return "team=" + Team.ToString().ToLowerInvariant() + ", " + message;
            }
            return message;
        }

        private string CreateFormattedMessage(string format, object[] parameters)
        {
            string message = null;
            try
            {
                // Format the message
                if (format != null && parameters != null)
                {
                    // Invariant culture renders numbers the same on every machine; for example,
                    // format "n={0}" with 1.5 gives "n=1.5" even where the culture uses a decimal
                    // comma.
                    message = string.Format(CultureInfo.InvariantCulture, format, parameters);
                }
            }
            catch (System.FormatException)
            {
                // Can't use try/catch ... logging here
                // Would just cycle through BeginLogging - EndLogging method calls
                // Let's warn developer that something's amiss in his tracing code
                this.ForceLog(Log4NetLevel.Warn, "string.Format failed on trace message");
            }
            // Example: format "{1}" with one parameter throws FormatException, so only the warning
            // is logged and null is returned.
            return message;
        }

        private void ForceLog(Log4NetLevel newLevel, string errorMessage)
        {
            // Temporarily sets the concrete logger's own level to the warning's level, logs, then
            // restores the old level, so a stricter level on this logger does not filter the
            // warning. The warning carries no team prefix, and with any other ILogger
            // implementation nothing is logged.
            Logger logger = this.tracer.Logger as Logger;
            if (logger != null)
            {
                Log4NetLevel oldLevel = logger.Level;
                logger.Level = newLevel;
                this.tracer.Logger.Log(sourceType, newLevel, errorMessage, null);
                // Restoring a null old level puts the logger back to inheriting its level.
                logger.Level = oldLevel;
            }
        }
        #endregion Private Methods

        #region Internal Properties
        // This property is used in Unit Test only
        internal ILog Log4NetLogger
        {
            get { return this.tracer; }
        }
        #endregion Internal Properties

        #region IFileTracer Properties

        /// <summary>
        /// Explicit implementation, so this is reachable only through an IFileTracer reference such
        /// as the one CreateFileTracer returns.
        /// </summary>
        string IFileTracer.FileDirectoryPath
        {
            get
            {
                string path = null;
                try
                { 
                    // Searches the appenders of the whole repository, not just this logger's, and
                    // counts only RollingFileAppender instances.
                    var appenders = this.tracer.Logger.Repository.GetAppenders()
                        .OfType<RollingFileAppender>();
                    // First() throws InvalidOperationException when there is no rolling file
                    // appender; that exception and ArgumentNullException are caught below, leaving
                    // path null.
                    if (appenders != null && appenders.First() != null)
                    {
                        // Uses the first appender's File; for example, C:\logs\app.log gives
                        // C:\logs.
                        path = Path.GetDirectoryName(appenders.First().File);
                    }
                }
                catch (InvalidOperationException)
                {
                }
                catch (ArgumentNullException)
                {
                }

                // Null whenever no directory could be determined.
                return path;
            }
        }

        #endregion IFileTracer Properties
    }
}
