/*
 * Registers the upgrade scheduling services: the task-service factory, scheduler, scheduled task
 * and task-scheduler cleaner. Each is transient because no lifetime manager is supplied.
 */
namespace IXVEVO.Ralvidor.Connector.Monitor.DependencyInjection.UnityContainerExtensions
{
    using Unity;
    using Unity.Extension;
    using Upgrade;

    public class UpgradeContainerExtension : UnityContainerExtension
    {
        protected override void Initialize()
        {
            Container.RegisterType<IMonitorTaskServiceFactory, MonitorTaskServiceFactory>()
                .RegisterType<IUpgradeScheduler, UpgradeScheduler>()
                .RegisterType<IScheduledTask, ScheduledTask>()
                .RegisterType<ITaskSchedulerCleaner, TaskSchedulerCleaner>();
        }
    }
}
