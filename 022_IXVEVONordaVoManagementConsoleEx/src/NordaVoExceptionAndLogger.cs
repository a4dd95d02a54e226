using System;

using System.Collections.Generic;

using System.Configuration;

using System.Diagnostics;

using System.Linq;

using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

using Microsoft.Practices.EnterpriseLibrary.Data;

using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;

using Microsoft.Practices.EnterpriseLibrary.Logging;

using Microsoft.Practices.EnterpriseLibrary.Logging.Configuration;

using Microsoft.Practices.EnterpriseLibrary.Logging.Database.Configuration;



namespace IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging
{

    #region Enums



    /// <summary>
    /// The member names double as the Enterprise Library policy names registered in the static
    /// constructor, so renaming a member renames its policy.
    /// </summary>
    public enum NordaVoExceptionPolicy

        : int
    {

        NordaVoThrowNewExceptionPolicy = 0,

        NordaVoNotifyRethrowExceptionPolicy = 1,

        // Names used by callers from other versions. Each one logs and leaves the rethrow to the
        // caller, so it is the notify-rethrow policy under another name.
        LOG_AND_SUPPRESS = NordaVoNotifyRethrowExceptionPolicy,
        NotifyRethrow = NordaVoNotifyRethrowExceptionPolicy,
        LogOnlyPolicy = NordaVoNotifyRethrowExceptionPolicy,
        Default = NordaVoNotifyRethrowExceptionPolicy,
        ClientPublicMethods = NordaVoNotifyRethrowExceptionPolicy,
        LogAndComponentRethrow = NordaVoNotifyRethrowExceptionPolicy,
        RethrowExceptionPolicy = NordaVoNotifyRethrowExceptionPolicy,
        Rethrow = NordaVoNotifyRethrowExceptionPolicy,
        UIPolicy = NordaVoNotifyRethrowExceptionPolicy,
        Policy = NordaVoNotifyRethrowExceptionPolicy,
        ExceptionPolicyEntry = NordaVoNotifyRethrowExceptionPolicy,
        AppSuperStop = NordaVoNotifyRethrowExceptionPolicy,
        ReThrow = NordaVoNotifyRethrowExceptionPolicy,
        PublicFacingExceptionPolicy = NordaVoNotifyRethrowExceptionPolicy,
        Notify = NordaVoNotifyRethrowExceptionPolicy,
        LogAndRethrow = NordaVoNotifyRethrowExceptionPolicy,
        LogAndNotify = NordaVoNotifyRethrowExceptionPolicy,
        ClientPolicy = NordaVoNotifyRethrowExceptionPolicy,
        General = NordaVoNotifyRethrowExceptionPolicy

    }





    /// <summary>
    /// Warning and Information go only to the general log, and only in DEBUG mode; Audit and Error
    /// also go to the database or audit log.
    /// </summary>
    public enum NordavoLogCategory

        : int
    {

        Warning = 0,

        Information = 1,

        Audit = 2,

        Error = 3,

        // Names used by callers from other versions, each joined to the level it stands for:
        // tracing, debug and informational names log as Information (general log, DEBUG mode
        // only), error and exception names as Error.
        General = Information,
        GeneralInformation = Information,
        Info = Information,
        INFO = Information,
        Informational = Information,
        Informational_Msg = Information,
        General_Msg = Information,
        Debug = Information,
        debug = Information,
        TRACE = Information,
        Trace = Information,
        Verbose = Information,
        VerboseLevel = Information,
        EnterExit = Information,
        FunctionEntryExit = Information,
        functionEntryExit = Information,
        Flow = Information,
        Other = Information,
        APPLICATION = Information,
        Computer = Information,
        HttpHandlerApplication = Information,
        Confidential = Audit,
        ERROR = Error,
        error = Error,
        ErrorLevel = Error,
        Error_Msg = Error,
        Exception = Error,
        ExceptionLevel = Error,
        Emergency = Error

    }



    #endregion





    public static class NordaVoExceptionAndLogger
    {

        #region Properties



        /// <summary>
        /// When non-empty, this text is appended to every message passed to Log.
        /// </summary>
        public static string ExtentedLog { get; set; }



        #endregion





        #region Constructors





