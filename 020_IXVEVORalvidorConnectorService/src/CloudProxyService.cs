/*
 * Runs the connector as a system service, logging through log4net. The constructor configures
 * log4net once per process, and the static tracer that every TraceMessage call relies on is set
 * there. OnStart runs the extension's startup on a background task and returns at once. After ten
 * seconds it stops the service if that task has faulted. OnStop stops the extension and, under
 * Docker only, copies the log and app config files to the dynamic config directory. startupTask
 * and serviceExtension are shared between OnStart, WaitOnStartup and OnStop.
 */
using log4net;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Ext;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Connector.Service
{
    public class CloudProxyService : ServiceBase
    {
        /// <summary>
        /// Static, so only the first instance configures logging; TraceMessage dereferences it
        /// without a null check.
        /// </summary>
        private static ILog tracer;
        /// <summary>
        /// Names relative to the application base directory, copied by PersistConfig when the
        /// service stops.
        /// </summary>
        private readonly List<string> LogConfigFiles = new List<string>() { "EapLogConfig.xml", "IXVEVO.Ralvidor.Connector.Service.exe.config" };
        private ExtServiceExtension serviceExtension;
        private Task startupTask;
        private IContainer components;

        public CloudProxyService()
        {
            InitializeLogging();
            InitializeComponent();
        }

        private static void InitializeLogging()
        {
            if (tracer == null)
            {
                // The global properties must be set before Configure so that the XML configuration
                // can resolve them when it builds its appenders.
                log4net.GlobalContext.Properties["DynamicTracingPath"] =
                   DirectoryFinder.GetDynamicTracingDirectory(null);
                log4net.GlobalContext.Properties["DynamicAuditPath"] =
                    DirectoryFinder.GetDynamicAuditDirectory(null);
                log4net.GlobalContext.Properties["DynamicCachePath"] = DirectoryFinder.GetDynamicCacheDirectory(null);
                log4net.GlobalContext.Properties["DirectorySeparatorChar"] = Path.DirectorySeparatorChar;
                log4net.Config.XmlConfigurator.Configure();

                tracer = LogManager.GetLogger("IXVEVO.Ralvidor.Connector.Service");
            }
        }

        /// <summary>
        /// Needs OnStart to have assigned startupTask first. Returns false and logs each inner
        /// exception if startup faulted.
        /// </summary>
        protected bool WaitOnStartup()
        {
            try
            {
                startupTask.Wait();
            }
            catch (AggregateException ex)
            {
                foreach (var e in ex.InnerExceptions)
                {
                    TraceMessage(log4net.Core.Level.Error, "Error in Startup", e);
                }
                return false;
            }
            return true;
        }

       protected override async void OnStart(string[] args)
        {
            TraceMessage(log4net.Core.Level.Info, "CloudProxyService.OnStart()", null);
            // On Mono only, raises the thread pool limits, logging the available counts before and
            // after.
            if (OSPlatform.IsMono())
            {
                int WorkerThreads, ioThreads;
                ThreadPool.GetAvailableThreads(out WorkerThreads, out ioThreads);
                tracer.Info(string.Format("StackDump: Before workerThreads={0}, ioThreads: {1}", WorkerThreads, ioThreads));
                ThreadPool.SetMaxThreads(32760, 1000);
                ThreadPool.GetAvailableThreads(out WorkerThreads, out ioThreads);
                tracer.Info(string.Format("StackDump: After workerThreads={0}, ioThreads: {1}", WorkerThreads, ioThreads));
            }
            var outpath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // A service_debug.txt file beside the executable prompts for a debugger before startup
            // begins.
            if (outpath != null && (new FileInfo(Path.Combine(outpath, "service_debug.txt"))).Exists)
            {
                Debugger.Launch();
            }
            // start service in async manner to avoid startup
            // issues managing system
#pragma warning disable 4014
            this.startupTask = Task.Run(() =>
            {
                // Created outside the try, so a constructor exception still faults the task but is
                // not logged as Critical here.
                this.serviceExtension = new ExtServiceExtension();
                try
                {
                    this.serviceExtension.ServiceStart(args);
                }
                catch (Exception ex)
                {
                    TraceMessage(log4net.Core.Level.Critical, "There was an error starting JAMC that we could not recover from.", ex);
                    // Rethrowing leaves the task faulted, which is what the IsFaulted check and
                    // WaitOnStartup detect.
                    throw;
                }
                TraceMessage(log4net.Core.Level.Info, "CloudProxyService is started.", null);
            });
#pragma warning restore 4014
            // WAIT FOR 10 seconds for startup to complete.
            await Task.Delay(10000);
            // Only a fault within the first ten seconds stops the service; a startup that is still
            // running or fails later is not checked again.
            if (this.startupTask.IsFaulted)
            {
                TraceMessage(log4net.Core.Level.Error, "Startup failed; stopping the service.", this.startupTask.Exception);
                this.Stop();
            }
        }

        protected override void OnStop()
        {
            TraceMessage(log4net.Core.Level.Info, "CloudProxyService.OnStop()", null);
            try
            {
                // Null-conditional because a stop can arrive before the background task has
                // created the extension.
                this.serviceExtension?.ServiceStop();
                // If ServiceStop did not throw here, we are good to go.
                PersistConfig(this.LogConfigFiles);
                TraceMessage(log4net.Core.Level.Info, "Stopped", null);
            }
            catch (Exception)
            {
                TraceMessage(log4net.Core.Level.Info, "Service did not stop within timeout of 10 sec", null);
            }
        }

        private static void TraceMessage(log4net.Core.Level level, string nonLocalizedText, Exception exception)
        {
            // Messages are dropped unless the underlying logger is a hierarchy Logger; the type
            // argument marks the call boundary for location info.
            var innerLogger = tracer.Logger as log4net.Repository.Hierarchy.Logger;
            if (innerLogger != null)
            {
                tracer.Logger.Log(typeof(CloudProxyService), level, nonLocalizedText, exception);
            }
        }

        private static void PersistConfig(List<string> configFiles)
        {
            // Outside Docker this method does nothing.
            if (OSPlatform.IsDocker())
            {
                foreach (var file in configFiles)
                {
                    var sourcePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
                    var destPath = Path.Combine(DirectoryFinder.GetDynamicConfigDirectory(null), file);
                    try
                    {
                        TraceMessage(log4net.Core.Level.Info, $"PersistConfig:  Copying {sourcePath} to {destPath}", null);
                        // Overwrites any existing copy; if one file fails, a warning is logged and
                        // the loop goes on to the next.
                        File.Copy(sourcePath, destPath, true);
                    }
                    catch (Exception ex)
                    {
                        TraceMessage(log4net.Core.Level.Warn, $"PersistConfig:  Unable to copy {sourcePath} to {destPath}", ex);
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Only an explicit Dispose releases the container, and only if one was assigned.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            // 
            // CloudProxyService
            // 
            this.CanShutdown = true;
            this.ServiceName = "IXVEVO Jetadmin cloud connector";
        }
    }
}
