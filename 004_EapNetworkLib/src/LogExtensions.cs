namespace EapNetworkLib
{
    using log4net;
    using log4net.Core;
    using System;
    using System.Reflection;

    /// <summary>
    /// A set of utility methods for log4net's <see cref="Level"/>.
    /// </summary>
    public static class LogExtensions
    {
        /// <summary>
        /// log4net's custom log level that falls below the TRACE logging level.
        /// </summary>
        public static readonly Level VerboseLevel = new Level(10000, "VERBOSE");

        /// <summary>
        /// Logs the given <paramref name="message"/> at the log4net's custom Verbose log level.
        /// </summary>
        /// <param name="log"><see cref="ILog"/> to use for logging the message.</param>
        /// <param name="message">The message to log.</param>
        public static void Verbose(this ILog log, string message)
        {
            // Resolves to the private overload below, which logs at log4net's Level.Verbose rather
            // than VerboseLevel.
            log.Verbose(message, null);
        }

        public static void VerboseFormat(this ILog log, string message, params object[] args)
        {
            // The message is always parsed as a format string using the current culture, so
            // literal braces must be doubled even with no args.
            string logMessage = string.Format(message, args);
            // Passing this class as the stack boundary lets log4net report the caller's location
            // instead of this helper.
            log.Logger.Log(MethodBase.GetCurrentMethod().DeclaringType, VerboseLevel, logMessage, null);
        }

        /// <summary>
        /// Logs the given <paramref name="message"/> at the log4net's custom Verbose log level.
        /// </summary>
        /// <param name="log"><see cref="ILoggerWrapper"/> to use for logging the message.</param>
        /// <param name="message">The message to log.</param>
        /// <param name="exception">The exception to log</param>
        private static void Verbose(this ILoggerWrapper log, string message, Exception exception)
        {
            log.Logger.Log(MethodBase.GetCurrentMethod().DeclaringType, Level.Verbose, message, exception);
        }
    }
}
