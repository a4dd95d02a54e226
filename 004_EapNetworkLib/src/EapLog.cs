/*
 * Hands out process-wide named loggers and configures log4net once, on first use, from an XML
 * file. A static instance is built when the type initializes, which records the directory of this
 * module before any property can run. Every logger property and LoggingDirectory first calls
 * InitializeLogging under a shared lock. That call configures the default repository from
 * EapLogConfig.xml and points matching file appenders at one log directory. It then creates the
 * named EapLogger instances that the properties return.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security;
using log4net;
using log4net.Config;
using log4net.Repository;

namespace EapNetworkLib
{
    /// <summary>
    /// Get a logger for EAP hooks
    /// </summary>
    public class EapLog
    {   
        /// <summary>
        /// Directory of the module that holds this class, ending with a separator. It is set by the
        /// private constructor during type initialization. It is the default folder for the
        /// configuration file and the parent of the default log folder.
        /// </summary>
        private static string modulePath;

        /// <summary>
        /// Read and written only inside EapLogLock.
        /// </summary>
        private static bool loggingInitialized;

        private const string EapLogConfigFileName = "EapLogConfig.xml";
        
        private static readonly object EapLogLock = new object();

        /// <summary>
        /// All logger fields stay null until InitializeLogging completes and are assigned together
        /// at the end of it.
        /// </summary>
        private static IEapLogger melteRoraryLog;

        private static IEapLogger bindingLog;

        private static IEapLogger pipelineLog;

        private static IEapLogger resultsLog;

        private static IEapLogger eapNetworkLibLog;

        private static IEapLogger wppClientLog;

        private static IEapLogger eapMpsBillingLog;

        private static IEapLogger eapWsEventingLog;

        private static IEapLogger mcoTranslationLog;

        private static IEapLogger eapDatPerformanceLog;        

        /// <summary>
        /// Folder prefix with a trailing separator; each redirected appender's file name is
        /// appended to it directly.
        /// </summary>
        private static string logPath;
        
        // Set up logger
        private static EapLog _logger = new EapLog();

        /// <summary>
        /// Construct the EapLog object.
        /// </summary>
        private EapLog()
        {
            modulePath = GetModulePath(this);            
        }
        
        /// <summary>
        /// Retrieve the MelteRoraryLog log.
        /// </summary>
        public static IEapLogger MelteRoraryLog 
        {
            // Each getter triggers the one-time initialization, so the first access to any logger
            // configures log4net for the whole process.
            get
            {
                InitializeLogging();

                return melteRoraryLog;
            }
        }
        
        /// <summary>
        /// Retrieve the BindingLog log.
        /// </summary>
        public static IEapLogger BindingLog 
        {
            get
            {
                InitializeLogging();

                return bindingLog;
            }
        }
        
        /// <summary>
        /// Retrieve the PipelineLog log.
        /// </summary>
        public static IEapLogger PipelineLog
        {
            get
            {
                InitializeLogging();

                return pipelineLog;
            }
        }
        
        /// <summary>
        /// Retrieve the ResultsLog log.
        /// </summary>
        public static IEapLogger ResultsLog
        {
            get
            {
                InitializeLogging();

                return resultsLog;
            }
        }
        
        /// <summary>
        /// Retrieve the EapNetworkLib log.
        /// </summary>
        public static IEapLogger EapNetworkLibLog
        {
            get
            {
                InitializeLogging();

                return eapNetworkLibLog;
            }
        }
        
        /// <summary>
        /// Retrieve the WppClient log.
        /// </summary>
        public static IEapLogger WppClientLog
        {
            get
            {
                InitializeLogging();

                return wppClientLog;
            }
        }        
        
        /// <summary>
        /// Retrieve the EapMpsBilling log.
        /// </summary>
        public static IEapLogger EapMpsBillingLog
        {
            get
            {
                InitializeLogging();

                return eapMpsBillingLog;
            }
        }        

        /// <summary>
        /// Retrieve the EapWsEventing log.
        /// </summary>
        public static IEapLogger EapWsEventingLog
        {
            get
            {
                InitializeLogging();

                return eapWsEventingLog;
            }
        }

        /// <summary>
        /// Retrieve the EapMCOLog log.
        /// </summary>
        public static IEapLogger McoTranslationLog
        {
            get
            {
                InitializeLogging();

                return mcoTranslationLog;
            }
        }

        /// <summary>
        /// Retrieve the EapDatPerformanceLog log.
        /// </summary>
        public static IEapLogger EapDatPerformanceLog
        {
            get
            {
                InitializeLogging();
                return eapDatPerformanceLog;
            }
        }
        
        /// <summary>
        /// Gets the logging directory.
        /// </summary>
        /// <value>The logging directory.</value>
        public static string LoggingDirectory
        {
            get
            {
                InitializeLogging();
                // Reading this property also forces initialization, so the value reflects
                // whichever directories the first InitializeLogging call used.
                return logPath;
            }
        }

        /// <summary>
        /// Default path used by the properties: the configuration comes from modulePath and logs go
        /// under modulePath's "log" folder.
        /// </summary>
        private static void InitializeLogging()
        {
            InitializeLogging(null, null);
        }

        /// <summary>
        /// Initialize logging with a specific configuration folder.
        /// This is used for integrating with the system data repository and 
        /// should not be used by any other code.
        /// </summary>
        /// <param name="configDirectory">The directory containing EapLogConfig.xml.</param>
        /// <param name="logDirectory">The directory for log messages.</param>
        /// <exception cref="FileNotFoundException">
        /// The configuration file is not found in module folder or configuration folder.
        /// </exception>
        public static void InitializeLogging(string configDirectory, string logDirectory)
        {
            // The lock makes concurrent first accesses wait until one thread has finished
            // configuring, so none of them sees half-assigned logger fields.
            lock (EapLogLock)
            {
                if (loggingInitialized)
                {
                    return;
                }

                // The flag is set before any work, so configuration is attempted at most once per
                // process. A later call returns at once, even one that passes explicit directories
                // and even if the first attempt threw.
                loggingInitialized = true;
                
                // A null configDirectory falls back to the module folder. Either way the fixed
                // file name is appended.
                string logConfigPath = configDirectory ?? modulePath;
                logConfigPath = Path.Combine(logConfigPath, EapLogConfigFileName);

                if (!File.Exists(logConfigPath))
                {
                    try
                    {
                        // Writing to the event log can fail for lack of permission. That
                        // SecurityException is swallowed so the FileNotFoundException below still
                        // reaches the caller.
                        EventLog.WriteEntry("EapLog:InitializeLogging",
                            "Corrupted installation.  Can't find path: " + logConfigPath,
                            EventLogEntryType.Error);
                    }
                    catch (SecurityException)
                    {
                    }

                    throw new FileNotFoundException("Corrupted installation.  Can't find path: " + logConfigPath);
                }

                ILoggerRepository repository;
                try
                {
                    repository = LogManager.GetRepository();
                    // Configures log4net's default repository, the same one fetched just above, so
                    // its appenders can be edited next.
                    XmlConfigurator.Configure(new FileInfo(logConfigPath));
                }
                catch (Exception ex)
                {
                    try
                    {
                        EventLog.WriteEntry("EapLog:InitializeLogging",
                            "Log file configuration error. Error message: [" + ex.Message + "]",
                            EventLogEntryType.Error);
                    }
                    catch (SecurityException)
                    {
                    }

                    // Rethrows with the original stack after the event-log attempt.
                    throw;
                }

                // With no logDirectory the path is modulePath plus "log"; otherwise it is
                // logDirectory plus "EAP", each ending with a separator. For example, modulePath
                // "app/bin/" gives "app/bin/log/".
                logPath = logDirectory == null ? Path.Combine(modulePath, @"log" + Path.DirectorySeparatorChar) : Path.Combine(logDirectory, @"EAP" + Path.DirectorySeparatorChar);
                foreach (var individualAppender in repository.GetAppenders())
                {
                    var fileAppender = individualAppender as log4net.Appender.FileAppender;
                    if (fileAppender != null)
                    {
                        // Only file appenders whose names start with "Eap" or "Mco" are
                        // redirected; others keep the file set in the XML.
                        if (individualAppender.Name.StartsWith("Eap") || individualAppender.Name.StartsWith("Mco"))
                        {
                            // Every "Appender" substring is removed from the name.
                            // "EapPipelineAppender" with logPath "app/bin/log/" becomes the file
                            // "app/bin/log/EapPipeline.log".
                            var logFileName = individualAppender.Name.Replace("Appender", "");
                            fileAppender.File = logPath + logFileName + ".log";
                            // log4net applies a changed File property only after ActivateOptions,
                            // so without this call the appender keeps writing to its configured
                            // file.
                            fileAppender.ActivateOptions();
                        }
                    }
                }

                repository.LevelMap.Add(LogExtensions.VerboseLevel);

                // The loggers are created only after the repository is configured and the appender
                // paths are set.
                melteRoraryLog = EapLogger.Create("MelteRorary");
                bindingLog = EapLogger.Create("Binding");
                pipelineLog = EapLogger.Create("Pipeline");
                resultsLog = EapLogger.Create("Results");
                eapNetworkLibLog = EapNetworkLib.EapLogger.Create("EapNetworkLib");
                wppClientLog = EapLogger.Create("WppClient");
                eapMpsBillingLog = EapLogger.Create("EapMPSBilling");
                eapWsEventingLog = EapLogger.Create("EapWsEventing");
                mcoTranslationLog = EapLogger.Create("McoTranslation");
                eapDatPerformanceLog = EapLogger.Create("EapDatPerformance");
            }
        }

        /// <summary>
        /// Cuts the module's full path after its last directory separator, keeping the separator.
        /// "app/bin/Lib.dll" gives "app/bin/". With no separator the index is -1 and the result is
        /// an empty string.
        /// </summary>
        private static string GetModulePath(object caller)
        {
            Module module = caller.GetType().Module;
            int index = module.FullyQualifiedName.LastIndexOf(Path.DirectorySeparatorChar);
            string modulePath = module.FullyQualifiedName.Substring(0, index + 1);
            return modulePath;
        }
    }
}
