/*
 * Runs a weekly log cleanup on a ScheduleTimer from the Schedule library. The constructor
 * subscribes InitializeWeeklyScheduler to WeeklyScheduler notifications and
 * KillEveryMonthScheduler to KillMonthlyScheduler notifications. It also reads the retention
 * period and file extensions from app settings and, on a registered install, builds the timer at
 * once. InitializeWeeklyScheduler replaces the timer, TaskSchedulerTimer loads the "Weekly" event
 * from the WeeklyScheduleTime setting, and the kill handler only stops the timer. When the event
 * fires, ClearLogs removes old files from the tracing, audit and Logs directories.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using Schedule;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoad;
using IXVEVO.NordaVo.ManagementConsole.Client.NotificationManager;
using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;
using Microsoft.Practices.Prism.Events;
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
namespace IXVEVO.NordaVo.ManagementConsole.Client.Scheduler
{
    public sealed class WeeklyScheduler
    {
        #region Variable

        private static object syncRootWeeklySchedulerInstance = new object();

        private ScheduleTimer weeklychedulerTimer;
        /// <summary>
        /// Read once when the type is initialised and upper-cased, so the "CONFIG" suffix test in
        /// ClearLogs matches whatever case the setting uses. It is null when the setting is absent.
        /// </summary>
        private static string jamxmlFileDirectory = ConfigurationManager.AppSettings["JAMConfigFilePath"]?.ToUpper();

        /// <summary>
        /// Stays null when LogsFileExtensions is missing or empty and is then passed on as null.
        /// Entries are split on commas only, so "log, txt" yields "log" and " txt", leading space
        /// included.
        /// </summary>
        string[] logFilesExtensions;
        /// <summary>
        /// Defaults to three months, which is kept when NoOfMonthsToClearLogs is absent or empty. A
        /// non-numeric value makes int.TryParse set this to 0, which puts the cutoff at the current
        /// time.
        /// </summary>
        private int noOfMonthsToClearLogs = 3;

        #endregion

        #region Constructor
        public WeeklyScheduler()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, $"Begin::WeeklyScheduler::WeeklyScheduler()");
                //********Subscribe to WeeklyScheduler
                NotificationManager.NotificationManager.NotificationManagerInstance.Unsubscribe<StringValuePayload>(InitializeWeeklyScheduler);
                // Each handler is unsubscribed before being subscribed so a repeated construction
                // does not register it twice. Each predicate admits only its own enum value.
                NotificationManager.NotificationManager.NotificationManagerInstance.Subscribe<StringValuePayload>(InitializeWeeklyScheduler, ThreadOption.BackgroundThread, false, i => i.StringPayloadEnum == StringValuePayloadEnum.WeeklyScheduler);
                //********Subscribe to KillWeeklyScheduler
                NotificationManager.NotificationManager.NotificationManagerInstance.Unsubscribe<StringValuePayload>(KillEveryMonthScheduler);
                NotificationManager.NotificationManager.NotificationManagerInstance.Subscribe<StringValuePayload>(KillEveryMonthScheduler, ThreadOption.BackgroundThread, false, i => i.StringPayloadEnum == StringValuePayloadEnum.KillMonthlyScheduler);

                string daystoClearLogs = ConfigurationManager.AppSettings["NoOfMonthsToClearLogs"];
                if (!string.IsNullOrEmpty(daystoClearLogs))
                {
                    int.TryParse(daystoClearLogs, out noOfMonthsToClearLogs);
                }

                string logFilesExc = ConfigurationManager.AppSettings["LogsFileExtensions"];
                if (!string.IsNullOrEmpty(logFilesExc))
                {
                    logFilesExtensions = logFilesExc.Split(',');
                }

                // Only an exact "Y" after trimming builds the timer now; an unregistered install
                // waits for a WeeklyScheduler notification. Null is passed because the payload is
                // never read.
                if (RegistryClass.RegClassInstance.GetRegistryFieldValue("Registered").Trim() == "Y")
                {
                    InitializeWeeklyScheduler(null);
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, $"End::WeeklyScheduler::WeeklyScheduler()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"Error::EveryMonthScheduler::EverydayScheduler():EverydayScheduler Constructor:" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LogAndComponentRethrow);
            }
        }
        #endregion

        #region task scheduler timer
        /// <summary>
        /// Precondition: weeklychedulerTimer is non-null, because InitializeWeeklyScheduler assigns
        /// a new timer just before calling this.
        /// </summary>
        private void TaskSchedulerTimer()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, $"Begin::WeeklyScheduler:TaskSchedulerTimer()");
                if (weeklychedulerTimer != null)
                {
                    weeklychedulerTimer.Stop();
                    weeklychedulerTimer.ClearJobs();
                }

                // Read on every call, so a rebuild picks up the current value. When the setting is
                // missing or empty, the timer is left stopped with no jobs until a later rebuild.
                string WeeklyScheduleTime = ConfigurationManager.AppSettings["WeeklyScheduleTime"]?.ToUpper();
                if (!string.IsNullOrEmpty(WeeklyScheduleTime))
                {
                    weeklychedulerTimer.AddEvent(new ScheduledTime("Weekly", WeeklyScheduleTime));
                    weeklychedulerTimer.Start();
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, $"End::WeeklyScheduler:TaskSchedulerTimer()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"Error::WeeklyScheduler:TaskSchedulerTimer():" + ex.Message);
                throw;
            }
        }
        #endregion

        #region Event Start
        private void InitializeWeeklyScheduler(StringValuePayload everyMonthchedulerPayload)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, $"Begin::WeeklyScheduler:InitializeWeeklyScheduler(StringValuePayload everyMonthchedulerPayload)");
                if (weeklychedulerTimer != null)
                {
                    weeklychedulerTimer.Stop();
                    weeklychedulerTimer.ClearJobs();
                    // The old timer is stopped, cleared and detached before being replaced, so it
                    // cannot fire ClearLogs alongside the new one. Removing it with a new delegate
                    // works because delegates compare equal by target and method.
                    weeklychedulerTimer.Elapsed -= new ScheduledEventHandler(WeeklySchedulerTimer_Elapsed);
                }
                weeklychedulerTimer = new ScheduleTimer();
                weeklychedulerTimer.Elapsed += new ScheduledEventHandler(WeeklySchedulerTimer_Elapsed);
                TaskSchedulerTimer();
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, $"End::WeeklyScheduler:InitializeWeeklyScheduler(StringValuePayload everyMonthchedulerPayload)");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"Error::WeeklyScheduler:InitializeWeeklyScheduler(StringValuePayload everydayschedulerPayload):" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Handles KillMonthlyScheduler by stopping the timer and dropping its jobs, while keeping
        /// the object and its Elapsed handler. A later WeeklyScheduler notification rebuilds it.
        /// Before the first build the timer is null and nothing happens.
        /// </summary>
        private void KillEveryMonthScheduler(StringValuePayload killweeklychedulerPayload)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, $"Begin::WeeklyScheduler:KillEveryMonthScheduler(StringValuePayload killeveryMonthchedulerPayload)");
                if (weeklychedulerTimer != null)
                {
                    weeklychedulerTimer.Stop();
                    weeklychedulerTimer.ClearJobs();
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, $"End::WeeklyScheduler:KillEveryMonthScheduler(StringValuePayload killeveryMonthchedulerPayload)");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"Error::WeeklyScheduler:KillEveryMonthScheduler(StringValuePayload killeveryMonthchedulerPayload):" + ex.Message);
                throw;
            }
        }
        #endregion

        #region Callback
        private void WeeklySchedulerTimer_Elapsed(object ob, ScheduledEventArgs arg)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, $"Begin::WeeklyScheduler:WeeklySchedulerTimer_Elapsed(object ob, ScheduledEventArgs arg)");
                // Each firing of the "Weekly" event runs one cleanup pass.
                ClearLogs();
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, $"End::WeeklyScheduler:WeeklySchedulerTimer_Elapsed(object ob, ScheduledEventArgs arg)");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"Error::WeeklyScheduler:EveryMonthchedulerTimer_Elapsed(object ob, ScheduledEventArgs arg):Starting SchedulerTimer_Elapsed:" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LogAndComponentRethrow);
            }
        }
        #endregion

        private void ClearLogs()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Confidential, $"Begin::WeeklyScheduler:ClearLogs()");
                List<string> lstLogFilesDirectory = new List<string>();
                if (!string.IsNullOrEmpty(jamxmlFileDirectory))
                {
                    // Example: "C:\App\Config" becomes "C:\APP\CONFIG", and removing the six
                    // suffix characters leaves "C:\APP\". That gives "C:\APP\tracing" and
                    // "C:\APP\audit". A trailing separator, as in "C:\App\Config\", fails the
                    // suffix test and adds neither directory.
                    string suffix = "CONFIG";
                    if (jamxmlFileDirectory.EndsWith(suffix))
                    {
                        string directory = jamxmlFileDirectory.Remove(jamxmlFileDirectory.Length - suffix.Length);
                        lstLogFilesDirectory.Add(directory + "tracing");
                        lstLogFilesDirectory.Add(directory + "audit");
                    }
                }
                // This directory is always included. The base directory normally ends with a
                // separator, so "C:\App\bin\" yields "C:\App\bin\..\Logs", the Logs folder beside
                // bin.
                lstLogFilesDirectory.Add(AppDomain.CurrentDomain.BaseDirectory + "..\\Logs");

                // The cutoff is the retention period before now: with three months, a run on 15
                // May passes 15 February. The directory list, cutoff and extensions all go to the
                // utility's RemoveOldFiles.
                Utility.UtilityInstance.RemoveOldFiles(lstLogFilesDirectory.ToArray(), DateTime.Now.AddMonths(-noOfMonthsToClearLogs), logFilesExtensions);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Confidential, $"End::WeeklyScheduler:ClearLogs()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"Error::WeeklyScheduler:ClearLogs()::" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LogAndComponentRethrow);
            }
        }
    }
}
