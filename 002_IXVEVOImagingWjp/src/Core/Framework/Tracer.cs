namespace IXVEVO.Imaging.Wjp.Core.Framework
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Security;
    using System.Security.Permissions;
    using System.Xml;
    using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;
    using log4net;
    using log4net.Appender;
    using log4net.Core;
    using log4net.Repository.Hierarchy;

    /// <summary>
    /// This is a wrapper around the log4net (http://logging.apache.org/log4net)
    /// logging system.  This provides enhanced functionality:
    /// <list type="bullet">
    /// <item>You don't have to have your own log4net config file (it should just work with this built in)</item>
    /// <item>If there is no specific list4net configuration, it will assume Error and above and trace to the file named similar to the calling
    /// application or service.)</item>
    /// <item>Makes Log4Net calls simpler</item>
    /// <item>Allows String.Format style calls (more efficient)</item>
    /// </list> 
    /// </summary>
    internal class Tracer : ITracer
    {
        /// <summary>
        /// Make sure these map to the default config file (See the static constructor in this class for details)
        /// </summary>
        private static string TRACE_FILE = "[TRACE_FILE_WITH_FULL_PATH]";

        /// <summary>
        /// This is the substrings that are replaced that reference the trace file and the
        /// debug tracing levels.
        /// </summary>
        private static string ROOT_LEVEL = "[TRACE_FILE_ROOT_LEVEL]";

        /// <summary>
        /// This is the the file name for the default Tracing configuration
        /// </summary>
        private const string DefaultTraceConfigFileName = "DefaultTracingConfig.xml";

        /// <summary>
        /// This is the list of valid log values
        /// </summary>
        private static List<string> _supportedLogLevels;

        /// <summary>
        /// Uses log4Net to do the tracing
        /// </summary>
        private ILog tracer;

        /// <summary>
        /// This is the contents or a log4net config file.  This class will create this from code for each caller dynamically
        /// </summary>
        private static readonly string DEFAULT_LOG4NET_CONFIG =
@"<?xml version='1.0' encoding='utf-8' ?> 
<configuration>
  <version>1.0</version>
  <log4net>
    <root>
      <level value='" + ROOT_LEVEL + @"' />
      <appender-ref ref='RollingFile'/>
    </root>
    <appender name='RollingFile' type='log4net.Appender.RollingFileAppender'>
      <file value='" + TRACE_FILE + @"' />
      <appendToFile value='true' />
      <param name='LockingModel' type='log4net.Appender.FileAppender+MinimalLock' />
      <maximumFileSize value='10MB' />
      <maxSizeRollBackups value='20' />
      <rollingStyle value='Size' />
      <staticLogFileName value='true' />
      <layout type='log4net.Layout.PatternLayout'>
        <param name='ConversionPattern' value='%d{DATE}@%p@%t@%c@%m%n' />
      </layout>
    </appender>
  </log4net>
</configuration>";

        /// <summary>
        /// Initializes static members of the <see cref="Tracer"/> class.
        /// </summary>
        static Tracer()
        {
            // The accepted level names, checked with a case-sensitive exact match by the
            // LoggingLevel setter; a value not in this list is silently ignored. Each name must
            // also exist in the log4net level map, or the LevelMap lookup yields nothing usable.
            _supportedLogLevels = new List<string>();
            _supportedLogLevels.Add("ALL");
            _supportedLogLevels.Add("VERBOSE");
            _supportedLogLevels.Add("DEBUG");
            _supportedLogLevels.Add("INFO");
            _supportedLogLevels.Add("WARN");
            _supportedLogLevels.Add("ERROR");
            _supportedLogLevels.Add("CRITICAL");
            _supportedLogLevels.Add("FATAL");
            _supportedLogLevels.Add("OFF");

            // Everything below runs once per AppDomain, before the first Tracer is used. Any
            // failure is swallowed so logging setup can never stop the type from loading; the cost
            // is that tracing may then run unconfigured.
            try
            {
                // this is a default config file, where the settings
                // of those module are saved dynamically at runtime
                string friendlyName = GetFriendlyName();
                string suffix = ".tracing";
                // Per-module file name, e.g. a process whose friendly name is "Scanner" gets
                // "Scanner.tracing.config" in the dynamic config directory.
                // UpdateTracerConfigurationFile rebuilds the same path, so both must keep the same
                // naming.
                string defaultConfigFile = Path.Combine(DirectoryFinder.GetDynamicConfigDirectory(), friendlyName + suffix + ".config");

                // A missing file is created from the template, so the first run always leaves an
                // editable config on disk.
                if (!File.Exists(defaultConfigFile))
                {
                    UseDefaultConfig(defaultConfigFile, friendlyName, suffix);
                }
                else
                {
                    XmlDocument xmlConfig = new XmlDocument();
                    try
                    {
                        xmlConfig.Load(defaultConfigFile);
                        // The version element marks a file written from the template; a file
                        // without it is overwritten, which also replaces a hand-written log4net
                        // file lacking that element.
                        if (xmlConfig.DocumentElement.SelectSingleNode("version") == null)
                        {
                            UseDefaultConfig(defaultConfigFile, friendlyName, suffix);
                        }
                    }
                    catch (Exception)
                    {
                        // An unreadable or malformed file is overwritten with a fresh default
                        // rather than left to break configuration.
                        UseDefaultConfig(defaultConfigFile, friendlyName, suffix);
                    }
                }

                // ConfigureAndWatch reloads log4net whenever this file changes, so edits on disk,
                // including those made by UpdateTracerConfigurationFile, take effect without a
                // restart.
                log4net.Config.XmlConfigurator.ConfigureAndWatch(new FileInfo(defaultConfigFile));
            }
            catch (Exception)
            {
                // ignore any exceptions
            }
        }

        /// <summary>
        /// Uses our built in config based on the module name.  Make sure DEFAULT_LOG4NET_CONFIG follows this format.
        /// The configuration file uses the upper case file names, this replaces them with the trace file.
        /// </summary>
        /// <param name="cfgFile">the full path where the default logging configuration file should be saved</param>
        /// <param name="name">the module name</param>
        /// <param name="suffix">the suffix of the file name</param>
        private static void UseDefaultConfig(string cfgFile, string name, string suffix)
        {
            // the default configuration file
            string config = string.Empty;
            // A file in the static config directory overrides the built-in template; it must
            // contain the same TRACE_FILE and ROOT_LEVEL placeholders, or those replacements below
            // do nothing.
            string defaultConfigFile = Path.Combine(DirectoryFinder.GetStaticConfigDirectory(), DefaultTraceConfigFileName);
            if (File.Exists(defaultConfigFile))
            {
                try
                {
                    using (StreamReader sr = new StreamReader(defaultConfigFile))
                    {
                        config = sr.ReadToEnd();
                    }
                }
                catch (Exception)
                {
                    // The template is written with single quotes so it can live in a verbatim
                    // string; they are turned into double quotes before use.
                    config = DEFAULT_LOG4NET_CONFIG.Replace("'", "\"");
                }
            }
            else
            {
                config = DEFAULT_LOG4NET_CONFIG.Replace("'", "\"");
            }

            // setup the log file location for the given module name
            string logFile = Path.Combine(DirectoryFinder.GetTracingDirectory(), name + suffix + ".log").Replace("\\", "\\\\");
            // Backslashes were doubled just above, e.g. C:\Logs\a.log becomes C:\\Logs\\a.log,
            // before the path is put into the XML value.
            config = config.Replace(TRACE_FILE, logFile);

            // Check to see if trace flag exists:
            string debugTracingLevel = "ERROR";

            // A marker file only needs to exist; its contents are never read. Its presence raises
            // the starting root level from ERROR to DEBUG.
            if (File.Exists(Path.Combine(DirectoryFinder.GetStaticAppConfigDirectory(), "enable-debug-tracing.txt")))
            {
                debugTracingLevel = "DEBUG";
            }

            // The level is substituted only here, when a new file is generated; an existing config
            // keeps whatever level it already holds.
            config = config.Replace(ROOT_LEVEL, debugTracingLevel);

            // A write failure is ignored; ConfigureAndWatch is then pointed at a file that may not
            // exist.
            try
            {
                // Write out the default config to a file
                using (StreamWriter sw = new StreamWriter(cfgFile))
                {
                    sw.Write(config);
                }
            }
            catch (Exception)
            {
                // ignore any exceptions
            }
        }

        /// <summary>
        /// Initializes a new instance of the Tracer class.
        /// </summary>
        /// <param name="name">The name of the tracer that will be used in the tracing output.</param>
        public Tracer(string name)
        {
            // Loggers with the same name share one log4net logger, so Tracer instances are cheap
            // and the name shows as the category in each line.
            this.tracer = LogManager.GetLogger(name);
        }

        /// <summary>
        /// Gets a source description of this tracer.
        /// </summary>
        public string Source
        {
            get { return this.tracer.Logger.Name; }
        }

        /// <summary>
        /// Gets a value indicating whether or not Fatal mode tracing is enabled.
        /// </summary>
        public bool IsFatalEnabled
        {
            get { return this.tracer.IsFatalEnabled; }
        }

        /// <summary>
        /// Gets a value indicating whether or not Critical mode tracing is enabled.
        /// </summary>
        public bool IsCriticalEnabled
        {
            // Critical and Verbose have no shortcut properties on ILog, so the level check goes
            // through the underlying logger.
            get { return this.tracer.Logger.IsEnabledFor(Level.Critical); }
        }

        /// <summary>
        /// Gets a value indicating whether or not Error mode tracing is enabled.
        /// </summary>
        public bool IsErrorEnabled
        {
            get { return this.tracer.IsErrorEnabled; }
        }

        /// <summary>
        /// Gets a value indicating whether or not Warning mode tracing is enabled.
        /// </summary>
        public bool IsWarningEnabled
        {
            get { return this.tracer.IsWarnEnabled; }
        }

        /// <summary>
        /// Gets a value indicating whether or not Info mode tracing is enabled.
        /// </summary>
        public bool IsInfoEnabled
        {
            get { return this.tracer.IsInfoEnabled; }
        }

        /// <summary>
        /// Gets a value indicating whether or not Debug mode tracing is enabled.
        /// </summary>
        public bool IsDebugEnabled
        {
            get { return this.tracer.IsDebugEnabled; }
        }

        /// <summary>
        /// Gets a value indicating whether or not Verbose mode tracing is enabled.
        /// </summary>
        public bool IsVerboseEnabled
        {
            get { return this.tracer.Logger.IsEnabledFor(Level.Verbose); }
        }

        /// <summary>
        /// Gets or sets the logging level for this tracer.
        /// </summary>
        public string LoggingLevel
        {
            get
            {
                Hierarchy hier = LogManager.GetRepository() as Hierarchy;
                if (hier != null)
                {
                    // Reads the repository's root level, not this logger's own, so every Tracer
                    // reports the same value.
                    return hier.Root.Level.Name;
                }

                // Only reached if the default repository is not a log4net Hierarchy.
                throw new NullReferenceException();
            }

            set
            {
                if (value != null && _supportedLogLevels.Contains(value))
                {
                    Hierarchy hier = LogManager.GetRepository() as Hierarchy;
                    if (hier != null)
                    {
                        // Compares before applying so that setting the current level again does
                        // not rewrite the config file.
                        if (string.Compare(hier.Root.Level.Name, value) != 0)
                        {
                            // Changes the root level for the whole process, not just this tracer's
                            // logger.
                            hier.Root.Level = hier.LevelMap[value];
                            // Persists the new level so it survives a restart; the file watcher
                            // will also reload the config from that write.
                            UpdateTracerConfigurationFile(value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Write an Fatal trace.
        /// </summary>
        /// <param name="message">The message to write in the trace.</param>
        public void Fatal(string message)
        {
            this.Log(Level.Fatal, message, null);
        }

        /// <summary>
        /// Write an Fatal trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string</param>
        /// <param name="parameters">Parameters referenced in the format string</param>
        public void Fatal(string format, params object[] parameters)
        {
            // The params overloads treat a trailing Exception argument as the exception to log
            // rather than as a format argument.
            LogParmsWithPossibleException(Level.Fatal, format, parameters);
        }

        /// <summary>
        /// Write an Fatal trace.
        /// </summary>
        /// <param name="message">The message to write in the trace.</param>
        /// <param name="exception">An exception object that represents the exception that occurred.</param>
        public void Fatal(string message, Exception exception)
        {
            Log(Level.Fatal, message, exception);
        }

        /// <summary>
        /// Write an Critical trace.
        /// </summary>
        /// <param name="message">The message to write in the trace.</param>
        public void Critical(string message)
        {
            this.Log(Level.Critical, message, null);
        }

        /// <summary>
        /// Write an Critical trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string</param>
        /// <param name="parameters">Parameters referenced in the format string</param>
        public void Critical(string format, params object[] parameters)
        {
            LogParmsWithPossibleException(Level.Critical, format, parameters);
        }

        /// <summary>
        /// Write an Critical trace.
        /// </summary>
        /// <param name="message">The message to write in the trace.</param>
        /// <param name="exception">An exception object that represents the exception that occurred.</param>
        public void Critical(string message, Exception exception)
        {
            Log(Level.Critical, message, exception);
        }

        /// <summary>
        /// Write an Error trace.
        /// </summary>
        /// <param name="message">The message to write in the trace.</param>
        public void Error(string message)
        {
            this.Log(Level.Error, message, null);
        }

        /// <summary>
        /// Write an Error trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string</param>
        /// <param name="parameters">Parameters referenced in the format string</param>
        public void Error(string format, params object[] parameters)
        {
            LogParmsWithPossibleException(Level.Error, format, parameters);
        }

        /// <summary>
        /// Write an Error trace.
        /// </summary>
        /// <param name="message">The message to write in the trace.</param>
        /// <param name="exception">An exception object that represents the exception that occurred.</param>
        public void Error(string message, Exception exception)
        {
            this.Log(Level.Error, message, exception);
        }

        /// <summary>
        /// Write a Warning trace.
        /// </summary>
        /// <param name="message">The message to write in the trace.</param>
        public void Warning(string message)
        {
            Log(Level.Warn, message, null);
        }

        /// <summary>
        /// Write an Warning trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string</param>
        /// <param name="parameters">Parameters referenced in the format string</param>
        public void Warning(string format, params object[] parameters)
        {
            LogParmsWithPossibleException(Level.Warn, format, parameters);
        }

        /// <summary>
        /// Write a Warning trace.
        /// </summary>
        /// <param name="message">The message to write in the trace.</param>
        /// <param name="exception">An exception object that represents the exception that occurred.</param>
        public void Warning(string message, Exception exception)
        {
            this.Log(Level.Warn, message, exception);
        }

        /// <summary>
        /// Write an Info trace.
        /// </summary>
        /// <param name="message">The message to write in the trace.</param>
        public void Info(string message)
        {
            Log(Level.Info, message, null);
        }

        /// <summary>
        /// Write an Info trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string</param>
        /// <param name="parameters">Parameters referenced in the format string</param>
        public void Info(string format, params object[] parameters)
        {
            LogParmsWithPossibleException(Level.Info, format, parameters);
        }

        /// <summary>
        /// Write an Info trace.
        /// </summary>
        /// <param name="message">The message to write in the trace.</param>
        /// <param name="exception">An exception object that represents the exception that occurred.</param>
        public void Info(string message, Exception exception)
        {
            Log(Level.Info, message, exception);
        }

        /// <summary>
        /// Write a Debug trace.
        /// </summary>
        /// <param name="message">The message to write in the trace.</param>
        public void Debug(string message)
        {
            Log(Level.Debug, message, null);
        }

        /// <summary>
        /// Write a Debug trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string</param>
        /// <param name="parameters">Parameters referenced in the format string</param>
        public void Debug(string format, params object[] parameters)
        {
            LogParmsWithPossibleException(Level.Debug, format, parameters);
        }

        /// <summary>
        /// Write a Debug trace.
        /// </summary>
        /// <param name="message">The message to write in the trace.</param>
        /// <param name="exception">An exception object that represents the exception that occurred.</param>
        public void Debug(string message, Exception exception)
        {
            Log(Level.Debug, message, exception);
        }

        /// <summary>
        /// Write a Verbose trace.
        /// </summary>
        /// <param name="message">The message to write in the trace.</param>
        public void Verbose(string message)
        {
            Log(Level.Verbose, message, null);
        }

        /// <summary>
        /// Write a Verbose trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string</param>
        /// <param name="parameters">Parameters referenced in the format string</param>
        public void Verbose(string format, params object[] parameters)
        {
            LogParmsWithPossibleException(Level.Verbose, format, parameters);
        }

        /// <summary>
        /// Write a Verbose trace.
        /// </summary>
        /// <param name="message">The message to write in the trace.</param>
        /// <param name="exception">An exception object that represents the exception that occurred.</param>
        public void Verbose(string message, Exception exception)
        {
            Log(Level.Verbose, message, exception);
        }

        /// <summary>
        /// Write an Fatal trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string.</param>
        /// <param name="parm1">A parameter that is referenced in the format string.</param>
        /// <param name="err">An exception object that reprsents the exception that occurred.</param>
        public void Fatal(string format, object parm1, Exception err)
        {
            // These fixed-arity overloads take the exception as a separate argument, so it is
            // never consumed as a format value.
            this.LogParms(Level.Fatal, format, err, parm1);
        }

        /// <summary>
        /// Write an Fatal trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string.</param>
        /// <param name="parm1">A parameter that is referenced in the format string.</param>
        /// <param name="parm2">A parameter that is referenced in the format string.</param>
        /// <param name="err">An exception object that reprsents the exception that occurred.</param>
        public void Fatal(string format, object parm1, object parm2, Exception err)
        {
            this.LogParms(Level.Fatal, format, err, parm1, parm2);
        }

        /// <summary>
        /// Write an Fatal trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string.</param>
        /// <param name="parm1">A parameter that is referenced in the format string.</param>
        /// <param name="parm2">A parameter that is referenced in the format string.</param>
        /// <param name="parm3">A parameter that is referenced in the format string.</param>
        /// <param name="err">An exception object that reprsents the exception that occurred.</param>
        public void Fatal(string format, object parm1, object parm2, object parm3, Exception err)
        {
            this.LogParms(Level.Fatal, format, err, parm1, parm2, parm3);
        }

        /// <summary>
        /// Write an Fatal trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string.</param>
        /// <param name="parm1">A parameter that is referenced in the format string.</param>
        /// <param name="parm2">A parameter that is referenced in the format string.</param>
        /// <param name="parm3">A parameter that is referenced in the format string.</param>
        /// <param name="parm4">A parameter that is referenced in the format string.</param>
        /// <param name="err">An exception object that reprsents the exception that occurred.</param>
        public void Fatal(string format, object parm1, object parm2, object parm3, object parm4, Exception err)
        {
            this.LogParms(Level.Fatal, format, err, parm1, parm2, parm3, parm4);
        }

        /// <summary>
        /// Write an Fatal trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string.</param>
        /// <param name="parm1">A parameter that is referenced in the format string.</param>
        /// <param name="parm2">A parameter that is referenced in the format string.</param>
        /// <param name="parm3">A parameter that is referenced in the format string.</param>
        /// <param name="parm4">A parameter that is referenced in the format string.</param>
        /// <param name="parm5">A parameter that is referenced in the format string.</param>
        /// <param name="err">An exception object that reprsents the exception that occurred.</param>
        public void Fatal(string format, object parm1, object parm2, object parm3, object parm4, object parm5, Exception err)
        {
            this.LogParms(Level.Fatal, format, err, parm1, parm2, parm3, parm4, parm5);
        }

        /// <summary>
        /// Write an Critical trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string.</param>
        /// <param name="parm1">A parameter that is referenced in the format string.</param>
        /// <param name="err">An exception object that reprsents the exception that occurred.</param>
        public void Critical(string format, object parm1, Exception err)
        {
            this.LogParms(Level.Critical, format, err, parm1);
        }

        /// <summary>
        /// Write an Critical trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string.</param>
        /// <param name="parm1">A parameter that is referenced in the format string.</param>
        /// <param name="parm2">A parameter that is referenced in the format string.</param>
        /// <param name="err">An exception object that reprsents the exception that occurred.</param>
        public void Critical(string format, object parm1, object parm2, Exception err)
        {
            this.LogParms(Level.Critical, format, err, parm1, parm2);
        }

        /// <summary>
        /// Write an Critical trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string.</param>
        /// <param name="parm1">A parameter that is referenced in the format string.</param>
        /// <param name="parm2">A parameter that is referenced in the format string.</param>
        /// <param name="parm3">A parameter that is referenced in the format string.</param>
        /// <param name="err">An exception object that reprsents the exception that occurred.</param>
        public void Critical(string format, object parm1, object parm2, object parm3, Exception err)
        {
            this.LogParms(Level.Critical, format, err, parm1, parm2, parm3);
        }

        /// <summary>
        /// Write an Critical trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string.</param>
        /// <param name="parm1">A parameter that is referenced in the format string.</param>
        /// <param name="parm2">A parameter that is referenced in the format string.</param>
        /// <param name="parm3">A parameter that is referenced in the format string.</param>
        /// <param name="parm4">A parameter that is referenced in the format string.</param>
        /// <param name="err">An exception object that reprsents the exception that occurred.</param>
        public void Critical(string format, object parm1, object parm2, object parm3, object parm4, Exception err)
        {
            this.LogParms(Level.Critical, format, err, parm1, parm2, parm3, parm4);
        }

        /// <summary>
        /// Write an Critical trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string.</param>
        /// <param name="parm1">A parameter that is referenced in the format string.</param>
        /// <param name="parm2">A parameter that is referenced in the format string.</param>
        /// <param name="parm3">A parameter that is referenced in the format string.</param>
        /// <param name="parm4">A parameter that is referenced in the format string.</param>
        /// <param name="parm5">A parameter that is referenced in the format string.</param>
        /// <param name="err">An exception object that reprsents the exception that occurred.</param>
        public void Critical(string format, object parm1, object parm2, object parm3, object parm4, object parm5, Exception err)
        {
            this.LogParms(Level.Critical, format, err, parm1, parm2, parm3, parm4, parm5);
        }

        /// <summary>
        /// Write an Error trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string.</param>
        /// <param name="parm1">A parameter that is referenced in the format string.</param>
        /// <param name="err">An exception object that reprsents the exception that occurred.</param>
        public void Error(string format, object parm1, Exception err)
        {
            this.LogParms(Level.Error, format, err, parm1);
        }

        /// <summary>
        /// Write an Error trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string.</param>
        /// <param name="parm1">A parameter that is referenced in the format string.</param>
        /// <param name="parm2">A parameter that is referenced in the format string.</param>
        /// <param name="err">An exception object that reprsents the exception that occurred.</param>
        public void Error(string format, object parm1, object parm2, Exception err)
        {
            this.LogParms(Level.Error, format, err, parm1, parm2);
        }

        /// <summary>
        /// Write an Error trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string.</param>
        /// <param name="parm1">A parameter that is referenced in the format string.</param>
        /// <param name="parm2">A parameter that is referenced in the format string.</param>
        /// <param name="parm3">A parameter that is referenced in the format string.</param>
        /// <param name="err">An exception object that reprsents the exception that occurred.</param>
        public void Error(string format, object parm1, object parm2, object parm3, Exception err)
        {
            this.LogParms(Level.Error, format, err, parm1, parm2, parm3);
        }

        /// <summary>
        /// Write an Error trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string.</param>
        /// <param name="parm1">A parameter that is referenced in the format string.</param>
        /// <param name="parm2">A parameter that is referenced in the format string.</param>
        /// <param name="parm3">A parameter that is referenced in the format string.</param>
        /// <param name="parm4">A parameter that is referenced in the format string.</param>
        /// <param name="err">An exception object that reprsents the exception that occurred.</param>
        public void Error(string format, object parm1, object parm2, object parm3, object parm4, Exception err)
        {
            this.LogParms(Level.Error, format, err, parm1, parm2, parm3, parm4);
        }

        /// <summary>
        /// Write an Error trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string.</param>
        /// <param name="parm1">A parameter that is referenced in the format string.</param>
        /// <param name="parm2">A parameter that is referenced in the format string.</param>
        /// <param name="parm3">A parameter that is referenced in the format string.</param>
        /// <param name="parm4">A parameter that is referenced in the format string.</param>
        /// <param name="parm5">A parameter that is referenced in the format string.</param>
        /// <param name="err">An exception object that reprsents the exception that occurred.</param>
        public void Error(string format, object parm1, object parm2, object parm3, object parm4, object parm5, Exception err)
        {
            this.LogParms(Level.Error, format, err, parm1, parm2, parm3, parm4, parm5);
        }

        /// <summary>
        /// Write an Warning trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string.</param>
        /// <param name="parm1">A parameter that is referenced in the format string.</param>
        /// <param name="err">An exception object that reprsents the exception that occurred.</param>
        public void Warning(string format, object parm1, Exception err)
        {
            this.LogParms(Level.Warn, format, err, parm1);
        }

        /// <summary>
        /// Write an Warning trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string.</param>
        /// <param name="parm1">A parameter that is referenced in the format string.</param>
        /// <param name="parm2">A parameter that is referenced in the format string.</param>
        /// <param name="err">An exception object that reprsents the exception that occurred.</param>
        public void Warning(string format, object parm1, object parm2, Exception err)
        {
            this.LogParms(Level.Warn, format, err, parm1, parm2);
        }

        /// <summary>
        /// Write an Warning trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string.</param>
        /// <param name="parm1">A parameter that is referenced in the format string.</param>
        /// <param name="parm2">A parameter that is referenced in the format string.</param>
        /// <param name="parm3">A parameter that is referenced in the format string.</param>
        /// <param name="err">An exception object that reprsents the exception that occurred.</param>
        public void Warning(string format, object parm1, object parm2, object parm3, Exception err)
        {
            this.LogParms(Level.Warn, format, err, parm1, parm2, parm3);
        }

        /// <summary>
        /// Write an Warning trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string.</param>
        /// <param name="parm1">A parameter that is referenced in the format string.</param>
        /// <param name="parm2">A parameter that is referenced in the format string.</param>
        /// <param name="parm3">A parameter that is referenced in the format string.</param>
        /// <param name="parm4">A parameter that is referenced in the format string.</param>
        /// <param name="err">An exception object that reprsents the exception that occurred.</param>
        public void Warning(string format, object parm1, object parm2, object parm3, object parm4, Exception err)
        {
            this.LogParms(Level.Warn, format, err, parm1, parm2, parm3, parm4);
        }

        /// <summary>
        /// Write an Warning trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string.</param>
        /// <param name="parm1">A parameter that is referenced in the format string.</param>
        /// <param name="parm2">A parameter that is referenced in the format string.</param>
        /// <param name="parm3">A parameter that is referenced in the format string.</param>
        /// <param name="parm4">A parameter that is referenced in the format string.</param>
        /// <param name="parm5">A parameter that is referenced in the format string.</param>
        /// <param name="err">An exception object that reprsents the exception that occurred.</param>
        public void Warning(string format, object parm1, object parm2, object parm3, object parm4, object parm5, Exception err)
        {
            this.LogParms(Level.Warn, format, err, parm1, parm2, parm3, parm4, parm5);
        }

        /// <summary>
        /// Write an Info trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string.</param>
        /// <param name="parm1">A parameter that is referenced in the format string.</param>
        /// <param name="err">An exception object that reprsents the exception that occurred.</param>
        public void Info(string format, object parm1, Exception err)
        {
            this.LogParms(Level.Info, format, err, parm1);
        }

        /// <summary>
        /// Write an Info trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string.</param>
        /// <param name="parm1">A parameter that is referenced in the format string.</param>
        /// <param name="parm2">A parameter that is referenced in the format string.</param>
        /// <param name="err">An exception object that reprsents the exception that occurred.</param>
        public void Info(string format, object parm1, object parm2, Exception err)
        {
            this.LogParms(Level.Info, format, err, parm1, parm2);
        }

        /// <summary>
        /// Write an Info trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string.</param>
        /// <param name="parm1">A parameter that is referenced in the format string.</param>
        /// <param name="parm2">A parameter that is referenced in the format string.</param>
        /// <param name="parm3">A parameter that is referenced in the format string.</param>
        /// <param name="err">An exception object that reprsents the exception that occurred.</param>
        public void Info(string format, object parm1, object parm2, object parm3, Exception err)
        {
            this.LogParms(Level.Info, format, err, parm1, parm2, parm3);
        }

        /// <summary>
        /// Write an Info trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string.</param>
        /// <param name="parm1">A parameter that is referenced in the format string.</param>
        /// <param name="parm2">A parameter that is referenced in the format string.</param>
        /// <param name="parm3">A parameter that is referenced in the format string.</param>
        /// <param name="parm4">A parameter that is referenced in the format string.</param>
        /// <param name="err">An exception object that reprsents the exception that occurred.</param>
        public void Info(string format, object parm1, object parm2, object parm3, object parm4, Exception err)
        {
            this.LogParms(Level.Info, format, err, parm1, parm2, parm3, parm4);
        }

        /// <summary>
        /// Write an Info trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string.</param>
        /// <param name="parm1">A parameter that is referenced in the format string.</param>
        /// <param name="parm2">A parameter that is referenced in the format string.</param>
        /// <param name="parm3">A parameter that is referenced in the format string.</param>
        /// <param name="parm4">A parameter that is referenced in the format string.</param>
        /// <param name="parm5">A parameter that is referenced in the format string.</param>
        /// <param name="err">An exception object that reprsents the exception that occurred.</param>
        public void Info(string format, object parm1, object parm2, object parm3, object parm4, object parm5, Exception err)
        {
            this.LogParms(Level.Info, format, err, parm1, parm2, parm3, parm4, parm5);
        }

        /// <summary>
        /// Write an Debug trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string.</param>
        /// <param name="parm1">A parameter that is referenced in the format string.</param>
        /// <param name="err">An exception object that reprsents the exception that occurred.</param>
        public void Debug(string format, object parm1, Exception err)
        {
            this.LogParms(Level.Debug, format, err, parm1);
        }

        /// <summary>
        /// Write an Debug trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string.</param>
        /// <param name="parm1">A parameter that is referenced in the format string.</param>
        /// <param name="parm2">A parameter that is referenced in the format string.</param>
        /// <param name="err">An exception object that reprsents the exception that occurred.</param>
        public void Debug(string format, object parm1, object parm2, Exception err)
        {
            this.LogParms(Level.Debug, format, err, parm1, parm2);
        }

        /// <summary>
        /// Write an Debug trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string.</param>
        /// <param name="parm1">A parameter that is referenced in the format string.</param>
        /// <param name="parm2">A parameter that is referenced in the format string.</param>
        /// <param name="parm3">A parameter that is referenced in the format string.</param>
        /// <param name="err">An exception object that reprsents the exception that occurred.</param>
        public void Debug(string format, object parm1, object parm2, object parm3, Exception err)
        {
            this.LogParms(Level.Debug, format, err, parm1, parm2, parm3);
        }

        /// <summary>
        /// Write an Debug trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string.</param>
        /// <param name="parm1">A parameter that is referenced in the format string.</param>
        /// <param name="parm2">A parameter that is referenced in the format string.</param>
        /// <param name="parm3">A parameter that is referenced in the format string.</param>
        /// <param name="parm4">A parameter that is referenced in the format string.</param>
        /// <param name="err">An exception object that reprsents the exception that occurred.</param>
        public void Debug(string format, object parm1, object parm2, object parm3, object parm4, Exception err)
        {
            this.LogParms(Level.Debug, format, err, parm1, parm2, parm3, parm4);
        }

        /// <summary>
        /// Write an Debug trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string.</param>
        /// <param name="parm1">A parameter that is referenced in the format string.</param>
        /// <param name="parm2">A parameter that is referenced in the format string.</param>
        /// <param name="parm3">A parameter that is referenced in the format string.</param>
        /// <param name="parm4">A parameter that is referenced in the format string.</param>
        /// <param name="parm5">A parameter that is referenced in the format string.</param>
        /// <param name="err">An exception object that reprsents the exception that occurred.</param>
        public void Debug(string format, object parm1, object parm2, object parm3, object parm4, object parm5, Exception err)
        {
            this.LogParms(Level.Debug, format, err, parm1, parm2, parm3, parm4, parm5);
        }

        /// <summary>
        /// Write an Verbose trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string.</param>
        /// <param name="parm1">A parameter that is referenced in the format string.</param>
        /// <param name="err">An exception object that reprsents the exception that occurred.</param>
        public void Verbose(string format, object parm1, Exception err)
        {
            this.LogParms(Level.Verbose, format, err, parm1);
        }

        /// <summary>
        /// Write an Verbose trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string.</param>
        /// <param name="parm1">A parameter that is referenced in the format string.</param>
        /// <param name="parm2">A parameter that is referenced in the format string.</param>
        /// <param name="err">An exception object that reprsents the exception that occurred.</param>
        public void Verbose(string format, object parm1, object parm2, Exception err)
        {
            this.LogParms(Level.Verbose, format, err, parm1, parm2);
        }

        /// <summary>
        /// Write an Verbose trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string.</param>
        /// <param name="parm1">A parameter that is referenced in the format string.</param>
        /// <param name="parm2">A parameter that is referenced in the format string.</param>
        /// <param name="parm3">A parameter that is referenced in the format string.</param>
        /// <param name="err">An exception object that reprsents the exception that occurred.</param>
        public void Verbose(string format, object parm1, object parm2, object parm3, Exception err)
        {
            this.LogParms(Level.Verbose, format, err, parm1, parm2, parm3);
        }

        /// <summary>
        /// Write an Verbose trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string.</param>
        /// <param name="parm1">A parameter that is referenced in the format string.</param>
        /// <param name="parm2">A parameter that is referenced in the format string.</param>
        /// <param name="parm3">A parameter that is referenced in the format string.</param>
        /// <param name="parm4">A parameter that is referenced in the format string.</param>
        /// <param name="err">An exception object that reprsents the exception that occurred.</param>
        public void Verbose(string format, object parm1, object parm2, object parm3, object parm4, Exception err)
        {
            this.LogParms(Level.Verbose, format, err, parm1, parm2, parm3, parm4);
        }

        /// <summary>
        /// Write an Verbose trace.
        /// </summary>
        /// <param name="format">The message to write in the trace.  Can be a String.format string.</param>
        /// <param name="parm1">A parameter that is referenced in the format string.</param>
        /// <param name="parm2">A parameter that is referenced in the format string.</param>
        /// <param name="parm3">A parameter that is referenced in the format string.</param>
        /// <param name="parm4">A parameter that is referenced in the format string.</param>
        /// <param name="parm5">A parameter that is referenced in the format string.</param>
        /// <param name="err">An exception object that reprsents the exception that occurred.</param>
        public void Verbose(string format, object parm1, object parm2, object parm3, object parm4, object parm5, Exception err)
        {
            this.LogParms(Level.Verbose, format, err, parm1, parm2, parm3, parm4, parm5);
        }

        /// <summary>
        /// Writes a trace that may have a variable number of parameters.
        /// </summary>
        /// <param name="level">The level of tracing to log the trace to.</param>
        /// <param name="format">The format string.</param>
        /// <param name="parameters">Parameters referenced in the format string.</param>
        private void LogParmsWithPossibleException(Level level, string format, params object[] parameters)
        {
            // A null or empty argument array logs the format string as is, without calling
            // string.Format, so braces in it stay literal.
            if (parameters == null)
            {
                Log(level, format, null);
                return;
            }

            int parmCount = parameters.Length;
            if (parmCount == 0)
            {
                Log(level, format, null);
                return;
            }

            int max = parmCount - 1;
            // Only the last argument is examined; an Exception anywhere else is formatted as an
            // ordinary value.
            Exception exception = parameters[max] as Exception;
            if (exception == null)
            {
                LogParms(level, format, null, parameters);
                return;
            }

            // Keeps the array length unchanged so a placeholder such as {2} that pointed at the
            // exception still resolves, now to the fixed text below instead of the exception's
            // ToString.
            object[] localParams = new object[parmCount];
            for (int i = 0; i < max; i++)
            {
                localParams[i] = parameters[i];
            }

            localParams[max] = "(See exception object)";

            // localParams always has at least one element at this point, so this branch is never
            // taken.
            if (localParams.Length == 0)
            {
                Log(level, format, exception);
                return;
            }

            LogParms(level, format, exception, localParams);
        }

        /// <summary>
        /// Writes a trace that may have a variable number of parameters.
        /// </summary>
        /// <param name="level">The level of tracing to log the trace to.</param>
        /// <param name="format">The format string.</param>
        /// <param name="exception">An exception that was the cause of this trace.</param>
        /// <param name="parameters">Parameters referenced in the format string.</param>
        private void LogParms(Level level, string format, Exception exception, params object[] parameters)
        {
            if (format == null)
            {
                try
                {
                    // Throwing and catching here leaves a breakpointable first-chance exception at
                    // the point where a null format arrives; the trace itself is written with
                    // "<null>".
                    throw new NullReferenceException();
                }
                catch (NullReferenceException)
                {
                    format = "<null>";
                }
            }

            object traceMessage = format;
            if (parameters != null)
            {
                try
                {
                    // Formats with the invariant culture so numbers and dates look the same in
                    // logs regardless of the machine's locale.
                    using (TemporaryCulture tempCulture = new TemporaryCulture(CultureInfo.InvariantCulture))
                    {
                        traceMessage = string.Format(format, parameters);
                    }
                }
                catch (Exception)
                {
                    traceMessage = format;
                }
            }

            Log(level, traceMessage, exception);
        }

        /// <summary>
        /// Writes a trace.
        /// </summary>
        /// <param name="level">The level of tracing to write the trace to.</param>
        /// <param name="traceMessage">The message to write in the trace.</param>
        /// <param name="exception">An Exception that is the reason for this trace.</param>
        private void Log(Level level, object traceMessage, Exception exception)
        {
            if (traceMessage == null)
            {
                try
                {
                    throw new NullReferenceException();
                }
                catch (NullReferenceException)
                {
                    // Just eat it since we're just (possibly creating) an exception
                    // for a stack trace.
                    traceMessage = "<null>";
                }
            }

            // The null first argument is the caller-stack boundary type passed to log4net.
            this.tracer.Logger.Log(null, level, traceMessage, exception);
        }

        /// <summary>
        /// This returns the domain, or entry point name and
        /// discards anything after the period
        /// </summary>
        /// <returns>The friendly name</returns>
        internal static string GetFriendlyName()
        {
            string domain = AppDomain.CurrentDomain.FriendlyName;

            // When the domain name is an existing file path, only its base name is used.
            if (File.Exists(domain))
            {
                domain = Path.GetFileNameWithoutExtension(domain);
            }

            // VSTO Code decorates domain names with special
            // prefixes; we should just remove these so we
            // don't use them to file a config file and tracing file
            domain = domain.Replace("domain-", String.Empty);

            // Keeps only the text before the first dot, e.g. "Scanner.Service.exe" becomes
            // "Scanner".
            if (domain.IndexOf('.') != -1)
            {
                domain = domain.Substring(0, domain.IndexOf('.'));
            }

            // Falls back to the process name when the domain name is a generic default or could
            // not be used as a file name.
            if (domain.StartsWith("DefaultDomain", StringComparison.InvariantCultureIgnoreCase) ||
                domain.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
            {
                domain = Process.GetCurrentProcess().ProcessName;
            }

            return domain;
        }

        /// <summary>
        /// This method update the tracer config file.
        /// </summary>
        /// <param name="level">the logging level</param>
        private static void UpdateTracerConfigurationFile(string level)
        {
            string friendlyName = GetFriendlyName();
            string suffix = ".tracing";
            string defaultConfigFile = Path.Combine(DirectoryFinder.GetDynamicConfigDirectory(), friendlyName + suffix + ".config");
            // Does nothing if the config file is absent. Errors from Load or Save are not caught
            // here and propagate to the LoggingLevel setter.
            if (File.Exists(defaultConfigFile))
            {
                XmlDocument xmlConfig = new XmlDocument();
                xmlConfig.Load(defaultConfigFile);
                // Assumes the level element's first attribute is value, as in the template.
                xmlConfig.SelectSingleNode("/configuration/log4net/root/level").Attributes[0].Value = level;
                xmlConfig.Save(defaultConfigFile);
            }
        }
    }
}
