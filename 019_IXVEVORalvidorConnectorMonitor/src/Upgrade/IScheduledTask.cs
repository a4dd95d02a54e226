/*
 * Creates a named task that runs a file with an argument after a delay, and cleans a task out of
 * the scheduler by name.
 */
using System;

namespace IXVEVO.Ralvidor.Connector.Monitor.Upgrade
{
    public interface IScheduledTask
    {
        bool Create(string taskName, string filePath, string commandLineArgument, TimeSpan delay);

        CleanTaskSchedulerResponse CleanTaskScheduler(string taskName);
    }
}
