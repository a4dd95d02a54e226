using Microsoft.Win32.TaskScheduler;
using System;
using System.Diagnostics.CodeAnalysis;

namespace IXVEVO.Ralvidor.Connector.Monitor.Upgrade
{
    /// <summary>
    /// Defines task service to create and delete the scheduled task.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class MonitorTaskService : IMonitorTaskService, IDisposable
    {
        #region Fields
        
        /// <summary>
        /// The task service instance.
        /// </summary>
        private TaskService taskService;

        #endregion
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MonitorTaskService" /> class.
        /// </summary>
        public MonitorTaskService()
        {
            this.taskService = new TaskService();
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Registers the scheduled task.
        /// </summary>
        /// <param name="taskName">Name of the scheduled task.</param>
        /// <param name="filePath">Path of the current assembly.</param>
        /// <param name="commandLineArgument">The switch for the current assembly. For e.g. to write log.</param>
        /// <param name="delay">The time from now after which the task fires.</param>
        /// <returns>Returns true on success else false.</returns>
        public bool Register(string taskName, string filePath, string commandLineArgument, TimeSpan delay)
        {   
            bool Result = false;
            // Find the task, if it exists, delete it.
            if (this.taskService.GetTask(taskName) != null)
            {
                // Registering with TaskCreation.Create fails when a task of this name already
                // exists, so any earlier task is removed first. A failure here is not caught and
                // reaches the caller.
                this.taskService.RootFolder.DeleteTask(taskName, true);
            }
            var task = this.NewTask(filePath, commandLineArgument, delay);
            // A null definition means validation failed or the scheduler is version 1.0. The old
            // task has already been deleted at this point, so nothing replaces it and the method
            // returns false.
            if (task != null)
            {
                // The task runs as the built-in system account with no password, which the
                // ServiceAccount logon type allows.
                var registerTask = this.taskService.RootFolder.RegisterTaskDefinition(taskName,
                                                                                    task,
                                                                                    TaskCreation.Create,
                                                                                    @"NT AUTHORITY\SYSTEM",
                                                                                    null,
                                                                                    TaskLogonType.ServiceAccount,
                                                                                    null);
                if (registerTask != null)
                {
                    Result = true;
                }
            }
            return Result;
        }
        
        /// <summary>
        /// Deletes the scheduled task.
        /// </summary>
        /// <param name="taskName">Name of the scheduled task.</param>
        /// <returns>Returns true on success else false.</returns>
        public bool Delete(string taskName)
        {
            // Find the task, if it exists, delete it.
            if (this.taskService.GetTask(taskName) != null)
            {
                // Delete errors are swallowed, so false means either the task was absent or
                // deleting it failed.
                try
                {
                    this.taskService.RootFolder.DeleteTask(taskName, true);
                    return true;
                }
                catch
                {
                }
            }
            return false;
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Creates the new task.
        /// </summary>
        /// <param name="filePath">Path of the current assembly.</param>
        /// <param name="commandLineArgument">The switch for the current assembly. For e.g. to write log.</param>
        /// <param name="delay">The time from now after which the task fires.</param>
        /// <returns>Returns the newly created task.</returns>
        private TaskDefinition NewTask(string filePath, string commandLineArgument, TimeSpan delay)
        {
            var task = taskService.NewTask();

            // Set task information
            task.RegistrationInfo.Description = @"IXVEVO JetAdvantage Management Connector Upgrade Task";
            // These settings let the task start and keep running on battery power.
            task.Settings.DisallowStartIfOnBatteries = false;
            task.Settings.StopIfGoingOnBatteries = false;
            
            // Create a trigger that will fire after the given delay from current time.
            using (var trigger = new TimeTrigger())
            {
                // This uses local time. For example, a delay of five minutes at 10:00 gives a
                // start of 10:05, and a zero delay gives the moment of registration.
                trigger.StartBoundary = DateTime.Now + delay;
                trigger.Enabled = true;

                // Add trigger to the task.
                task.Triggers.Add(trigger);                
            }
            
            // Create an action that will launch the given file.
            using (var execAction = new ExecAction())
            {                
                execAction.Path = filePath;
                execAction.Arguments = commandLineArgument;

                // Add action to the task.
                task.Actions.Add(execAction);                
            }
            
            // Set role to run the task.
            try
            {
                // RunLevel exists only in Task Scheduler 2.0. On 1.0 it throws
                // NotV1SupportedException, so the method returns null.
                task.Principal.RunLevel = TaskRunLevel.Highest;
                // Passing false makes Validate report problems as a false result instead of
                // throwing.
                var isValidated = task.Validate(false);
                if (isValidated)
                {
                    return task;
                }
                else
                {
                    return null;
                }                
            }
            catch (NotV1SupportedException)
            {
                task.Dispose();
                return null;
            }            
        }

        #endregion
        #region IDispose

        /// <summary>
        /// Dispose the resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose the resources.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing && (this.taskService != null))
            {
                this.taskService.Dispose();
                // Setting the field to null makes a second Dispose call do nothing. Register and
                // Delete must not be called after disposal.
                this.taskService = null;
            }
        }

        #endregion
    }
}
