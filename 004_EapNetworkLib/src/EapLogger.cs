using System.Runtime.Remoting.Messaging;
using log4net;

namespace EapNetworkLib
{
    /// <summary>
    /// Logger implementation.
    /// </summary>
    public class EapLogger : IEapLogger
    {
        /// <summary>
        /// The underlying log4net ILog logger.
        /// </summary>
        private readonly ILog logger;

        /// <summary>
        /// Construct the EapLogger object.
        /// </summary>
        /// <param name="name">The name of the logger.</param>
        private EapLogger(string name)
        {
            // log4net returns the same ILog for the same name, so EapLogger instances created with
            // one name share their level and appenders.
            this.logger = LogManager.GetLogger(name);
        }


        /// <summary>
        /// Every message is prefixed with the "LogID" from the logical call context, which flows
        /// into tasks and threads started from the context that set it. For example, LogID "42" and
        /// "Started" give "42, Started". With no LogID set, the message starts with ", ".
        /// </summary>
        private string GetMessagewithLogId(string message)
        {
            string logID = (string)CallContext.LogicalGetData("LogID");

            return logID + ", " + message;
        }

        /// <summary>
        /// Creates a named logger.
        /// </summary>
        /// <param name="name">The namespace</param>
        /// <returns>The new logger</returns>
        public static IEapLogger Create(string name)
        {
            return new EapLogger(name);
        }

        /// <summary>
        /// Format the message with the string.Format() 
        /// method and then log it in the debug logger.
        /// </summary>
        /// <param name="message">The message format.</param>
        /// <param name='args'>Args to format.</param>
        public void DebugFormat(string message, params object[] args)
        {
            // The prefix is added to the format string before log4net formats it. The args still
            // bind to their own placeholders, so {0} is the first arg.
            this.logger.DebugFormat(GetMessagewithLogId(message), args);
        }

        /// <summary>
        /// Format the message with the string.Format() 
        /// method and then log it in the warn logger.
        /// </summary>
        /// <param name="message">The message format.</param>
        /// <param name='args'>Args to format.</param>
        public void WarnFormat(string message, params object[] args)
        {
            this.logger.WarnFormat(GetMessagewithLogId(message), args);
        }

        /// <summary>
        /// Format the message with the string.Format() 
        /// method and then log it in the error logger.
        /// </summary>
        /// <param name="message">The message format.</param>
        /// <param name='args'>Args to format.</param>
        public void ErrorFormat(string message, params object[] args)
        {
            this.logger.ErrorFormat(GetMessagewithLogId(message), args);
        }

        /// <summary>
        /// Format the message with the string.Format() 
        /// method and then log it in the info logger.
        /// </summary>
        /// <param name="message">The message format.</param>
        /// <param name="args">Args to format.</param>
        public void InfoFormat(string message, params object[] args)
        {
            this.logger.InfoFormat(GetMessagewithLogId(message), args);
        }

        /// <summary>
        /// Format the message with the string.Format() 
        /// method and then log it in the fatal logger.
        /// </summary>
        /// <param name="message">The message format.</param>
        /// <param name="args">Args to format.</param>
        public void FatalFormat(string message, params object[] args)
        {
            this.logger.FatalFormat(GetMessagewithLogId(message), args);
        }

        /// <summary>
        /// Log a debug message.
        /// </summary>
        /// <param name="message">The message to log</param>
        public void Debug(string message)
        {
            this.logger.Debug(GetMessagewithLogId(message));
        }

        /// <summary>
        /// Log a warn message.
        /// </summary>
        /// <param name="message">The message to log.</param>
        public void Warn(string message)
        {
            this.logger.Warn(GetMessagewithLogId(message));
        }

        /// <summary>
        /// Log an error message.
        /// </summary>
        /// <param name="message">The message to log.</param>
        public void Error(string message)
        {
            this.logger.Error(GetMessagewithLogId(message));
        }

        /// <summary>
        /// Log an info message.
        /// </summary>
        /// <param name="message">The message to log.</param>
        public void Info(string message)
        {
            this.logger.Info(GetMessagewithLogId(message));
        }

        /// <summary>
        /// Log a fatal message.
        /// </summary>
        /// <param name="message">The message to log.</param>
        public void Fatal(string message)
        {
            this.logger.Fatal(GetMessagewithLogId(message));
        }
        
        /// <summary>
        /// Log a verbose.
        /// </summary>
        /// <param name="message">The message to log.</param>
        public void Verbose(string message)
        {
            // ILog has no Verbose member, so this is an extension method. It logs at the Verbose
            // level that EapLog adds to the repository's LevelMap.
            this.logger.Verbose(GetMessagewithLogId(message));
        }
        
        /// <summary>
        /// Format and then log a verbose.  Uses
        /// the string.Format() method and then calls
        /// Verbose(string) with the format result.
        /// </summary>
        /// <param name='message'>The log message format.</param>
        /// <param name='args'>Format arguments.</param>
        public void VerboseFormat(string message, params object[] args)
        {
            this.logger.VerboseFormat(GetMessagewithLogId(message), args);
        }

        /// <summary>
        /// Gets a value indicating whether debug level output is enabled on
        /// the underlying logger.
        /// </summary>
        /// <value>
        /// True if debug messages are logged.
        /// </value>
        public bool IsDebugEnabled
        {
            // This reports only the underlying logger's level. The LogID plays no part.
            get { return this.logger.IsDebugEnabled; }
        }
    }
}