        /// <summary>
        /// Initializes the <see cref="NordaVoExceptionAndLogger"/> class. 
        /// Description: Constructor will do the following
        /// 1) Set up the Data Factory when a database trace listener is configured
        /// 2) Set up the log writer
        /// 3) Configure the exception handling policies programmatically
        /// </summary>
        static NordaVoExceptionAndLogger()
        {

            try
            {



                #region Determine whether the underlying log database is enabled for logging



                // The cast throws if the "loggingConfiguration" section is absent, and the whole
                // type then fails to initialise.
                object configuration = System.Configuration.ConfigurationManager.GetSection("loggingConfiguration");



                TraceListenerDataCollection listeners = ((LoggingSettings)configuration).TraceListeners;



                IEnumerable<TraceListenerData> tracelistener =

                (from o in listeners

                 where o.ListenerDataType == typeof(FormattedDatabaseTraceListenerData)

                 select o).Select(a => a);



                // Database setup runs only when a formatted database listener is configured, so a
                // configuration without one never needs "LogDataConnection".
                if (tracelistener.Count() > 0)
                {

                    // Set up the Data Factory

                    DatabaseProviderFactory factory = new DatabaseProviderFactory();

                    factory.Create("LogDataConnection");

                    // The database factory must be registered before the log writer is built,
                    // because a database listener resolves its connection when the writer is
                    // created.
                    DatabaseFactory.SetDatabaseProviderFactory(factory, false);

                }



                #endregion





                #region LogWriter Configuration



                ILogWriter logWriter = new LogWriterFactory().Create();

                Logger.SetLogWriter(logWriter, false);



                // Using the Enterprise Library Fluent API to create the configuration 

                // programmatically for Exception and Logging..



                DictionaryConfigurationSource configSource = new DictionaryConfigurationSource();

                var cfg = new ConfigurationSourceBuilder();



                // A missing "LogAuditToDatabase" setting throws here; any value other than "true",
                // in any case, selects the audit log.
                bool logAuditToDatabase = ConfigurationManager.AppSettings["LogAuditToDatabase"].ToUpper() == "TRUE";



                if (logAuditToDatabase)
                {

                    // With database auditing, both policies log to GeneralLog and DBLog; otherwise
                    // they use AuditLog instead of DBLog. Only the post-handling action differs
                    // between the two policies.
                    cfg.ConfigureExceptionHandling().GivenPolicyWithName(NordaVoExceptionPolicy.NordaVoThrowNewExceptionPolicy.ToString())

                        .ForExceptionType<Exception>().LogToCategory("GeneralLog").LogToCategory("DBLog").ThenThrowNewException()

                        .GivenPolicyWithName(NordaVoExceptionPolicy.NordaVoNotifyRethrowExceptionPolicy.ToString())

                        .ForExceptionType<Exception>().LogToCategory("GeneralLog").LogToCategory("DBLog").ThenNotifyRethrow();



                    // Update the Enterprise Library Configuration source

                    cfg.UpdateConfigurationWithReplace(configSource);



                    // Apply the configuration source

                    ExceptionPolicyFactory policyFactory = new ExceptionPolicyFactory(configSource);

                    ExceptionManager exManager = policyFactory.CreateManager();

                    // The second argument lets this manager replace any one already set.
                    ExceptionPolicy.SetExceptionManager(exManager, true);

                }

                else
                {

                    cfg.ConfigureExceptionHandling().GivenPolicyWithName(NordaVoExceptionPolicy.NordaVoThrowNewExceptionPolicy.ToString())

                        .ForExceptionType<Exception>().LogToCategory("GeneralLog").LogToCategory("AuditLog").ThenThrowNewException()

                        .GivenPolicyWithName(NordaVoExceptionPolicy.NordaVoNotifyRethrowExceptionPolicy.ToString())

                        .ForExceptionType<Exception>().LogToCategory("GeneralLog").LogToCategory("AuditLog").ThenNotifyRethrow();



                    // Update the Enterprise Library Configuration source

                    cfg.UpdateConfigurationWithReplace(configSource);



                    // Apply the configuration source

                    ExceptionPolicyFactory policyFactory = new ExceptionPolicyFactory(configSource);

                    ExceptionManager exManager = policyFactory.CreateManager();

                    ExceptionPolicy.SetExceptionManager(exManager, true);

                }

                #endregion

            }

            catch
            {

                // Do not even wanna handle excption at construction level, bubble up to the caller

                throw;

            }

        }



        #endregion





        #region Static Methods



        #region Logging





