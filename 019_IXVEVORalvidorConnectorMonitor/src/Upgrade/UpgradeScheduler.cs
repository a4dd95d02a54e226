using IXVEVO.Ralvidor.Connector.Monitor.Web;
using System;

namespace IXVEVO.Ralvidor.Connector.Monitor.Upgrade
{
    internal class UpgradeScheduler : IUpgradeScheduler
    {
        /// <summary>
        /// Creation uses the full task folder path. Cleaning uses the bare name, which
        /// CleanTaskScheduler appends to the Tree\IXVEVO\JAMC registry key, so both must refer to
        /// the same task.
        /// </summary>
        private const string taskPath = @"\IXVEVO\JAMC\ConnectorUpgrade";
        private const string taskName = "ConnectorUpgrade";
        private readonly IScheduledTask itsScheduledTask;

        public UpgradeScheduler(IScheduledTask scheduledTask)
        {
            itsScheduledTask = scheduledTask;
        }

        public bool SchedulerUpgrade(ScheduledUpgradeRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request", "Required argument is null");
            }

            // Delay is in seconds. For example, Delay = 90 becomes a 1 min 30 s TimeSpan.
            return itsScheduledTask.Create(taskPath, request.InstallerLocation, request.InstallerArguments, TimeSpan.FromSeconds(request.Delay));
        }

        public CleanTaskSchedulerResponse CleanScheduler()
        {
            return itsScheduledTask.CleanTaskScheduler(taskName);
        }
    }
}
