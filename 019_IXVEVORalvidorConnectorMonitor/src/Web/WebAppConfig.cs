using IXVEVO.Ralvidor.Common.DependencyInjection;

namespace IXVEVO.Ralvidor.Connector.Monitor.Web
{
    internal class WebAppConfig : IWebAppConfig
    {
        /// <summary>
        /// Holds the dependency injection container for the web application.
        /// </summary>
        public IContainer Container { get; set; }
    }
}