        public static void Log(NordavoLogCategory category, string logMessage)
        {

            try
            {



                // Runs before the category check, so the extra text reaches every destination.
                if (!string.IsNullOrEmpty(NordaVoExceptionAndLogger.ExtentedLog))
                {

                    logMessage += NordaVoExceptionAndLogger.ExtentedLog;

                }



                TraceEventType eventType = TranslateLogCategoryToTraceEventType(category);

                // A missing "LogMode" setting throws; any value other than "debug", in any case,
                // counts as non-debug.
                string logMode = ConfigurationManager.AppSettings["LogMode"].ToUpper();



                // Log Warning and Info only to the General/Log

                if ((category == NordavoLogCategory.Warning | category == NordavoLogCategory.Information))
                {

                    // Outside DEBUG mode, Warning and Information messages are dropped entirely.
                    if (logMode == LogMode.DEBUG.ToString())
                    {

                        LogEntry logEntry = new LogEntry { Message = logMessage, Severity = eventType };

                        logEntry.Categories.Add("GeneralLog");

                        Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write(logEntry);

                    }

                }

                else
                {

                    // All the rest (Error/Audit) goes to DBLog or AuditLog

                    if (logMode == LogMode.DEBUG.ToString())
                    {

                        // In DEBUG mode an Error or Audit message is written twice: once to
                        // GeneralLog and once to the audit destination below.
                        LogEntry logEntry = new LogEntry { Message = logMessage, Severity = eventType };

                        logEntry.Categories.Add("GeneralLog");

                        Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write(logEntry);

                    }



                    // Read again on each call, so a change to this setting moves Log's
                    // destination, while the exception policies keep the categories chosen at
                    // start-up.
                    bool logAuditToDatabase = ConfigurationManager.AppSettings["LogAuditToDatabase"].ToUpper() == "TRUE";



                    if (logAuditToDatabase)
                    {

                        LogEntry logEntry = new LogEntry { Message = logMessage, Severity = eventType };

                        logEntry.Categories.Add("DBLog");

                        Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write(logEntry);

                    }

                    else
                    {

                        LogEntry logEntry = new LogEntry { Message = logMessage, Severity = eventType };

                        logEntry.Categories.Add("AuditLog");

                        Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write(logEntry);

                    }

                }

            }

            catch
            {

                // Do not even wanna handle excption at logging level, bubble up to the caller

                throw;

            }

        }





        #endregion





        #region Exception Handling



        /// <summary>
        /// Returns true only when the notify-rethrow policy asks the caller to rethrow; the
        /// throw-new policy never returns.
        /// </summary>
        public static bool HandleException(Exception ex, NordaVoExceptionPolicy exceptionPolicy)
        {

            try
            {

                bool rethrow = false;



                // Determine the policy

                if (exceptionPolicy == NordaVoExceptionPolicy.NordaVoThrowNewExceptionPolicy)
                {

                    // Handle the exception and obtain the exception to throw

                    ExceptionPolicy.HandleException(ex, NordaVoExceptionPolicy.NordaVoThrowNewExceptionPolicy.ToString(), out ex);



                    // Throw the new exception which was wrapped:

                    throw ex;

                }



                // A policy value outside the two handled here is not handled and returns false.
                if (exceptionPolicy == NordaVoExceptionPolicy.NordaVoNotifyRethrowExceptionPolicy)
                {

                    // Handle the exception. This call returns the value specified in RethrowDelegate for this

                    // policy. Therefore, we can use it to determine whether 

                    // to call the native .Net rethrow

                    rethrow = ExceptionPolicy.HandleException(ex, NordaVoExceptionPolicy.NordaVoNotifyRethrowExceptionPolicy.ToString());

                }



                return rethrow;

            }

            catch
            {

                // Do not even wanna handle excption at exception handling level, bubble up to the caller

                throw;

            }

        }





        #endregion





        #region Private Methods



        private static TraceEventType TranslateLogCategoryToTraceEventType(NordavoLogCategory category)
        {

            try
            {



                switch (category)
                {

                    case NordavoLogCategory.Audit:

                        // Audit has no trace level of its own, so it is logged at Information
                        // severity.
                        return TraceEventType.Information;

                    case NordavoLogCategory.Error:

                        return TraceEventType.Error;

                    case NordavoLogCategory.Information:

                        return TraceEventType.Information;

                    case NordavoLogCategory.Warning:

                        return TraceEventType.Warning;

                    default:

                        // Reached only by values cast from integers outside the defined members.
                        return TraceEventType.Information;



                }

            }

            catch
            {

                // Do not even wanna handle excption at instrumentation handling level, bubble up to the caller

                throw;

            }

        }



        #endregion





        #region Internal Enum



        /// <summary>
        /// Enum LogMode
        /// </summary>
        private enum LogMode

            : int
        {

            DEBUG = 0,

            RELEASE = 1

        }



        #endregion

        #endregion

    }

}
