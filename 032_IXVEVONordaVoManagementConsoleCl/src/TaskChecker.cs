/*
 * Runs a timer that, while the program is registered, periodically publishes a contract-menu
 * refresh and starts the change-management timer, with the firing times read from the server
 * configuration. The constructor creates the timer and loads the schedule, then subscribes to
 * restart notifications so that a changed configuration can be reloaded into the same timer. The
 * schedule has two modes: recurring weekly times when the change window is off, or one dated event
 * when it is on. Exceptions inside the setup methods are logged and rethrown, so construction
 * failures are logged once more and then handled by the constructor's notify policy.
 */
using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;
using IXVEVO.NordaVo.ManagementConsole.Client.ConfigManager;
using Schedule;
using System;
using System.Threading.Tasks;
using IXVEVO.NordaVo.ManagementConsole.Client.NotificationManager;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoad;
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Scheduler
{
    /// <summary>
    /// This class does the job of scheduling tasks. Once server config is read TaskChecker initializes and creates Schedules for tasks.
    /// Tasks are defined in the server config.
    /// Once Created TaskChecker Initializes and Registers callbacks For the Events defined.
    /// Once the event is raised (according to the Time specified in the server config), Publishes Event Message
    /// </summary>
    class TaskChecker : IDisposable
    {
        /// <summary>
        /// Created once in InitializeTaskChecker and reused by every restart, which only replaces
        /// its jobs.
        /// </summary>
        private ScheduleTimer schedulerTimer = null;
        /// <summary>
        /// Started again on each timer firing while the program is registered.
        /// </summary>
        private ChangeManagementSchedule changeManagementSchedule;
        #region Constructor
        /// <summary>
        /// Constructor for TaskChecker Class
        /// </summary>
        public TaskChecker()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::TaskChecker:TaskChecker()");
                InitializeTaskChecker();
                changeManagementSchedule = new ChangeManagementSchedule();
                // Unsubscribing first keeps this handler from being registered twice for the same
                // notification.
                NotificationManager.NotificationManager.NotificationManagerInstance.Unsubscribe<StringValuePayload>(RestartScheduler);
                // The filter passes only ReStartScheduler payloads, and the handler runs on a
                // background thread; in Prism, false means the subscription holds only a weak
                // reference to this handler.
                NotificationManager.NotificationManager.NotificationManagerInstance.Subscribe<StringValuePayload>(RestartScheduler,
                            Microsoft.Practices.Prism.Events.ThreadOption.BackgroundThread, false, (i => i.StringPayloadEnum == StringValuePayloadEnum.ReStartScheduler));
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::TaskChecker:TaskChecker()");
            }
            catch (Exception ex)
            {
                // Any setup failure, including a rethrown one from the timer setup, ends up here,
                // so the constructor itself does not throw.
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::TaskChecker:TaskChecker Constructor" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.Notify);
            }
        }
        #endregion
        #region IDisposable
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The class has no finalizer, so disposing is true only when it is called from Dispose().
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                schedulerTimer.Dispose();
            }
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// Initializes the Scheduler and sets the schedulers based on the server config.
        /// </summary>
        private void TaskSchedulerTimer()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::TaskChecker:TaskSchedulerTimer()");
                if (schedulerTimer != null)
                {
                    // Stopping and clearing the jobs makes a restart replace the earlier schedule
                    // instead of adding to it.
                    schedulerTimer.Stop();
                    schedulerTimer.ClearJobs();
                }
                // When the change window is off, each configured day becomes a recurring weekly
                // event; if no days are configured, the timer starts with no events.
                if (!ConfigurationManager.ConfigurationManagerInstance.ServerConfig.IsChangewindowOn)
                {
                    if (ConfigurationManager.ConfigurationManagerInstance.ServerConfig.Scheduler.DaySchedules.Count > 0)
                    {
                        foreach (ConfigManager.ServerConfig.TaskScheduler.DaySchedule dayschedule in ConfigurationManager.ConfigurationManagerInstance.ServerConfig.Scheduler.DaySchedules)
                        {

                            int dayId = dayschedule.DayId;
                            string dayName = dayschedule.DayName;
                            string time = dayschedule.Time;
                            // For example, DayId 3 and Time "10:30" give the interval string
                            // "3,10:30", which is passed to the scheduler's "Weekly" format.
                            string IntervalString = dayId.ToString() + "," + time;
                            schedulerTimer.AddEvent(new ScheduledTime("Weekly", IntervalString));
                        }
                    }
                }
                else if (ConfigurationManager.ConfigurationManagerInstance.ServerConfig.IsChangewindowOn)
                {
                    int day = ConfigurationManager.ConfigurationManagerInstance.ServerConfig.Scheduler.StartScheduleDateTime.StartScheduleDate;
                    string starttime = ConfigurationManager.ConfigurationManagerInstance.ServerConfig.Scheduler.StartScheduleDateTime.StartScheduleTime;
                    int hour = 0;
                    int minute = 0;
                    // StartScheduleTime must have the form hours:minutes. For example, "14:05"
                    // gives hour 14 and minute 5. A value without a colon, or with non-numeric
                    // parts, throws, and the exception is rethrown below.
                    string[] input = starttime.Split(':');
                    foreach (string start in input)
                    {
                        hour = Convert.ToInt16(input[0]);
                        minute = Convert.ToInt16(input[1]);
                    }
                    int month = ConfigurationManager.ConfigurationManagerInstance.ServerConfig.Scheduler.StartScheduleDateTime.StartScheduleMonth;
                    int year = ConfigurationManager.ConfigurationManagerInstance.ServerConfig.Scheduler.StartScheduleDateTime.StartScheduleYear;
                    // DateTime throws ArgumentOutOfRangeException if the configured year, month,
                    // day, hour or minute is out of range.
                    schedulerTimer.AddEvent(new SingleEvent(new DateTime(year, month, day, hour, minute, 0, 0)));
                }
                // The timer is started again after jobs are reloaded on every path, because it was
                // stopped above.
                schedulerTimer.Start();
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::TaskChecker:TaskSchedulerTimer()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::TaskChecker:TaskSchedulerTimer():" + ex.Message);
                // The exception is rethrown so that the caller's catch block decides how to report
                // it.
                throw;
            }
        }

        /// <summary>
        /// Initialize schedule Timer
        /// </summary>
        private void InitializeTaskChecker()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::TaskChecker:InitializeTaskChecker");
                // The handler is attached before the schedule is loaded, so the timer has it
                // before it is started.
                schedulerTimer = new ScheduleTimer();
                schedulerTimer.Elapsed += new ScheduledEventHandler(SchedulerTimer_Elapsed);
                TaskSchedulerTimer();
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::TaskChecker:InitializeTaskChecker");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::TaskChecker:InitializeTaskChecker:" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Publishes the menu refresh event when the Schedule Timer fires and starts the change management timer.
        /// </summary>
        /// <param name="ob"></param>
        /// <param name="arg"></param>
        private void SchedulerTimer_Elapsed(object ob, ScheduledEventArgs arg)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::TaskChecker:SchedulerTimer_Elapsed(object ob, ScheduledEventArgs arg)");
                // Nothing is published unless the registry field "Registered" is "Y" after
                // trimming; if the read throws, the catch below logs the error and notifies.
                if (RegistryClass.RegClassInstance.GetRegistryFieldValue("Registered").Trim() == "Y")
                {
                    var controller = Controller.Controller.ControllerInstance;
                    StringValuePayload timeIntervalValuePayLoad = new StringValuePayload();
                    // The payload carries no value; its enum alone tells subscribers to refresh
                    // the contract menu.
                    timeIntervalValuePayLoad.StringPayloadEnum = StringValuePayloadEnum.RefreshContractMenu;
                    timeIntervalValuePayLoad.StringValue = string.Empty;
                    NotificationManager.NotificationManager.NotificationManagerInstance.Publish<StringValuePayload>(timeIntervalValuePayLoad);
                    // Each qualifying firing starts the change-management timer after the refresh
                    // has been published.
                    changeManagementSchedule.InitializeChangeManagementTimer(null);
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::TaskChecker:SchedulerTimer_Elapsed(object ob, ScheduledEventArgs arg)");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::TaskChecker:SchedulerTimer_Elapsed(object ob, ScheduledEventArgs arg):Starting SchedulerTimer_Elapsed:" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.Notify);
            }
        }

        #endregion

        /// <summary>
        /// Restarts the scheduler when user changes frequency of schedules
        /// </summary>
        /// <param name="schedulerPayload"></param>
        private void RestartScheduler(StringValuePayload schedulerPayload)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::TaskChecker:RestartScheduler(StringValuePayload schedulerPayload):Starting Scheduler");
                // The server configuration is read again at this point, so settings changed after
                // construction take effect.
                TaskSchedulerTimer();
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::TaskChecker:RestartScheduler(StringValuePayload schedulerPayload):Starting Scheduler");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::TaskChecker:RestartScheduler(StringValuePayload schedulerPayload):" + ex.Message);
                // The error is logged, then rethrown to the notification thread that delivered the
                // restart request.
                throw;
            }
        }
    }
}
