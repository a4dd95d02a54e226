/*
 * Provides one process-wide scheduler object, created on first access to SchedulerInstance under a
 * lock. The constructor builds the task checker, a heartbeat, and the everyday and weekly
 * schedulers, in that order. Each of these wires its own notification subscriptions, and some
 * start timers while being constructed. Only the everyday scheduler is exposed.
 */
using System;
using System.Security.Principal;
using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;
namespace IXVEVO.NordaVo.ManagementConsole.Client.Scheduler
{
    /// <summary>
    /// singleton
    /// </summary>
    public sealed class Scheduler
    {
        #region Variable

        // Syncroot Object
        static readonly object syncRootSchedulerInstance = new object();

        /// <summary>
        /// Declared volatile so that a thread skipping the lock sees the reference only once the
        /// object it points to is fully constructed.
        /// </summary>
        private static volatile Scheduler instance;
        // Held here: its ReStartScheduler subscription is weak, and a TASKCHECK or heartbeat tick restarts it.
        private TaskChecker taskChecker;
        private EverydayScheduler everydayscheduler;
        private WeeklyScheduler weeklyscheduler;

        #endregion

        #region Constructor
        private Scheduler()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, $"Begin::Scheduler::Scheduler()");
                taskChecker = new TaskChecker();
                
                // The heartbeat starts its timer inside its own constructor, so its first tick
                // comes one configured interval after this line.
                Heartbeat heartbeat = new Heartbeat();

                everydayscheduler = new EverydayScheduler();
                weeklyscheduler = new WeeklyScheduler();

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, $"End::Scheduler::Scheduler()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"Error::Scheduler::Scheduler():Scheduler Constructor:" + ex.Message);
                // A failure in any of the four constructions goes to the shared handler under the
                // LogAndComponentRethrow policy.
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LogAndComponentRethrow);
            }
        }
        #endregion

        /// <summary>
        /// This is Singelton class property used for get access to perticular model class instance
        /// </summary>
        public static Scheduler SchedulerInstance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRootSchedulerInstance)
                    {
                        // Checked again inside the lock because a thread that waited while another
                        // created the instance must reuse it. Building a second scheduler would
                        // subscribe handlers and start timers a second time.
                        if (instance == null)
                        {
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Confidential, $"Creating Scheduler Manager Instance");
                            instance = new Scheduler();
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Confidential, $"Created Scheduler Manager Instance");
                        }
                    }
                }
                return instance; 
            }
        }

        /// <summary>
        /// Everyday scheduler instance
        /// </summary>
        public EverydayScheduler EverydaySchedulerInstance {
            // Returns the object made in the constructor, so every caller gets the same everyday
            // scheduler.
            get { return everydayscheduler; }
        }

        /// <summary>
        /// Checks whether the current Windows identity belongs to the built-in Administrators role.
        /// Under UAC, a process that is not elevated reports false even for an administrator
        /// account.
        /// </summary>
        private bool IsUserAdministrator()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, $"Begin::Scheduler:IsUserAdministrator()");
                bool isAdmin;
                try
                {
                    WindowsIdentity user = WindowsIdentity.GetCurrent();
                    var principal = new WindowsPrincipal(user);
                    isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, $"End::Scheduler:IsUserAdministrator()");
                }
                catch (UnauthorizedAccessException ex)
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"Error::Scheduler:IsUserAdministrator():UnauthorizedAccessException:" + ex.Message);
                    // A failure to read the identity is logged and treated as not administrator,
                    // so the method returns false instead of throwing.
                    isAdmin = false;
                }
                catch (Exception)
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"Error::Scheduler:IsUserAdministrator()");
                    isAdmin = false;
                }
                return isAdmin;
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"Error::Scheduler:IsUserAdministrator():" + ex.Message);
                throw;
            }
        }
    }
}
