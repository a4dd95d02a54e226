/*
 * Registers a named task that runs a file with an argument after a delay, deletes tasks by name,
 * and is disposable.
 */
using System;

namespace IXVEVO.Ralvidor.Connector.Monitor.Upgrade
{
    public interface IMonitorTaskService : IDisposable
    {
        bool Register(string taskName, string filePath, string commandLineArgument, TimeSpan delay);

        bool Delete(string taskName);
    }
}
