/*
 * Runs the connector monitor as a Windows service. The constructor builds a dependency container,
 * configures log4net from services in it, sets the service name and resolves the monitor web app,
 * in that order, because logging and the web app both resolve from the container. OnStart starts
 * the web app, OnStop and OnShutdown stop it, and Dispose releases the container. Logging goes
 * through one static logger shared by every instance.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using IXVEVO.Ralvidor.Common.DependencyInjection;
using IXVEVO.Ralvidor.Connector.Monitor.DependencyInjection;
using IXVEVO.Ralvidor.Connector.Monitor.File;
using IXVEVO.Ralvidor.Connector.Monitor.Web;
using log4net;
using log4net.Core;
using log4net.Repository.Hierarchy;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.Monitor
{
    public class MonitorService : ServiceBase
    {
        /// <summary>
        /// The order matters: the container must exist before logging and the monitor resolve from
        /// it, and logging is set up before anything that could log.
        /// </summary>
        public MonitorService(IMonitorContainerFactory containerFactory)
        {
            InitializeContainer(containerFactory);
            InitializeLogging();
            InitializeComponent();
            InitializeMonitor();
        }

        void InitializeLogging()
        {
            // ConnectorTracer is static, so only the first instance configures log4net; later
            // instances skip this method.
            if (ConnectorTracer != null) return;

            itsEnvironment = itsContainer.Resolve<IEnvironment>();
            itsPathWrapper = itsContainer.Resolve<IPath>();
            // These global properties are set before Configure runs, so the XML configuration can
            // refer to them when it is read, for example to place trace files under the local
            // application data folder.
            GlobalContext.Properties["DynamicTracingPath"] = itsPathWrapper.Combine(itsEnvironment.GetLocalApplicationDataFolder(), "IXVEVO", "JamcMonitor");
            GlobalContext.Properties["DirectorySeparatorChar"] = itsPathWrapper.DirectorySeparatorChar;
            // Configure with no arguments reads the log4net section of the application's
            // configuration file.
            log4net.Config.XmlConfigurator.Configure();
            ConnectorTracer = LogManager.GetLogger("IXVEVO.Ralvidor.Connector.Monitor.Service");
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                // If a file named service_debug.txt sits beside the executing assembly, a debugger
                // is launched before monitoring starts, so startup can be stepped through.
                var dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                if (dir != null) {
                    var debugFile = new FileInfo(Path.Combine(dir, "service_debug.txt"));
                    if (debugFile.Exists)
                    {
                        Debugger.Launch();
                    }
                }

                monitor.Start();
                InfoMessage("Started monitoring.");
            }
            catch(Exception e)
            {
                ErrorMessage("Error starting the monitor service.  Error message=" + e.Message);
                // The exception is rethrown after logging so that the service start fails and the
                // service control manager sees it.
                throw;
            }
        }

        protected override void OnStop()
        {
            // OnStop and OnShutdown both stop the monitor, so a stop that runs after an earlier
            // stop must be harmless to it.
            monitor.Stop();
            InfoMessage("Stopped monitoring.");
        }

        protected override void OnShutdown()
        {
            monitor.Stop();
            InfoMessage("Service shutting down.");
        }

        /// <summary>
        /// ServiceName must match the name that ProjectInstaller registers, or the service control
        /// manager will not associate this service with the installed entry.
        /// </summary>
        void InitializeComponent()
        {
            ServiceName = "HPJamcMonitor";
        }

        void InitializeContainer(IMonitorContainerFactory containerFactory)
        {
            itsContainer = containerFactory.CreateMonitorContainer();
            // Default modules are added before anything resolves, so registrations are complete
            // when logging and the monitor ask for services.
            itsContainer.AddDefaultModules();
        }

        void InitializeMonitor()
        {
            // The container is placed on the web app configuration before the monitor is resolved;
            // the web app reads that Container when it builds its dependency resolver.
            itsContainer.Resolve<IWebAppConfig>().Container = itsContainer;
            monitor = itsContainer.Resolve<IJamcMonitorWebApp>();
        }

        protected override void Dispose(bool disposing)
        {
            // The container is disposed once and then nulled, so a second Dispose call does not
            // dispose it again.
            if (disposing && (itsContainer != null))
            {
                itsContainer.Dispose();
                itsContainer = null;
            }
            base.Dispose(disposing);
        }

		static void TraceMessage(Level level, string nonLocalizedText, Exception exception)
		{			
			// Logging is done only when the wrapped logger is a log4net hierarchy Logger;
			// otherwise the message is dropped.
			Logger log = ConnectorTracer.Logger as Logger;
			if(log != null)
				ConnectorTracer.Logger.Log(typeof(MonitorService), level, nonLocalizedText, exception);
		}

		static void InfoMessage(string nonLocalizedText)
		{
			TraceMessage(Level.Info, nonLocalizedText, null);
        }
        
		static void ErrorMessage(string nonLocalizedText)
		{
			TraceMessage(Level.Error, nonLocalizedText, null);
		}

        #region Private Instance Variables

        IJamcMonitorWebApp monitor;
        IContainer itsContainer;
        IEnvironment itsEnvironment;
        IPath itsPathWrapper;
        /// <summary>
        /// Static, so it is shared across instances and is the flag InitializeLogging checks.
        /// </summary>
        static ILog ConnectorTracer;

        #endregion Private Instance Variables
    }
}
