/*
 * Creates an IMonitorTaskService, which is IDisposable.
 */
namespace IXVEVO.Ralvidor.Connector.Monitor.Upgrade
{
    public interface IMonitorTaskServiceFactory
    {
        IMonitorTaskService Create();
    }
}
