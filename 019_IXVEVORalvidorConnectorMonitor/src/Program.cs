/*
 * Builds the container factory, hands it to one MonitorService, and passes that service to
 * ServiceBase.Run, which blocks while the service runs.
 */
using System.ServiceProcess;
using IXVEVO.Ralvidor.Connector.Monitor.DependencyInjection;

namespace IXVEVO.Ralvidor.Connector.Monitor
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;

            var containerFactory = new MonitorContainerFactory();
            ServicesToRun = new ServiceBase[] { new MonitorService(containerFactory) };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
