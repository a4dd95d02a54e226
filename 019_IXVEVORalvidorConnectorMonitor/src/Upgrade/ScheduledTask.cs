using IXVEVO.Ralvidor.Common.Diagnostic;
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace IXVEVO.Ralvidor.Connector.Monitor.Upgrade
{
    /// <summary>
    /// Creates and removes the Windows scheduled task used to run the connector upgrade.
    /// </summary>
    public class ScheduledTask : IScheduledTask
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(ScheduledTask));
        private readonly IMonitorTaskServiceFactory itsMonitorTaskServiceFactory;
        private readonly ITaskSchedulerCleaner taskSchedulerCleaner;

        public ScheduledTask(IMonitorTaskServiceFactory monitorTaskServiceFactory, ITaskSchedulerCleaner cleaner)
        {
            itsMonitorTaskServiceFactory = monitorTaskServiceFactory;
            taskSchedulerCleaner = cleaner;
        }

        /// <summary>
        /// Returns false instead of throwing on any failure. Failures are only traced.
        /// </summary>
        public bool Create(string taskName, string filePath, string commandLineArgument, TimeSpan delay)
        {
            var taskStatus = false;
            try
            {
                using (var monitorTaskService = itsMonitorTaskServiceFactory.Create())
                {
                    Tracer.InfoMsg("Creating a scheduled task with name/path [{0}] for checking the IXVEVO JetAdvantage Management Connector upgrade.", taskName);
                    Tracer.InfoMsg("The executable responsible for updating is [{0}], with command line [{1}]", filePath, commandLineArgument);
                    taskStatus = monitorTaskService.Register(taskName, filePath, commandLineArgument, delay);

                    if (taskStatus)
                    {
                        Tracer.InfoMsg("Scheduled task created successfully");
                    }
                    else
                    {
                        Tracer.ErrorMsg("Could not create Scheduled task.");
                    }
                }
            }
            catch (COMException exc)
            {
                // Only this message is traced. Any other COMException is caught with no trace and
                // yields false.
                if (exc.Message.Contains("Cannot create a file when that file already exists."))
                    Tracer.ErrorMsg("Task scheduler correupted.");
            }
            catch (Exception exc)
            {
                Tracer.ErrorMsg("Exception thrown while creating the scheduled task: {0}", exc);
            }

            return taskStatus;
        }

        /// <summary>
        /// Removes the task's TaskCache registry entries directly. On success Result stays null; it
        /// is set only when the lookup or a deletion fails.
        /// </summary>
        public CleanTaskSchedulerResponse CleanTaskScheduler(string taskName)
        {
            string REGISTRY_PATH = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Schedule\TaskCache\";
            // Path.Combine joins these registry paths with backslashes, which is the separator
            // registry key names use.
            string TASK_PATH = Path.Combine(REGISTRY_PATH, @"Tree\IXVEVO\JAMC\");
            string[] subkeys = new string[] { "Plain", "Logon", "Boot" };
            var response = new CleanTaskSchedulerResponse();

            // Check for null taskName
            if (string.IsNullOrEmpty(taskName))
            {
                response.Result = "Task name is null or empty.";
                Tracer.InfoMsg(response.Result);
                return response;
            }

            // Retrieve the Id (GUID) for the specified task
            string taskId = "";
            string specialTaskPath = Path.Combine(TASK_PATH, taskName);
            Tracer.InfoMsg("Attempting to retrieve task id.");

            try
            {
                // An empty string means the Tree key does not exist. Null means the key exists but
                // has no Id value.
                taskId = taskSchedulerCleaner.RetrieveLocalMachineRegistryTaskGuid(specialTaskPath);

                if (!string.IsNullOrEmpty(taskId))
                {
                    Tracer.InfoMsg("Task GUID: {0}", taskId);
                }
                else
                {
                    if (taskId == null)
                    {
                        response.Result = "Failed to retrieve task GUID.";
                        Tracer.InfoMsg(response.Result);
                    }
                    else
                    {
                        response.Result = "Task at " + specialTaskPath + " does not exist.";
                        Tracer.InfoMsg("Task at {0} does not exist.", specialTaskPath);
                    }
                    return response;
                }
            }
            catch (Exception exception)
            {
                Tracer.InfoMsg("Failed to retrieve task GUID.", exception);
                response.Result = "Failed to retrieve task GUID." + exception.Message;
                return response;
            }

            // Delete Registry entries for task
            Tracer.InfoMsg("Deleting Registry entries for task.");
            try
            {
                // Delete Plain, Logon, and Boot keys for the task
                foreach (var subkey in subkeys)
                {
                    var currentPath = Path.Combine(REGISTRY_PATH, subkey);
                    Tracer.InfoMsg("Attempting to delete key at: {0}\\{1}", currentPath, taskId);
                    taskSchedulerCleaner.DeleteLocalMachineRegistryTask(currentPath, taskId);
                }
                // Delete the Tree Key for the task
                Tracer.InfoMsg("Attempting to delete key at: {0}\\{1}", TASK_PATH, taskName);
                taskSchedulerCleaner.DeleteLocalMachineRegistryTask(TASK_PATH, taskName);
            }
            catch (Exception exception)
            {
                // The first failure stops the remaining deletions.
                Tracer.InfoMsg("Failed to delete ConnectorUpgrade keys from registry.", exception);
                response.Result = "Failed to delete ConnectorUpgrade keys from registry." + exception.Message;
                return response;
            }

            return response;
        }
    }

    public class CleanTaskSchedulerResponse
    {
        public string Result { get; set; }
    }
}
