/*
 * Holds Web API settings: a settable container, plus read-only UDP and Web API ports as strings.
 */
namespace IXVEVO.Ralvidor.Connector.Base.Web.External
{
    public interface IWebApiConfig
    {
        Common.DependencyInjection.IContainer Container { get; set; }

        string UdpPort { get;  }

        string WebApiPort { get; }
    }
}
