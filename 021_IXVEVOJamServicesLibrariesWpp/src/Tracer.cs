using System;

namespace IXVEVO.JamServices.Libraries.Wpp
{
    /// <summary>
    /// Provides a logger to an ITracerSupport module that logs basic exceptions, info, warnings and debug messages.
    /// </summary>
    internal class Tracer : ITracer
    {
        /// <summary>
        /// Name given at construction; nothing in this class reads it back after it is stored.
        /// </summary>
        private readonly string type;
        private readonly string hostName;
        private readonly TracerLevel logLevel;
        private readonly ITracerSupport support;

        /// <summary>
        /// Constructs an ITracer class with a module of type ITraceSupport that is attached to the global Tracer
        /// </summary>
        /// <param name="type">A typename to identify its Tracer with</param>
        /// <param name="tracerSupport">The module that is attached to the global tracer and helps write to a log destination.</param>
        public Tracer(string type, ITracerSupport tracerSupport)
        {
            Guard.ArgumentNotNull(type, nameof(type));
            Guard.ArgumentNotNull(tracerSupport, nameof(tracerSupport));

            this.type = type;
            this.support = tracerSupport;
            // The level is copied once here, so a later change to the support module's Level does
            // not affect this tracer.
            this.logLevel = tracerSupport.Level;
            this.hostName = this.support.HostName;
        }

        public bool IsVerboseEnabled
        {
            get
            {
                // Each level check lists every level at or below it by equality, so adding a new
                // TracerLevel value means adding it to every property that should include it.
                return this.logLevel == TracerLevel.VERBOSE || this.logLevel == TracerLevel.ALL;
            }
        }

        public bool IsDebugEnabled
        {
            get
            {
                // DEBUG is enabled for DEBUG, VERBOSE and ALL; a level such as INFO turns it off.
                return this.logLevel == TracerLevel.DEBUG || this.logLevel == TracerLevel.VERBOSE || this.logLevel == TracerLevel.ALL;
            }
        }

        public bool IsInfoEnabled
        {
            get
            {
                return this.logLevel == TracerLevel.INFO || this.logLevel == TracerLevel.DEBUG || this.logLevel == TracerLevel.VERBOSE || this.logLevel == TracerLevel.ALL;
            }
        }

        public bool IsWarnEnabled
        {
            get
            {
                return this.logLevel == TracerLevel.WARN || this.logLevel == TracerLevel.INFO || this.logLevel == TracerLevel.DEBUG || this.logLevel == TracerLevel.VERBOSE || this.logLevel == TracerLevel.ALL;
            }
        }

        public bool IsErrorEnabled
        {
            get
            {
                // Any level not named here, such as a value meaning "off", disables error output
                // and every check above it.
                return this.logLevel == TracerLevel.ERROR || this.logLevel == TracerLevel.WARN || this.logLevel == TracerLevel.INFO || this.logLevel == TracerLevel.DEBUG || this.logLevel == TracerLevel.VERBOSE || this.logLevel == TracerLevel.ALL;
            }
        }

        public bool IsFatalEnabled
        {
            get
            {
                // FATAL is the widest check; no message method here uses it.
                return this.logLevel == TracerLevel.FATAL || this.logLevel == TracerLevel.ERROR || this.logLevel == TracerLevel.WARN || this.logLevel == TracerLevel.INFO || this.logLevel == TracerLevel.DEBUG || this.logLevel == TracerLevel.VERBOSE || this.logLevel == TracerLevel.ALL;
            }
        }

        /// <summary>
        /// Writes out an error message to log file
        /// Precondition - None.
        /// </summary>
        /// <param name="msg">The message to be logged to file</param>
        public void ErrorMsg(string msg)
        {
            if (IsErrorEnabled)
            {
                // The level string is passed along but not written, so the log line carries only
                // the message text.
                this.WriteFormattedMessage(msg, "ERROR");
            }
        }

        /// <summary>
        /// Writes out an error message with an exception's body to log file
        /// Precondition - None.
        /// </summary>
        /// <param name="msg">The message to be logged to file</param>
        /// <param name="e">An exception class's properties that require logging as part of of an error</param>
        public void ErrorMsg(string msg, Exception e)
        {
            // The exception is dereferenced inside the check, so a null exception throws only when
            // error logging is enabled.
            if (IsErrorEnabled)
            {
                this.WriteFormattedMessage(msg, "ERROR");
                // Message and stack trace go out as separate lines after the formatted message,
                // always in this order.
                this.WriteMessage(e.Message);
                // StackTrace is null for an exception that was never thrown; that null is passed
                // straight to WriteLine.
                this.WriteMessage(e.StackTrace);
            }
        }

        /// <summary>
        /// Writes out a warning message to log file
        /// Precondition - None.
        /// </summary>
        /// <param name="msg">The message to be logged to file</param>
        public void WarningMsg(string msg)
        {
            if (IsWarnEnabled)
            {
                this.WriteFormattedMessage(msg, "WARN");
            }
        }

        /// <summary>
        /// Writes out an info message to log file
        /// Precondition - None.
        /// </summary>
        /// <param name="msg">The message to be logged to file</param>
        public void InfoMsg(string msg)
        {
            if (IsInfoEnabled)
            {
                this.WriteFormattedMessage(msg, "INFO");
            }
        }

        /// <summary>
        /// Writes out a debug message to log file
        /// Precondition - None.
        /// </summary>
        /// <param name="msg">The message to be logged to file</param>
        public void DebugMsg(string msg)
        {
            if (IsDebugEnabled)
            {
                this.WriteFormattedMessage(msg, "DEBUG");
            }
        }

        /// <summary>
        /// Writes out a verbose message to log file
        /// Precondition - None.
        /// </summary>
        /// <param name="msg">The message to be logged to file</param>
        public void VerboseMsg(string msg)
        {
            if (IsVerboseEnabled)
            {
                this.WriteFormattedMessage(msg, "VERBOSE");
            }
        }

        /// <summary>
        /// Calls the support module to write to its destination log. 
        /// Precondition - None.
        /// </summary>
        /// <param name="msg">The message to be logged to file</param>
        private void WriteFormattedMessage(string msg, string level)
        {
            // Formatting currently adds nothing: the message reaches the support module unchanged.
            this.support.WriteLine(msg);
        }

        /// <summary>
        /// Calls the support module to write to its destination log. 
        /// Precondition - None.
        /// </summary>
        /// <param name="msg">The message to be logged to file</param>
        private void WriteMessage(string msg)
        {
            this.support.WriteLine(msg);
        }
    }
}
