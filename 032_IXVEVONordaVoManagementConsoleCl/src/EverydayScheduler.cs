/*
 * Runs a daily timer that fires at the times listed in the DailyScheduleTime app setting and, on
 * each firing, publishes an AdminUpdateAutotimer notification unless today's server day schedule
 * already holds one of those times. The constructor subscribes to the initialize and kill
 * notifications and starts the timer at once when server config exists, the "Registered" registry
 * value is "Y" and auto-update is required. InitializeEverydayScheduler creates the shared timer
 * field once and hands off to TaskSchedulerTimer, which stops it, clears its jobs, re-adds one job
 * per configured time and starts it. KillEverydayScheduler and the elapsed handler stop and clear
 * that same timer when the conditions no longer hold.
 */
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoad;
using IXVEVO.NordaVo.ManagementConsole.Client.ConfigManager;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller;
using IXVEVO.NordaVo.ManagementConsole.Client.NotificationManager;
using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;
using Microsoft.Practices.Prism.Events;
using Schedule;
using System;
using System.Collections.Generic;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Scheduler
{
    /// <summary>
    /// Everyday Scheduler Class.
    /// </summary>
    public sealed class EverydayScheduler
    {
        private static readonly object syncRootEverydaySchedulerInstance = new object();
        private static volatile EverydayScheduler instance;
        #region Members

        /// <summary>
        /// Shared by every method here; null until the first successful initialization. Killing
        /// only stops and clears it without setting it to null, so a later initialization reuses
        /// the same instance and its single Elapsed subscription.
        /// </summary>
        private ScheduleTimer everydayschedulerTimer;
        #endregion Members

        #region Method
        /// <summary>
        /// Default constructor
        /// </summary>
        public EverydayScheduler()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::EverydayScheduler::EverydayScheduler()");

                // Unsubscribing first means this instance's handler is registered at most once.
                // The filter lambda passes on only payloads whose enum is
                // InitializeEverydayScheduler, and the handler runs on a background thread.
                NotificationManager.NotificationManager.NotificationManagerInstance.Unsubscribe<StringValuePayload>(InitializeEverydayScheduler);
                NotificationManager.NotificationManager.NotificationManagerInstance.Subscribe<StringValuePayload>(InitializeEverydayScheduler, ThreadOption.BackgroundThread, false, i => i.StringPayloadEnum == StringValuePayloadEnum.InitializeEverydayScheduler);

                // Same unsubscribe-then-subscribe pattern, filtered to KillEverydayScheduler
                // payloads.
                NotificationManager.NotificationManager.NotificationManagerInstance.Unsubscribe<StringValuePayload>(KillEverydayScheduler);
                NotificationManager.NotificationManager.NotificationManagerInstance.Subscribe<StringValuePayload>(KillEverydayScheduler, ThreadOption.BackgroundThread, false, i => i.StringPayloadEnum == StringValuePayloadEnum.KillEverydayScheduler);

                // The ServerConfig null test comes first, so the && short-circuit keeps
                // IsAutoUpdateRequired from being read on a null config.
                if (ConfigurationManager.ConfigurationManagerInstance.ServerConfig != null && RegistryClass.RegClassInstance.GetRegistryFieldValue("Registered").Trim() == "Y" && ConfigurationManager.ConfigurationManagerInstance.ServerConfig.IsAutoUpdateRequired)
                {
                    // The payload argument is never read by the handler, so null is passed.
                    InitializeEverydayScheduler(null);
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::EverydayScheduler::EverydayScheduler()");

            }
            catch (Exception ex)
            {
                // Errors are logged and handled here rather than rethrown, so construction
                // completes even when subscribing or starting the timer fails.
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::EverydayScheduler::EverydayScheduler():EverydayScheduler Constructor:" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LogAndNotify);
            }
        }

        /// <summary>
        /// TaskSchedulerTimer method: It is used to start the everyday scheduler timer.
        /// </summary>
        private void TaskSchedulerTimer()
        {
            // Requires everydayschedulerTimer to be non-null before jobs are added;
            // InitializeEverydayScheduler creates it before calling this method.
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::EverydayScheduler:TaskSchedulerTimer()");
                // Stopping and clearing first keeps a repeated initialization from stacking
                // duplicate jobs on the timer.
                if (everydayschedulerTimer != null)
                {
                    everydayschedulerTimer.Stop();
                    everydayschedulerTimer.ClearJobs();
                }
                // The setting is uppercased and split on commas: "3:15AM, 8:45 pm" gives "3:15AM"
                // and " 8:45 PM", with the leading space kept.
                string time = System.Configuration.ConfigurationManager.AppSettings["DailyScheduleTime"].ToUpper();
                if (!string.IsNullOrEmpty(time))
                {
                    //"3:15AM, 8:45 pm"
                    string[] timeList = time.Split(',');
                    foreach (string timeItem in timeList)
                    {
                        // Adds one daily job per listed time. An empty setting skips this block
                        // and leaves the timer stopped with no jobs.
                        everydayschedulerTimer.AddEvent(new ScheduledTime("Daily", timeItem));
                    }

                    everydayschedulerTimer.Start();
                }


                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::EverydayScheduler:TaskSchedulerTimer()");

            }
            catch (Exception ex)
            {

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::EverydayScheduler:TaskSchedulerTimer():" + ex.Message);
                // Rethrown to InitializeEverydayScheduler, which logs it again and rethrows to its
                // own caller.
                throw;
            }
        }

        /// <summary>
        /// InitializeEverydayScheduler method: Timer for Everyday Scheduler
        /// </summary>        
        private void InitializeEverydayScheduler(StringValuePayload everydayschedulerPayload)
        {
            try
            {
                // Repeats the constructor's check because the notification can arrive at any time.
                // When the check fails, nothing happens, not even logging.
                if (ConfigurationManager.ConfigurationManagerInstance.ServerConfig != null && RegistryClass.RegClassInstance.GetRegistryFieldValue("Registered").Trim() == "Y" && ConfigurationManager.ConfigurationManagerInstance.ServerConfig.IsAutoUpdateRequired)
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::EverydayScheduler:InitializeEverydayScheduler(StringValuePayload everydayschedulerPayload)");
                    // A timer is created on the first initialisation and reused afterwards;
                    // TaskSchedulerTimer stops it and clears its jobs before adding them again.
                    if (everydayschedulerTimer == null)
                    {
                        // The Elapsed handler is attached only here, when the timer is created, so
                        // reuse never attaches it twice.
                        everydayschedulerTimer = new ScheduleTimer();
                        //Add the Elapsed event handler to the timer
                        everydayschedulerTimer.Elapsed += new ScheduledEventHandler(EverydayschedulerTimer_Elapsed);
                    }
                    TaskSchedulerTimer();
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::EverydayScheduler:InitializeEverydayScheduler(StringValuePayload everydayschedulerPayload)");

                }
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::EverydayScheduler:InitializeEverydayScheduler(StringValuePayload everydayschedulerPayload):" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// KillEverydayScheduler method: kill Everyday Scheduler
        /// </summary>
        /// <param name="killeverydayschedulerPayload"></param>
        private void KillEverydayScheduler(StringValuePayload killeverydayschedulerPayload)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::EverydayScheduler:KillEverydayScheduler(StringValuePayload killeverydayschedulerPayload)");
                // Stops and clears but keeps the subscriptions, so a later initialize notification
                // can restart the schedule.
                if (everydayschedulerTimer != null)
                {
                    everydayschedulerTimer.Stop();
                    everydayschedulerTimer.ClearJobs();
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::EverydayScheduler:KillEverydayScheduler(StringValuePayload killeverydayschedulerPayload)");

            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::EverydayScheduler:KillEverydayScheduler(StringValuePayload killeverydayschedulerPayload):" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// EverydayschedulerTimer_Elapsed method: called at each scheduled daily time.
        /// </summary>
        /// <param name="ob">object</param>
        /// <param name="arg">ScheduledEventArgs</param>
        private void EverydayschedulerTimer_Elapsed(object ob, ScheduledEventArgs arg)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::EverydayScheduler:SchedulerTimer_Elapsed(object ob, ScheduledEventArgs arg)");
                // Rechecked at every firing, so a change to registration or auto-update takes
                // effect at the next scheduled time.
                if (RegistryClass.RegClassInstance.GetRegistryFieldValue("Registered").Trim() == "Y" && ConfigurationManager.ConfigurationManagerInstance.ServerConfig.IsAutoUpdateRequired)
                {
                    // Publishes only when no day schedule for today has a time equal to one of the
                    // daily times. For example, a day schedule of "20:45" and a setting containing
                    // "8:45 PM" suppress the publish.
                    if (!IsDayScheduleandTimeOn())
                    {
                        StringValuePayload adminupdateautotimerpayload = new StringValuePayload
                        {
                            StringPayloadEnum = StringValuePayloadEnum.AdminUpdateAutotimer,
                            StringValue = string.Empty
                        };
                        NotificationManager.NotificationManager.NotificationManagerInstance.Publish(adminupdateautotimerpayload);
                    }

                }
                else
                {

                    // Stops the timer from inside its own handler once the conditions fail, and it
                    // stays stopped until another initialize notification arrives.
                    KillEverydayScheduler(null);
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::EverydayScheduler:SchedulerTimer_Elapsed(object ob, ScheduledEventArgs arg)");

            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::EverydayScheduler:SchedulerTimer_Elapsed(object ob, ScheduledEventArgs arg):Starting SchedulerTimer_Elapsed:" + ex.Message);
                // Not rethrown: this runs from the timer event, and the exception policy logs and
                // notifies instead.
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LogAndNotify);
            }
        }

        /// <summary>
        /// IsDayScheduleandTimeOn method: To check the which day Everyday Schedule is on.
        /// </summary>
        /// <returns></returns>
        public bool IsDayScheduleandTimeOn()
        {

            bool result = false;
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::ConfigurationManager:IsDayScheduleandTimeOn()");
                // .NET numbers DayOfWeek with Sunday as 0 through Saturday as 6, so DayId values
                // must follow that numbering to match.
                int day = (int)System.DateTime.Now.DayOfWeek;
                // Returns false without checking any times when the change window is on or there
                // are no day schedules.
                if (!ConfigurationManager.ConfigurationManagerInstance.ServerConfig.IsChangewindowOn && ConfigurationManager.ConfigurationManagerInstance.ServerConfig.Scheduler.DaySchedules.Count > 0)
                {
                    List<Client.ConfigManager.ServerConfig.TaskScheduler.DaySchedule> daySchedules = ConfigurationManager.ConfigurationManagerInstance.ServerConfig.Scheduler.DaySchedules;
                    if (daySchedules != null)
                    {
                        foreach (Client.ConfigManager.ServerConfig.TaskScheduler.DaySchedule item in daySchedules)
                        {
                            // Only schedules for today with a non-blank Time are compared. Several
                            // schedules may share the same day, and each is tried in turn.
                            if (item.DayId == day && !string.IsNullOrEmpty(item.Time))
                            {
                                // The schedule time is read as 24-hour "HH:mm". For "20:45:00",
                                // only the first two parts are used, giving 20 and 45. Fewer than
                                // two parts leaves both at 0.
                                string[] timeArr = (item.Time).Split(':');
                                int hoursOfScheduledime = 0;
                                int minsOfScheduledime = 0;
                                if (timeArr != null && timeArr.Length >= 2)
                                {
                                    hoursOfScheduledime = System.Convert.ToInt16(timeArr[0]);
                                    minsOfScheduledime = System.Convert.ToInt16(timeArr[1]);
                                }
                                // Reads the same setting TaskSchedulerTimer uses, so the
                                // comparison always runs against the times the timer is actually
                                // set for.
                                string time = System.Configuration.ConfigurationManager.AppSettings["DailyScheduleTime"].ToUpper();
                                if (!string.IsNullOrEmpty(time))
                                {

                                    //"3:15AM, 8:45 pm"
                                    string[] timeList = time.Split(',');
                                    foreach (string timeItem in timeList)
                                    {
                                        // Each daily time is normalized first, so " 8:45 PM"
                                        // becomes "20:45" and then 20 and 45 before the
                                        // comparison.
                                        string[] timeArrItem = (ConvertToTwentyFourHoursTimeFormat(timeItem)).Split(':');
                                        int hourm = 0;
                                        int mins = 0;
                                        if (timeArrItem != null && timeArrItem.Length >= 2)
                                        {
                                            hourm = System.Convert.ToInt16(timeArrItem[0]);
                                            mins = System.Convert.ToInt16(timeArrItem[1]);
                                        }
                                        // Hours and minutes must both match; seconds are ignored.
                                        if (hourm == hoursOfScheduledime && mins == minsOfScheduledime)
                                        {
                                            result = true;
                                            break;
                                        }
                                    }
                                    // Leaves the outer loop too, because one match is enough for a
                                    // true result.
                                    if (result)
                                        break;

                                }
                            }

                        }

                    }
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::ConfigurationManager:IsDayScheduleandTimeOn()");
                return result;
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::ConfigurationManager::IsDayScheduleandTimeOn():" + ex.Message);
                throw ex;
            }

        }

        /// <summary>
        /// Converts a 12-hour string such as "8:45 PM" into zero-padded 24-hour "HH:mm". It returns
        /// "00:00" when the input is blank or only whitespace.
        /// </summary>
        private string ConvertToTwentyFourHoursTimeFormat(string timeToConvert)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::ConfigurationManager:ConvertToTwentyFourHoursTimeFormat()");
                string returnTime = "00:00";

                if (!string.IsNullOrEmpty(timeToConvert.Trim()))
                {

                    //strip spaces from string and convert to uppercase for easier parsing
                    timeToConvert = timeToConvert.ToUpper().Replace(" ", string.Empty);

                    // The steps below take the last two characters as the suffix and the text
                    // before ':' as hours. Minutes are taken from after ':' up to the length
                    // without AM/PM. For "8:45PM" that length is 4 and the colon sits at index 1,
                    // so the substring starts at 2 with length 2, giving "45".
                    string timeOfDay = string.Empty;

                    string hours = string.Empty;

                    string minutes = string.Empty;

                    //get "AM" or "PM" from the timeToConvert
                    timeOfDay = timeToConvert.Substring(timeToConvert.Length - 2, 2);

                    //get hours from timeToConvert
                    hours = timeToConvert.Substring(0, timeToConvert.IndexOf(':'));

                    //get minutes from timeToConvert
                    minutes = timeToConvert.Substring(timeToConvert.IndexOf(':') + 1, timeToConvert.Replace("AM", string.Empty).Replace("PM", string.Empty).Length - timeToConvert.IndexOf(':') - 1);

                    //if time is P.M. then add 12 hours
                    if (timeOfDay == "PM" && int.Parse(hours) < 12)
                    {
                        // Adds 12 only to PM hours below 12: "8" becomes "20", while "12:05PM"
                        // keeps hour 12.
                        hours = (12 + int.Parse(hours)).ToString();
                    }

                    //if time is A.M and hour is 12 then hours are 00 hrs.
                    if (timeOfDay != "PM" && int.Parse(hours) == 12)
                    {
                        // Hour 12 without a PM suffix is midnight, so "12:30AM" becomes "00:30".
                        hours = "00";
                    }

                    //fix issue with hours and minutes < 10
                    hours = hours.Length < 2 ? "0" + hours : hours;

                    // Pads single digits, so hour "9" becomes "09" and the result reads like
                    // "09:05". IsDayScheduleandTimeOn parses these parts back to numbers.
                    minutes = minutes.Length < 2 ? "0" + minutes : minutes;
                    returnTime = hours + ":" + minutes;
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::ConfigurationManager:ConvertToTwentyFourHoursTimeFormat()");
                return returnTime;
            }
            catch (Exception ex)
            {

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::ConfigurationManager:ConvertToTwentyFourHoursTimeFormat():" + ex.Message);
                // Rethrown so IsDayScheduleandTimeOn sees the failure and rethrows it too.
                throw;
            }
        }

        #endregion Methods
    }
}
