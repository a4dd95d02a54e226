using System;
using System.ServiceProcess;

namespace IXVEVO.Ralvidor.Connector.Monitor.Web
{
    /// <summary>
    /// A wrapper class for the <see cref="ServiceController"/> 
    /// </summary>
    public class ServiceControllerWrapper : IServiceControllerWrapper, IDisposable
    {
        // <value>The inner ServiceController</value>
        private ServiceController controller;

        /// <summary> ctor to construct an instance with all relevant refs </summary>
        public ServiceControllerWrapper()
        {
            controller = new ServiceController("IXVEVO JetAdvantage Management Connector");
        }

        /// <summary>
        /// Issue a restart of the service.
        /// </summary>
        public void RestartService()
        {
            // Only a running service is stopped; any other state goes straight to the wait below.
            controller.Refresh();
            if (controller.Status.Equals(ServiceControllerStatus.Running))
            {
                controller.Stop();
            }
            // Also waits out a stop already in progress. There is no timeout, so this blocks until
            // Stopped is reached.
            controller.WaitForStatus(ServiceControllerStatus.Stopped);
            controller.Start();            
        }

        /// <summary>
        /// Dispose (this)
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing">When true, dispose of pending wrapped service controller.</param>
        private void Dispose(bool disposing)
        {
            if (disposing && controller != null)
            {
                controller.Dispose();
                // Cleared so that a second Dispose call does nothing.
                controller = null;
            }
        }
    }
}
