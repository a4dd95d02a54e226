using System.ServiceProcess;

namespace IXVEVO.NordaVo.ManagementConsole.ClientService
{
    /// <summary>
    /// Main class for client service ,internally calls other service classes.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[]
            {
                new NordaVoClientService()
            };
            // Run blocks until the service stops. The service is constructed first, so a failed
            // initialization stops it from ever registering.
            ServiceBase.Run(ServicesToRun);
        }
    }
}
