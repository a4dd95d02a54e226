namespace IXVEVO.Ralvidor.Connector.Monitor.Upgrade
{
    public class MonitorTaskServiceFactory : IMonitorTaskServiceFactory
    {
        /// <summary>
        /// Returns a new instance on every call. The caller owns it and disposes it.
        /// </summary>
        public IMonitorTaskService Create()
        {
            return new MonitorTaskService();
        }
    }
}
