/*
 * Reads a task GUID from a local machine registry path and deletes a named task under a path.
 */
namespace IXVEVO.Ralvidor.Connector.Monitor.Upgrade
{
    public interface ITaskSchedulerCleaner
    {
        string RetrieveLocalMachineRegistryTaskGuid(string path);

        void DeleteLocalMachineRegistryTask(string path, string taskName);
    }
}
