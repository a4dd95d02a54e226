/*
 * Runs a connector service's lifetime. ServiceStart has a container-resolution helper set up the
 * container's modules, keeps the proxy data, the task that yields the background tasks and the
 * module list, and sends a startup notification through the resolved connector. ServiceStop sends
 * a shutdown notification, stops each module on its own task, waits up to ten seconds for those
 * and the background tasks, then disposes the modules, the helper and the container, and last the
 * shared event router. Until ServiceStart succeeds, the fields stay null and ServiceStop has
 * nothing to stop.
 */
#region Using Directives

using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.DependencyInjection;
using IXVEVO.Ralvidor.Connector.Base;
using IXVEVO.Ralvidor.Connector.Ext.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
#endregion

namespace IXVEVO.Ralvidor.Connector.Ext
{
    public class ExtServiceExtension : IDisposable
    {
        #region Fields

        /// <summary>
        /// One tracer is shared by every instance.
        /// </summary>
        private static readonly ITracer tracer = InstrumentationFactory.CreateTracer(typeof(ExtServiceExtension));
        private IContainer container;
        private IEnumerable<IConnectorModule> modules;
        private Task<List<Task>> runningTask;
        private IContainerResolution containerResolution;
        private IConnector connector;

        #endregion

        #region Properties
        public ICloudProxyData Data { get; private set; }

        /// <summary>
        /// Built lazily on first read, so a derived class can assign its own before ServiceStart.
        /// Dispose clears it, so a later read builds a new one.
        /// </summary>
        protected IContainerResolution CR
        {
            get
            {
                if (containerResolution == null)
                {
                    containerResolution = new ContainerResolution();
                }

                return containerResolution;
            }

            set
            {
                containerResolution = value;
            }
        }

        #endregion

        #region Constructors

        public ExtServiceExtension()
            : this(null)
        {
        }

        protected ExtServiceExtension(IContainer container)
        {
            // Whether passed in or created here, the container is disposed by Dispose(true).
            this.container = container ?? new ExtendedContainer();
        }

        public void ServiceStart(string[] args)
        {
            try
            {
                // Any failure from here on is handled by the catch below, which keeps only the
                // fields already assigned.
                var resolveData = CR.ResolveContainerModules(args, container);
                Data = resolveData.CPData;
                runningTask = resolveData.RunningTask;
                connector = container.Resolve<IConnector>();
                connector?.StartupNotification();
                // Modules are assigned last, so if resolving the connector or its startup
                // notification throws, modules stays null and ServiceStop neither stops nor
                // disposes them.
                modules = resolveData.Modules;
            }
            catch (Exception e)
            {
                tracer.CriticalMsg("Exception in OnStart().", e);

                // Startup failures are swallowed when the responder and the requestor resolve, so the
                // service keeps running with Data, modules and runningTask possibly null; ServiceStop
                // tolerates each of those being null.
                IWorkResultResponder responder = null;
                IConnectorModule module = null;

                try
                {
                    responder = container.Resolve<IWorkResultResponder>();
                    if (responder == null)
                    {
                        throw new ArgumentNullException("responder");
                    }
                    module = container.Resolve<WorkRequestor>();
                    if (module == null)
                    {
                        throw new ArgumentNullException("requestor");
                    }
                    tracer.WarningMsg("Able to attempt communication with JAM. JAMC will continue to run but may not perform all of its functions.");
                }
                catch (Exception)
                {
                    tracer.WarningMsg("Could not resolve responder or requestor. JAMC will shut down since we cannot communicate with JAM.");
                    // The bare rethrow raises the resolution failure caught here, not the original
                    // startup exception.
                    throw;
                }
            }
        }

        public void ServiceStop()
        {
            tracer.InfoMsg("Stopping");
            // Result blocks until the background task list exists. The module stop tasks below are
            // added to that same list.
            List<Task> tasks = runningTask?.Result ?? new List<Task>();
            
            connector?.ShutdownNotification();

            foreach (IConnectorModule module in modules ?? new List<IConnectorModule>())
            {
                try
                {
                    tracer.InfoMsg("Stopping {0} module", null, module.GetType().Name);
                    // Stop runs on a thread-pool task, so modules stop concurrently. An exception
                    // from Stop ends up in that task, not in this catch, and shows only when the
                    // tasks are awaited.
                    tasks.Add(Task.Run(() => module.Stop()));
                }
                catch (Exception e)
                {
                    tracer.ErrorMsg("Exception thrown while stopping connector module: {0}", e, module.GetType().Name);
                }
            }

            Task allRunningTask = Task.WhenAll(tasks);
            // If every task has already finished, the wait and its log message are skipped.
            if (!allRunningTask.IsCompleted)
            {
                try
                {
                    tracer.InfoMsg("Waiting for all modules to stop... This will exit after 10 seconds if not stopped.");
                    // A timeout just returns false and shutdown goes on. A faulted task makes Wait
                    // throw an AggregateException, which is logged below.
                    allRunningTask.Wait(TimeSpan.FromSeconds(10));
                }
                catch (Exception er)
                {
                    tracer.WarningMsg("Exception waiting for modules to stop", er);
                }
            }
            tracer.InfoMsg("All modules stopped");

            tracer.InfoMsg("Disposing");
            // Disposal runs after the wait whether or not every task has finished.
            Dispose(true);

            tracer.InfoMsg("Shutting down LocalEventRouter");
            // The event router is shut down only after the modules and the container are disposed.
            ConnectorContext.DisposeEventRouter();

            tracer.InfoMsg("Stopped");
        }

        #endregion

        #region IDisposable Implementation

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing false nothing is released. Each field is nulled after disposal, so a
        /// second Dispose(true) only writes the trace line.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            tracer.DebugMsg("CloudProxyServiceExtension Dispose()");

            if (disposing)
            {
                if (modules != null)
                {
                    // These modules were stopped in ServiceStop first, when that was the path that
                    // led here.
                    foreach (IConnectorModule module in modules)
                    {
                        module.Dispose();
                    }

                    modules = null;
                }

                if (containerResolution != null)
                {
                    containerResolution.Dispose();
                    containerResolution = null;
                }

                if (container != null)
                {
                    container.Dispose();
                    container = null;
                }
            }
        }

        #endregion
    }
}
