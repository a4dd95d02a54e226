using System.ServiceProcess;

namespace IXVEVO.NordaVo.MC.ExecuterService
{
    /// <summary>
    /// Main class for the executer service.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase.Run(new ServiceBase[] { new ExecuterService() });
        }
    }
}
