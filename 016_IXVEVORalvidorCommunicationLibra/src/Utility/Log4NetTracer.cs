using System;
using System.Globalization;
using log4net;
using log4net.Core;
using log4net.Repository.Hierarchy;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Utility
{
    /// <summary>
    /// Defines a tracer that wraps Log4Net.
    /// </summary>
    public sealed class Log4NetTracer : ITracer
    {
        /// <summary>
        /// The tracer being decorated.
        /// </summary>
        private readonly ILog tracer;

        /// <summary>
        /// The source type.
        /// </summary>
        private Type sourceType;

        /// <summary>
        /// Prevents a default instance of the <see cref="Log4NetTracer"/> class from being created.
        /// </summary>
        private Log4NetTracer()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Log4NetTracer"/> class.
        /// </summary>
        /// <param name="log4NetLogger">The Log4Net Logger instance.</param>
        /// <param name="type">The source instance making the trace calls.</param>
        public Log4NetTracer(ILog log4NetLogger, Type type)
        {
            Guard.ArgumentNotNull(log4NetLogger, "log4NetLogger");
            tracer = log4NetLogger;
            sourceType = type;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Log4NetTracer"/> class.
        /// </summary>
        /// <param name="log4NetLogger">The Log4Net Logger instance.</param>
        /// <param name="type">The source instance making the trace calls.</param>
        /// <param name="level">Logging level.</param>
        internal Log4NetTracer(ILog log4NetLogger, Type type, Level level)
            : this(log4NetLogger, type)
        {
            // The chained constructor has already run this check, so it is repeated here.
            Guard.ArgumentNotNull(log4NetLogger, "log4NetLogger");
            // Setting a level needs the concrete Hierarchy Logger; any other ILogger
            // implementation cannot take the override.
            Logger log = tracer.Logger as Logger;
            if (null == log)
            {
                throw new InvalidCastException("tracer is not a Logger type.");
            }

            // This sets the level on the shared named logger, so it affects every tracer that uses
            // the same logger name.
            log.Level = level;
        }

        /// <summary>
        /// Gets a value indicating whether or not the fatal level of trace is enabled.
        /// </summary>
        public bool IsFatalEnabled
        {
            get
            {
                ILogger logger = tracer.Logger;
                // The checks go through ILogger.IsEnabledFor, so they honour the repository
                // threshold and inherited levels, not only the level set on this logger.
                return logger.IsEnabledFor(Level.Fatal);
            }
        }

        /// <summary>
        /// Gets a value indicating whether or not the critical level of trace is enabled.
        /// </summary>
        public bool IsCriticalEnabled
        {
            get
            {
                ILogger logger = tracer.Logger;
                return logger.IsEnabledFor(Level.Critical);
            }
        }

        /// <summary>
        /// Gets a value indicating whether or not the error level of trace is enabled.
        /// </summary>
        public bool IsErrorEnabled
        {
            get
            {
                ILogger logger = tracer.Logger;
                return logger.IsEnabledFor(Level.Error);
            }
        }

        /// <summary>
        /// Gets a value indicating whether or not the warning level of trace is enabled.
        /// </summary>
        public bool IsWarningEnabled
        {
            get
            {
                ILogger logger = tracer.Logger;
                return logger.IsEnabledFor(Level.Warn);
            }
        }

        /// <summary>
        /// Gets a value indicating whether or not the informational level of trace is enabled.
        /// </summary>
        public bool IsInfoEnabled
        {
            get
            {
                ILogger logger = tracer.Logger;
                return logger.IsEnabledFor(Level.Info);
            }
        }

        /// <summary>
        /// Gets a value indicating whether or not the debug level of trace is enabled.
        /// </summary>
        public bool IsDebugEnabled
        {
            get
            {
                ILogger logger = tracer.Logger;
                return logger.IsEnabledFor(Level.Debug);
            }
        }

        /// <summary>
        /// Gets a value indicating whether or not the verbose level of trace is enabled.
        /// </summary>
        public bool IsVerboseEnabled
        {
            get
            {
                ILogger logger = tracer.Logger;
                return logger.IsEnabledFor(Level.Verbose);
            }
        }

        /// <summary>
        /// Gets the wrapped Log4Net logger.
        /// </summary>
        internal ILog Log4NetLogger
        {
            get
            {
                return tracer;
            }
        }

        /// <summary>
        /// Trace a fatal message.
        /// </summary>
        /// <param name="nonLocalizedText">The message to log.</param>
        public void FatalMsg(string nonLocalizedText)
        {
            // A null exception logs the message text only.
            TraceMessage(Level.Fatal, nonLocalizedText, null);
        }

        /// <summary>
        /// Trace a fatal message.
        /// </summary>
        /// <param name="nonLocalizedText">The message to log.</param>
        /// <param name="exception">The exception associated with the message.</param>
        public void FatalMsg(string nonLocalizedText, Exception exception)
        {
            TraceMessage(Level.Fatal, nonLocalizedText, exception);
        }

        /// <summary>
        /// Trace a formatted fatal message.
        /// </summary>
        /// <param name="format">The string template to be formatted.</param>
        /// <param name="exception">The exception associated with the message.</param>
        /// <param name="parameters">The parameters for the formatted message.</param>
        public void FatalMsg(string format, Exception exception, params object[] parameters)
        {
            // If formatting fails, this message is dropped and a warning about the failure is
            // forced out in its place.
            TraceMessage(Level.Fatal, format, exception, parameters);
        }

        /// <summary>
        /// Trace a critical message.
        /// </summary>
        /// <param name="nonLocalizedText">The message to log.</param>
        public void CriticalMsg(string nonLocalizedText)
        {
            TraceMessage(Level.Critical, nonLocalizedText, null);
        }

        /// <summary>
        /// Trace a critical message.
        /// </summary>
        /// <param name="nonLocalizedText">The message to log.</param>
        /// <param name="exception">The exception associated with the message.</param>
        public void CriticalMsg(string nonLocalizedText, Exception exception)
        {
            TraceMessage(Level.Critical, nonLocalizedText, exception);
        }

        /// <summary>
        /// Trace a formatted critical message.
        /// </summary>
        /// <param name="format">The string template to be formatted.</param>
        /// <param name="exception">The exception associated with the message.</param>
        /// <param name="parameters">The parameters for the formatted message.</param>
        public void CriticalMsg(string format, Exception exception, params object[] parameters)
        {
            TraceMessage(Level.Critical, format, exception, parameters);
        }

        /// <summary>
        /// Trace an error message.
        /// </summary>
        /// <param name="nonLocalizedText">The message to log.</param>
        public void ErrorMsg(string nonLocalizedText)
        {
            TraceMessage(Level.Error, nonLocalizedText, null);
        }

        /// <summary>
        /// Trace an error message.
        /// </summary>
        /// <param name="nonLocalizedText">The message to log.</param>
        /// <param name="exception">The exception associated with the message.</param>
        public void ErrorMsg(string nonLocalizedText, Exception exception)
        {
            TraceMessage(Level.Error, nonLocalizedText, exception);
        }

        /// <summary>
        /// Trace a formatted error message.
        /// </summary>
        /// <param name="format">The string template to be formatted.</param>
        /// <param name="exception">The exception associated with the message.</param>
        /// <param name="parameters">The parameters for the formatted message.</param>
        public void ErrorMsg(string format, Exception exception, params object[] parameters)
        {
            TraceMessage(Level.Error, format, exception, parameters);
        }

        /// <summary>
        /// Trace a warning message.
        /// </summary>
        /// <param name="nonLocalizedText">The message to log.</param>
        public void WarningMsg(string nonLocalizedText)
        {
            TraceMessage(Level.Warn, nonLocalizedText, null);
        }

        /// <summary>
        /// Trace a warning message.
        /// </summary>
        /// <param name="nonLocalizedText">The message to log.</param>
        /// <param name="exception">The exception associated with the message.</param>
        public void WarningMsg(string nonLocalizedText, Exception exception)
        {
            TraceMessage(Level.Warn, nonLocalizedText, exception);
        }

        /// <summary>
        /// Trace a formatted warning message.
        /// </summary>
        /// <param name="format">The string template to be formatted.</param>
        /// <param name="exception">The exception associated with the message.</param>
        /// <param name="parameters">The parameters for the formatted message.</param>
        public void WarningMsg(string format, Exception exception, params object[] parameters)
        {
            TraceMessage(Level.Warn, format, exception, parameters);
        }

        /// <summary>
        /// Trace an informational message.
        /// </summary>
        /// <param name="nonLocalizedText">The message to log.</param>
        public void InfoMsg(string nonLocalizedText)
        {
            TraceMessage(Level.Info, nonLocalizedText, null);
        }

        /// <summary>
        /// Trace an informational message.
        /// </summary>
        /// <param name="nonLocalizedText">The message to log.</param>
        /// <param name="exception">The exception associated with the message.</param>
        public void InfoMsg(string nonLocalizedText, Exception exception)
        {
            TraceMessage(Level.Info, nonLocalizedText, exception);
        }

        /// <summary>
        /// Trace a formatted informational message.
        /// </summary>
        /// <param name="format">The string template to be formatted.</param>
        /// <param name="exception">The exception associated with the message.</param>
        /// <param name="parameters">The parameters for the formatted message.</param>
        public void InfoMsg(string format, Exception exception, params object[] parameters)
        {
            TraceMessage(Level.Info, format, exception, parameters);
        }

        /// <summary>
        /// Trace a debug message.
        /// </summary>
        /// <param name="nonLocalizedText">The message to log.</param>
        public void DebugMsg(string nonLocalizedText)
        {
            TraceMessage(Level.Debug, nonLocalizedText, null);
        }

        /// <summary>
        /// Trace a debug message.
        /// </summary>
        /// <param name="nonLocalizedText">The message to log.</param>
        /// <param name="exception">The exception associated with the message.</param>
        public void DebugMsg(string nonLocalizedText, Exception exception)
        {
            TraceMessage(Level.Debug, nonLocalizedText, exception);
        }

        /// <summary>
        /// Trace a formatted debug message.
        /// </summary>
        /// <param name="format">The string template to be formatted.</param>
        /// <param name="exception">The exception associated with the message.</param>
        /// <param name="parameters">The parameters for the formatted message.</param>
        public void DebugMsg(string format, Exception exception, params object[] parameters)
        {
            TraceMessage(Level.Debug, format, exception, parameters);
        }

        /// <summary>
        /// Trace a verbose message.
        /// </summary>
        /// <param name="nonLocalizedText">The message to log.</param>
        public void VerboseMsg(string nonLocalizedText)
        {
            TraceMessage(Level.Verbose, nonLocalizedText, null);
        }

        /// <summary>
        /// Trace a verbose message.
        /// </summary>
        /// <param name="nonLocalizedText">The message to log.</param>
        /// <param name="exception">The exception associated with the message.</param>
        public void VerboseMsg(string nonLocalizedText, Exception exception)
        {
            TraceMessage(Level.Verbose, nonLocalizedText, exception);
        }

        /// <summary>
        /// Trace a formatted verbose message.
        /// </summary>
        /// <param name="format">The string template to be formatted.</param>
        /// <param name="exception">The exception associated with the message.</param>
        /// <param name="parameters">The parameters for the formatted message.</param>
        public void VerboseMsg(string format, Exception exception, params object[] parameters)
        {
            TraceMessage(Level.Verbose, format, exception, parameters);
        }

        /// <summary>
        /// Logs a message at the given level.
        /// </summary>
        /// <param name="level">The log level.</param>
        /// <param name="nonLocalizedText">The message.</param>
        /// <param name="exception">The exception if present.</param>
        private void TraceMessage(Level level, string nonLocalizedText, Exception exception)
        {
            ILogger logger = tracer.Logger;
            // sourceType is passed as the caller boundary, so log4net reports location information
            // relative to that type.
            logger.Log(sourceType, level, nonLocalizedText, exception);
        }

        /// <summary>
        /// Logs a formatted message at the given level.
        /// </summary>
        /// <param name="level">The log level.</param>
        /// <param name="format">The message format.</param>
        /// <param name="exception">The exception if present.</param>
        /// <param name="parameters">Parameters for string.Format()</param>
        private void TraceMessage(Level level, string format, Exception exception, object[] parameters)
        {
            // The message is null when format or parameters is null, and also after a
            // FormatException.
            string message = CreateFormattedMessage(format, parameters);
            // When formatting yields nothing, the call logs nothing at the requested level.
            if (null != message)
            {
                ILogger logger = tracer.Logger;
                logger.Log(sourceType, level, message, exception);
            }
        }

        /// <summary>
        /// Creates the formatted message using the parameters.
        /// </summary>
        /// <param name="format">The format for the message.</param>
        /// <param name="parameters">Optional parameters for formatting the message.</param>
        /// <returns>A formatted message to log.</returns>
        private string CreateFormattedMessage(string format, object[] parameters)
        {
            string message = null;
            try
            {
                // With no parameters array, even a format string with no placeholders is skipped,
                // so no message is logged.
                if (null != format && null != parameters)
                {
                    // InvariantCulture keeps numbers and dates in the log the same on every
                    // machine's locale.
                    message = string.Format(CultureInfo.InvariantCulture, format, parameters);
                }
            }
            catch (FormatException)
            {
                // the string.Format failed so force a log entry about the failure
                // the risk of not forcing the messag to be logged is that you have a log entry you did not expect which seems good
                ForceLog(Level.Warn, "string.Format failed on trace message");
            }

            return message;
        }

        /// <summary>
        /// Force a message to be logged.
        /// </summary>
        /// <param name="newLevel">The new level for the logger.</param>
        /// <param name="errorMessage">The error message to log.</param>
        private void ForceLog(Level newLevel, string errorMessage)
        {
            // Only a Hierarchy Logger allows its level to change; for any other logger type the
            // failure notice is silently skipped.
            Logger myLogger = tracer.Logger as Logger;

            if (null != myLogger)
            {
                // store off the level
                Level oldLevel = myLogger.Level;

                // set the level to the new level so we will guarantee the message is logged
                myLogger.Level = newLevel;

                // log the warning at this newLevel
                myLogger.Log(sourceType, newLevel, errorMessage, null);

                // restore the logger to the original level
                myLogger.Level = oldLevel;
            }
        }
    }
}
