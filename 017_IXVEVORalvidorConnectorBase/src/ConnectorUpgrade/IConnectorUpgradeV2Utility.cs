/*
 * Declares the asynchronous steps of a connector upgrade: starting it from a request, downloading
 * an installer to disk from a source string, and cleaning scheduled tasks.
 */
namespace IXVEVO.Ralvidor.Connector.Base.ConnectorUpgrade
{
    using Newtonsoft.Json;
    using System.Threading.Tasks;

    public interface IConnectorUpgradeV2Utility
    {
        Task<bool> StartConnectorUpgradeAsync(Common.Api.Proxy.ConnectorUpgradeV2Request request);

        Task<string> DownloadInstallerToDiskAsync(string source);

        Task CleanTaskSchedulerAsync(Common.Api.Proxy.ConnectorUpgradeV2Request request);      
    }
}
