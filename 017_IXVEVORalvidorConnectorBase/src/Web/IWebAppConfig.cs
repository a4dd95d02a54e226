/*
 * Holds web app settings: a settable container, read-only base URLs, a connector GUID and a hashed
 * API key.
 */
namespace IXVEVO.Ralvidor.Connector.Base.Web
{
    using System.Collections.Generic;

    public interface IWebAppConfig
    {
        Common.DependencyInjection.IContainer Container { get; set; }

        IEnumerable<string> BaseUrls { get; }

        string ConnectorGuid { get; }

        string HashedApiKey { get; }
    }
}
