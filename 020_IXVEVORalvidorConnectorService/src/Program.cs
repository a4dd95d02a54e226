using System.ServiceProcess;

namespace IXVEVO.Ralvidor.Connector.Service
{
    /// <summary>
    /// Hands the single CloudProxyService to the SCM (or to mono-service); Run blocks until the service stops.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase.Run(new ServiceBase[] { new CloudProxyService() });
        }
    }
}
