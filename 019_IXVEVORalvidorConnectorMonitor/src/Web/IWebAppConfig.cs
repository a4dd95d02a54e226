/*
 * Holds a settable IContainer for web app configuration.
 */
using IXVEVO.Ralvidor.Common.DependencyInjection;

namespace IXVEVO.Ralvidor.Connector.Monitor.Web
{
    public interface IWebAppConfig
    {
        IContainer Container { get; set; }
    }
}
