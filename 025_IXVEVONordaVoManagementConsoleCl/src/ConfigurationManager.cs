/*
 * Keeps one shared instance that holds the client's server settings, version detail and
 * registration key, created on first access through a locked check. Creating it reads the registry
 * and app settings, subscribes to server-config notifications, and maps ServerConfig.xml from the
 * configured folder into a ServerConfig object. When a SendServerConfig notification arrives, the
 * file is mapped again and then checked against the payload's XML (or against the file itself when
 * the payload is null or blank). Changed values are copied into memory and the checked document is
 * written back to the file, followed by heartbeat or task-scheduler restart notifications.
 * IsScheduledDayAndTime and IsChangeWindowPeriodOn read the loaded schedule to decide whether the
 * current local time falls inside a configured weekly slot or a dated change window.
 */
using System;
using System.Linq;
using System.IO;
using System.Xml.Linq;
using Microsoft.Practices.Prism.Events;
using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;
using IXVEVO.NordaVo.ManagementConsole.Client.NotificationManager;
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoad;
using System.Configuration;
using IXVEVO.NordaVo.ManagementConsole.Client.Common;

namespace IXVEVO.NordaVo.ManagementConsole.Client.ConfigManager
{
    /// <summary>
    /// Other code reaches the shared instance through ConfigurationManagerInstance, because the
    /// constructor is private and no other code can call new on this class.
    /// </summary>
    public class ConfigurationManager
    {
        /// <summary>
        /// Stays empty unless the ConfigFilePath app setting has a value. Directory.Exists returns
        /// false for an empty string, so with no setting LoadServerConfigXML only logs an error and
        /// maps nothing.
        /// </summary>
        private string destinationPath = string.Empty;
        /// <summary>
        /// Lock object that makes sure only one thread builds the instance inside
        /// ConfigurationManagerInstance.
        /// </summary>
        private static object syncRoot = new object();
        /// <summary>
        /// Marked volatile so the first, unlocked null check in ConfigurationManagerInstance reads
        /// the latest reference written by another thread.
        /// </summary>
        private static volatile ConfigurationManager instance = null;
        /// <summary>
        /// Number of minutes after a day slot's scheduled minute that still counts as on schedule.
        /// It defaults to 5 and can be replaced by the ScheduleCompareTimeLimit app setting. For
        /// example, with a 10:00 slot and a limit of 5, the times 10:00 through 10:05 match and
        /// 10:06 does not.
        /// </summary>
        private int scheduleTimeLimit = 5;

        #region Constructor

        /// <summary>
        /// The constructor runs all setup through Initialize. If HandleException does not rethrow,
        /// the instance is still stored and returned, with whichever properties Initialize managed
        /// to set before it failed.
        /// </summary>
        private ConfigurationManager()
        {
            try
            {
                // Logs entry to the constructor; the matching exit line is written only when
                // Initialize returns without throwing.
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.EnterExit, "Begin ConfigurationManager");
                // Initialize throws on failure (after logging), so control passes straight to the
                // catch below and the exit log is skipped.
                Initialize();
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.EnterExit, "End ConfigurationManager");
            }
            catch (Exception e)
            {
                // Initialize has already logged its own message by this point; this line records
                // that construction was the caller that failed.
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::ConfigurationManager:ConfigurationManager(): While initializing the config manager");
                // Hands the exception to the Default policy of the logging library instead of
                // rethrowing it here.
                NordaVoExceptionAndLogger.HandleException(e, NordaVoExceptionPolicy.Default);
            }
        }

        #endregion

        #region Instance

        /// <summary>
        /// Lazily creates the single instance with double-checked locking: an unlocked check for
        /// the common path, then a locked check for creation.
        /// </summary>
        public static ConfigurationManager ConfigurationManagerInstance
        {
            get
            {
                // Fast path: once the instance exists, readers return it without taking the lock.
                if (instance == null)
                {
                    // Only threads that saw null get here, and they queue so that just one of them
                    // runs the constructor.
                    lock (syncRoot)
                    {
                        // Checked again inside the lock because another thread may have created
                        // the instance while this one was waiting.
                        if (instance == null)
                        {
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Debug, "Creating Configuration Manager Instance");
                            // The constructor does file, registry and subscription work. It runs
                            // while the lock is held, so other first-time callers wait until it
                            // finishes.
                            instance = new ConfigurationManager();
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Debug, "Created Configuration Manager Instance");
                        }
                    }
                }
                // Returns the shared instance; if construction failed inside HandleException, this
                // may be an instance whose properties were only partly set.
                return instance;
            }
        }

        #endregion

        #region ServerConfig

        /// <summary>
        /// Assigned a new object in Initialize and then changed in place by the XML mapping and
        /// comparison. The schedule methods read it without a null check.
        /// </summary>
        public ServerConfig ServerConfig { get; set; }
        #endregion

        #region VersionStatus

        /// <summary>
        /// Filled from LoadVersionStatusXml during Initialize, after the server config has been
        /// loaded.
        /// </summary>
        public NordaVoVersionDetail NordaVoVersionDetail { get; set; }
        #endregion

        #region Registry
        /// <summary>
        /// Set only when the registry field Registered reads "Y" after trimming and upper-casing;
        /// otherwise it stays null.
        /// </summary>
        public string RegistrationKey { get; set; }
        #endregion

        #region Private methods

        /// <summary>
        /// IsScheduledDay
        /// </summary>
        public bool IsScheduledDayAndTime()
        {
            // Returns true when the change window is off and today's schedule entry matches the
            // current hour and falls within scheduleTimeLimit minutes after its scheduled minute.
            // When the change window is on, it returns the result of IsChangeWindowPeriodOn
            // instead.
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.EnterExit, "Begin::ConfigurationManager:IsScheduledDay()");
                // DayOfWeek counts Sunday as 0 through Saturday as 6, so a Day element's Id must
                // use that same numbering to match.
                int currentDayId = (int)DateTime.Now.DayOfWeek;
                bool isEligibleDate = false;

                // The change-window flag decides which rule applies, so the weekly day slots are
                // ignored whenever the window is on.
                if (!this.ServerConfig.IsChangewindowOn)
                {
                    if (this.ServerConfig.Scheduler.DaySchedules.Count > 0)
                    {
                        var serverConfigDaySchedule = ConfigurationManagerInstance.ServerConfig.Scheduler.DaySchedules;
                        if (serverConfigDaySchedule != null)
                        {
                            // Several entries may share a DayId; the loop stops at the first one
                            // that matches both hour and minute range.
                            foreach (var serverschedule in serverConfigDaySchedule)
                            {
                                if (serverschedule.DayId == currentDayId)
                                {
                                    // An entry with an empty Time never matches, even when its
                                    // DayId is today.
                                    if (!string.IsNullOrEmpty(serverschedule.Time))
                                    {
                                        // Time is expected as hour and minute separated by a
                                        // colon, for example "14:30".
                                        var timeArray = serverschedule.Time.Split(':');
                                        Int32 scheduledhour = 0;
                                        Int32 scheduledminute = 0;

                                        // With fewer than two parts, hour and minute stay 0, so
                                        // the slot acts as 00:00.
                                        if (timeArray != null && timeArray.Length >= 2)
                                        {
                                            // Convert.ToInt16 throws a FormatException on
                                            // non-numeric text; the catch below logs it and throws
                                            // it again.
                                            scheduledhour = Convert.ToInt16(timeArray[0]);
                                            scheduledminute = Convert.ToInt16(timeArray[1]);
                                        }

                                        // The hour must match exactly, so a slot does not reach
                                        // into the next hour. For example, with a slot at 10:58
                                        // and a limit of 5, only 10:58 and 10:59 match, and 11:01
                                        // does not.
                                        if (DateTime.Now.Hour == scheduledhour)
                                        {
                                            // A negative difference means the current minute is
                                            // before the scheduled one, and the range check below
                                            // rejects it.
                                            int diffminute = DateTime.Now.Minute - scheduledminute;

                                            // Both ends are inclusive. With slot minute 30 and a
                                            // limit of 5, current minutes 30 to 35 match.
                                            if (diffminute <= scheduleTimeLimit && diffminute >= 0)
                                            {
                                                isEligibleDate = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // While the window is on, it is checked with no install time added, so the end
                    // bound is compared against the current time only.
                    isEligibleDate = this.IsChangeWindowPeriodOn();
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.EnterExit, "End::ConfigurationManager:IsScheduledDay()");
                return isEligibleDate;
            }
            catch (Exception e)
            {
                // Errors from parsing or from a missing ServerConfig are logged here and passed on
                // to the caller.
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::ConfigurationManager:IsScheduledDay():" + e.Message);
                throw e;
            }
        }

        /// <summary>
        /// Returns true only when the change window flag is on and the current local time is on or
        /// after the start, while the current time plus installtime minutes is on or before the
        /// end. For example, with an end of 18:00, a current time of 17:30 and installtime of 45,
        /// the check uses 18:15 and returns false.
        /// </summary>
        public bool IsChangeWindowPeriodOn(double installtime = 0)
        {
            // Every branch other than the one that fits inside the window leaves this false.
            bool flag = false;
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.EnterExit, "Begin::ConfigurationManager::IsChangeWindowPeriodOn()");
                // When the window is off, the method logs it and returns false without reading the
                // start or end values.
                if (this.ServerConfig.IsChangewindowOn)
                {
                    // Both the start and end objects must exist; if either is null, the method
                    // logs an error and returns false.
                    if (this.ServerConfig.Scheduler.StartScheduleDateTime != null && this.ServerConfig.Scheduler.EndScheduleDateTime != null)
                    {
                        int startscheduledate = this.ServerConfig.Scheduler.StartScheduleDateTime.StartScheduleDate;
                        int startschedulemonth = this.ServerConfig.Scheduler.StartScheduleDateTime.StartScheduleMonth;
                        int startscheduleyear = this.ServerConfig.Scheduler.StartScheduleDateTime.StartScheduleYear;
                        // Hour and minute default to 0, so a missing or badly shaped start time
                        // means midnight on the start date.
                        int startscheduledhour = 0;
                        int startscheduledminute = 0;
                        string starttime = this.ServerConfig.Scheduler.StartScheduleDateTime.StartScheduleTime;
                        if (!string.IsNullOrEmpty(starttime))
                        {
                            var starttimeArray = starttime.Split(':');

                            if (starttimeArray != null && starttimeArray.Length >= 2)
                            {
                                // Convert.ToInt32 throws on non-numeric parts; the exception is
                                // logged and thrown again by the catch below.
                                startscheduledhour = Convert.ToInt32(starttimeArray[0]);
                                startscheduledminute = Convert.ToInt32(starttimeArray[1]);
                            }
                        }

                        int endscheduledate = this.ServerConfig.Scheduler.EndScheduleDateTime.EndScheduleDate;
                        int endschedulemonth = this.ServerConfig.Scheduler.EndScheduleDateTime.EndScheduleMonth;
                        int endscheduleyear = this.ServerConfig.Scheduler.EndScheduleDateTime.EndScheduleYear;
                        // As with the start, a missing end time means midnight, so the window ends
                        // when the end date begins.
                        int endscheduledhour = 0;
                        int endscheduledminute = 0;
                        string endtime = this.ServerConfig.Scheduler.EndScheduleDateTime.EndScheduleTime;
                        if (!string.IsNullOrEmpty(endtime))
                        {
                            var endtimeArray = endtime.Split(':');

                            if (endtimeArray != null && endtimeArray.Length >= 2)
                            {
                                endscheduledhour = Convert.ToInt32(endtimeArray[0]);
                                endscheduledminute = Convert.ToInt32(endtimeArray[1]);
                            }
                        }

                        // The DateTime constructor throws ArgumentOutOfRangeException for
                        // impossible values, such as day 31 in month 4 or month 0. That exception
                        // reaches the caller through the catch below.
                        DateTime startdatetime = new DateTime(startscheduleyear, startschedulemonth, startscheduledate, startscheduledhour, startscheduledminute, 0);
                        DateTime enddatetime = new DateTime(endscheduleyear, endschedulemonth, endscheduledate, endscheduledhour, endscheduledminute, 0);

                        // Uses local time, the same clock that IsScheduledDayAndTime uses.
                        DateTime currenttime = DateTime.Now;
                        // Only the end comparison adds installtime, so a job that starts inside
                        // the window must also finish by its end.
                        if (currenttime >= startdatetime)
                        {
                             // installtime is in minutes and may be fractional, because AddMinutes
                             // takes a double.
                             currenttime = currenttime.AddMinutes(installtime);
                            if (currenttime <= enddatetime)
                            {
                                flag = true;
                            }
                            else
                            {
                                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Debug, "ConfigurationManager::IsChangeWindowPeriodOn()::Current time crossed the End-date time, so its not valid change-window period.");
                            }
                        }
                        else
                        {
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Debug, "ConfigurationManager::IsChangeWindowPeriodOn()::Current time is lesser than Start-date time, so its not valid change-window period.");
                        }
                    }
                    else
                    {
                        NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "ConfigurationManager::IsChangeWindowPeriodOn():: Change-window is on but either start-date or end-date is null.");
                    }
                }
                else
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.EnterExit, "ConfigurationManager::IsChangeWindowPeriodOn():: Change-window is off.");
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.EnterExit, "End::ConfigurationManager::IsChangeWindowPeriodOn()");
            }
            catch (Exception e)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::ConfigurationManager::IsChangeWindowPeriodOn():" + e.Message);
                throw e;
            }

            return flag;
        }

        /// <summary>
        /// Initialize ConfigurationManager
        /// </summary>
        private void Initialize()
        {
            // The order matters. ServerConfig must exist before LoadServerConfigXML maps into it,
            // and the path and time limit must be read before the first load uses them.
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.EnterExit, "Begin::ConfigurationManager:Initialize()");
                // The registry value is trimmed and upper-cased, so " y " also counts as
                // registered.
                if (RegistryClass.RegClassInstance.GetRegistryFieldValue("Registered").Trim().ToUpper() == "Y")
                {
                    this.RegistrationKey = RegistryClass.RegClassInstance.GetRegistryFieldValue("RegistrationKey");
                }

                // The setting is upper-cased before use; Windows file paths ignore case, so the
                // folder it names is still found.
                var configfilepath = (System.Configuration.ConfigurationManager.AppSettings["ConfigFilePath"] ?? string.Empty).ToUpper();
                if (!string.IsNullOrEmpty(configfilepath))
                {
                    // Plain string concatenation, so the setting must be a path relative to the
                    // application base directory.
                    this.destinationPath = AppDomain.CurrentDomain.BaseDirectory + configfilepath;
                }

                // Optional override for scheduleTimeLimit. When absent or empty, the default of 5
                // minutes stays.
                var schedulecomparetimelimit = (System.Configuration.ConfigurationManager.AppSettings["ScheduleCompareTimeLimit"] ?? string.Empty).ToUpper();
                if (!string.IsNullOrEmpty(schedulecomparetimelimit))
                {
                    // Non-numeric text makes Convert.ToInt32 throw, which stops initialization
                    // before the subscription and config load run.
                    this.scheduleTimeLimit = Convert.ToInt32(schedulecomparetimelimit);
                }
                // Initialize Subscription
                Subscribe();
                // The mapping step writes into the nested Scheduler and FileVersionChecker objects
                // of this ServerConfig, so it has to exist before the load.
                this.ServerConfig = new ServerConfig();
                // A null payload makes the comparison reread the same file. With unchanged values,
                // the file is rewritten only when one of the checked elements is missing.
                LoadServerConfigXML(null);
                this.NordaVoVersionDetail = new NordaVoVersionDetail();
                // Version details are loaded separately from the server config and do not depend
                // on the XML comparison.
                this.NordaVoVersionDetail.LoadVersionStatusXml();
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.EnterExit, "End::ConfigurationManager:Initialize()");
            }
            catch (Exception e)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::ConfigurationManager:Initialize(): While initializing the config manager :"+ e.Message);
                throw;
            }
        }

        /// <summary>
        /// Subscribe
        /// </summary>
        private void Subscribe()
        {
            // Removes any earlier registration of the same handler before adding it, so calling
            // this method again does not make LoadServerConfigXML run twice per notification.
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.EnterExit, "Begin::ConfigurationManager:Subscribe()");
                NotificationManager.NotificationManager.NotificationManagerInstance.Unsubscribe<StringValuePayload>(LoadServerConfigXML);
                // The handler runs on the thread that publishes the notification, and only for
                // payloads whose enum is SendServerConfig. Other StringValuePayload messages,
                // including the ones this class publishes itself, are filtered out.
                NotificationManager.NotificationManager.NotificationManagerInstance.Subscribe<StringValuePayload>(LoadServerConfigXML, ThreadOption.PublisherThread, false, (StringValuePayload stringValueEnum) => stringValueEnum.StringPayloadEnum == StringValuePayloadEnum.SendServerConfig);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.EnterExit, "End::ConfigurationManager:Subscribe()");
            }
            catch
            {
                // Logs the failure and rethrows it, which stops Initialize before the config is
                // loaded.
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::ConfigurationManager:Subscribe(): While Subscribing the config manager");
                throw;
            }
        }

        /// <summary>
        /// Map XML object
        /// </summary>
        /// <param name="xdoc"></param>
        private void MapConfigXMLObject(XDocument xdoc)
        {
            // Copies settings from the document into ServerConfig, each from the first matching
            // element found anywhere in the tree. When an element is missing, its current
            // in-memory value is left as it was.
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.EnterExit, "Begin::ConfigurationManager:MapConfigXMLObject(XDocument xdoc)");

                // Only the first character of the element text is used. An empty element makes
                // First throw InvalidOperationException when Count runs the query, and that
                // exception is rethrown from the catch below.
                var unRegisteredResult = from unRegistered in xdoc.Descendants("UnRegistered")
                                         select unRegistered.Value.First<char>();

                if (unRegisteredResult.Count<char>() > 0)
                {
                    var unRegisteredFlag = !string.IsNullOrEmpty(unRegisteredResult.First<char>().ToString()) ? unRegisteredResult.First<char>().ToString() : "N";
                    // Any first character other than "N" marks the client as unregistered,
                    // including a lower-case "n". The other flags below are true only for an
                    // upper-case "Y".
                    this.ServerConfig.IsUnRegistered = ((unRegisteredFlag.Trim() == "N") ? false : true);
                }
                
                var isAutoUpdateRequiredResult = from updateRequired in xdoc.Descendants("IsAutoUpdateRequired")
                                                 select updateRequired.Value.First<char>();

                if (isAutoUpdateRequiredResult.Count<char>() > 0)
                {
                    var isAutoUpdateRequiredFlag = !string.IsNullOrEmpty(isAutoUpdateRequiredResult.First<char>().ToString()) ? isAutoUpdateRequiredResult.First<char>().ToString() : "N";
                    this.ServerConfig.IsAutoUpdateRequired = (isAutoUpdateRequiredFlag.Trim() == "Y" ? true : false);
                }

                // Every Heartbeat element must carry a Period attribute, or reading its Value
                // throws NullReferenceException.
                var heartbeatIntervalResult = (from heartbeatschedule in xdoc.Descendants("Heartbeat")
                                               select heartbeatschedule.Attribute("Period").Value).ToList();

                if (heartbeatIntervalResult.Count() > 0)
                {
                    int heartbeatInterval = 0;
                    // Non-numeric text leaves the interval at 0 instead of throwing, because
                    // TryParse sets its output to 0 on failure.
                    int.TryParse(((heartbeatIntervalResult.First()).ToString()), out heartbeatInterval);

                    this.ServerConfig.Scheduler.SchedulerHeartbeat.HeartbeatSchedule = heartbeatInterval;
                }

                var maximumDownloadCountResult = from downloadCount in xdoc.Descendants("MaximumDownloadCount")
                                                 select downloadCount.Value;

                if (maximumDownloadCountResult.Count<string>() > 0)
                {
                    Int32 downloadCount = 0;
                    // As with the heartbeat, an unparsable count becomes 0.
                    Int32.TryParse(maximumDownloadCountResult.First<string>(), out downloadCount);
                    this.ServerConfig.FileVersionChecker.MaximumDownloadCount = downloadCount;
                }

                var isChangeWindowOn = from changewindowstatus in xdoc.Descendants("IsChangeWindowOn")
                                       select changewindowstatus.Value.First<char>();
                if (isChangeWindowOn.Count<char>() > 0)
                {
                    var changeWindowOn = !string.IsNullOrEmpty(isChangeWindowOn.First<char>().ToString()) ? isChangeWindowOn.First<char>().ToString() : "N";
                    // The weekly slots or the change window in IsScheduledDayAndTime are chosen by
                    // this flag.
                    this.ServerConfig.IsChangewindowOn = (changeWindowOn.Trim() == "Y" ? true : false);
                }

                // All four attributes are required on the first StartSchedule element.
                // FirstOrDefault yields null when there is none, which skips the update.
                var startdatetimeResult = xdoc.Descendants("StartSchedule").Select(startdatetime => new
                {
                    Date = startdatetime.Attribute("Date").Value,
                    Month = startdatetime.Attribute("Month").Value,
                    Year = startdatetime.Attribute("Year").Value,
                    Time = startdatetime.Attribute("Time").Value
                }).FirstOrDefault();
                if (startdatetimeResult != null)
                {
                    // Int32.Parse throws on non-numeric date parts, whereas the heartbeat and
                    // count fields above fall back to 0.
                    this.ServerConfig.Scheduler.StartScheduleDateTime.StartScheduleDate = Int32.Parse(startdatetimeResult.Date);
                    this.ServerConfig.Scheduler.StartScheduleDateTime.StartScheduleMonth = Int32.Parse(startdatetimeResult.Month);
                    this.ServerConfig.Scheduler.StartScheduleDateTime.StartScheduleYear = Int32.Parse(startdatetimeResult.Year);
                    this.ServerConfig.Scheduler.StartScheduleDateTime.StartScheduleTime = startdatetimeResult.Time;
                }

                // Same rules as StartSchedule: only the first EndSchedule element is used, and all
                // four attributes must be present.
                var enddatetimeResult = xdoc.Descendants("EndSchedule").Select(enddatetime => new
                {
                    eDate = enddatetime.Attribute("Date").Value,
                    eMonth = enddatetime.Attribute("Month").Value,
                    eYear = enddatetime.Attribute("Year").Value,
                    eTime = enddatetime.Attribute("Time").Value
                }).FirstOrDefault();
                if (enddatetimeResult != null)
                {
                    this.ServerConfig.Scheduler.EndScheduleDateTime.EndScheduleDate = Int32.Parse(enddatetimeResult.eDate);
                    this.ServerConfig.Scheduler.EndScheduleDateTime.EndScheduleMonth = Int32.Parse(enddatetimeResult.eMonth);
                    this.ServerConfig.Scheduler.EndScheduleDateTime.EndScheduleYear = Int32.Parse(enddatetimeResult.eYear);
                    this.ServerConfig.Scheduler.EndScheduleDateTime.EndScheduleTime = enddatetimeResult.eTime;
                }

                var isInternalDuplexResult = from updateRequired in xdoc.Descendants("IsInternalDuplexEnabled")
                                             select updateRequired.Value.First<char>();

                if (isInternalDuplexResult.Count<char>() > 0)
                {
                    var isInternalDuplexFlag = !string.IsNullOrEmpty(isInternalDuplexResult.First<char>().ToString()) ? isInternalDuplexResult.First<char>().ToString() : "N";
                    this.ServerConfig.IsInternalDuplexEnabled = (isInternalDuplexFlag.Trim() == "Y" ? true : false);
                }

                var isExternalDuplexResult = from updateRequired in xdoc.Descendants("IsExternalDuplexEnabled")
                                             select updateRequired.Value.First<char>();

                if (isExternalDuplexResult.Count<char>() > 0)
                {
                    var isExternalDuplexFlag = !string.IsNullOrEmpty(isExternalDuplexResult.First<char>().ToString()) ? isExternalDuplexResult.First<char>().ToString() : "N";
                    this.ServerConfig.IsExternalDuplexEnabled= (isExternalDuplexFlag.Trim() == "Y" ? true : false);
                }

                // This query is lazy and reads the document again each time it is enumerated; it
                // runs once for Count and once more for the loop.
                var scheduledDaysResult = xdoc.Descendants("Day").Select(days => new
                {
                    Id = days.Attribute("Id").Value,
                    DayName = days.Attribute("DayName").Value,
                    Time = days.Attribute("Time").Value
                });

                // The stored list is replaced only when at least one Day element exists, so a
                // document with none keeps the earlier schedule.
                if (scheduledDaysResult.Count() > 0)
                {
                    this.ServerConfig.Scheduler.DaySchedules.Clear();
                    foreach (var attribute in scheduledDaysResult)
                    {
                        // Day Id must be numeric; Int32.Parse throws otherwise, and the exception
                        // stops the mapping of this document.
                        this.ServerConfig.Scheduler.DaySchedules.Add(new ServerConfig.TaskScheduler.DaySchedule(Int32.Parse(attribute.Id), attribute.DayName, attribute.Time));
                    }
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.EnterExit, "End::ConfigurationManager:MapConfigXMLObject(XDocument xdoc)");
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::ConfigurationManager:MapConfigXMLObject(XDocument xdoc):Exception occurred while Mapping XML object");
                throw;
            }
        }

        /// <summary>
        /// LoadXML
        /// </summary>
        /// <param name="stringValuePayload"></param>
        private void LoadServerConfigXML(StringValuePayload stringValuePayload)
        {
            // Maps the file into memory first, then picks the document to check (the payload's
            // XML, or the file again). Comparexml updates memory and reports changes, and
            // CreateXML saves that document over the file and sends restart notifications.
            try
            {

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.EnterExit, "Begin::ConfigurationManager:LoadXML(StringValuePayload stringValuePayload):Load XML");
                // When the folder is missing, nothing is loaded and only an error is logged, so
                // ServerConfig keeps its earlier values.
                if (Directory.Exists(this.destinationPath))
                {
                    // The file name is fixed, and the folder comes from the ConfigFilePath app
                    // setting.
                    var serverConfigfilepath = this.destinationPath + "\\ServerConfig.xml";
                    // Throws if the file is missing or malformed; the catch below logs the error
                    // and throws it again.
                    var xdoc = XDocument.Load(serverConfigfilepath);

                    if (xdoc != null)
                    {
                        //Map xml and Object
                        MapConfigXMLObject(xdoc);
                    }
                    else
                    {
                        NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::ConfigurationManager:LoadServerConfigXML(StringValuePayload stringValuePayload):Xdoc is null!");
                    }
                    var serverConfig = new ServerConfig();

                    XDocument xdocumentToCompare;
                    // A null payload (the startup call) or a blank payload string means the file
                    // is checked against itself.
                    if (stringValuePayload != null)
                    {
                        if (string.IsNullOrEmpty(stringValuePayload.StringValue.Trim()))
                        {
                            xdocumentToCompare = XDocument.Load(serverConfigfilepath);
                        }
                        else
                        {
                            // The payload must hold a complete XML document; XDocument.Parse
                            // throws XmlException otherwise.
                            xdocumentToCompare = XDocument.Parse(stringValuePayload.StringValue.Trim());
                        }

                    }
                    else
                    {
                        xdocumentToCompare = XDocument.Load(serverConfigfilepath);
                    }
                    // Comparexml sets these flags, and CreateXML uses them to decide which
                    // notifications to publish.
                    bool isHeartbeatTimeChanged = false;
                    bool isScheduleChanged = false;
                    bool isUnregisteredFlagChanged = false;
                    if (xdocumentToCompare != null)
                    {
                        //Compare xml and Object
                        if (this.Comparexml(xdocumentToCompare, out isHeartbeatTimeChanged, out isScheduleChanged, out isUnregisteredFlagChanged))
                        {
                            // Writes the checked document, so a payload's XML replaces the file
                            // whenever any difference or missing element is reported.
                            CreateXML(xdocumentToCompare, isHeartbeatTimeChanged, isScheduleChanged, isUnregisteredFlagChanged);
                        }
                    }
                    else
                    {
                        NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::ConfigurationManager:LoadServerConfigXML(StringValuePayload stringValuePayload):ServerXdoc not found!");
                    }
                }
                else
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::ConfigurationManager:LoadXML(StringValuePayload stringValuePayload):destinationPath not found!");
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.EnterExit, "End::ConfigurationManager:LoadXML(StringValuePayload stringValuePayload):Load XML");
            }
            catch (Exception e)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::ConfigurationManager:LoadXML(StringValuePayload stringValuePayload):Exception occurred while Loading XML:" +e.Message);
                // Exceptions thrown here reach the notification publisher, or Initialize during
                // the first load.
                throw;
            }
        }



        /// <summary>
        /// Compare XML Object
        /// </summary>
        /// <param name="xdoc"></param>
        /// <param name="isHeartbeatTimeChanged"></param>
        /// <returns></returns>
        private bool Comparexml(XDocument xdoc, out bool isHeartbeatTimeChanged, out bool isScheduleChanged, out bool isUnRegisteredFlagChanged)
        {
            // Checks each setting in the document against ServerConfig and copies over any value
            // that differs. The return value is true if anything changed or any flag, heartbeat or
            // download-count element is missing. The out flags report heartbeat, schedule and
            // unregistered-status changes separately.
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.EnterExit, "Begin::ConfigurationManager:Comparexml(ServerConfig serverConfig, XDocument xdoc, out bool isHeartbeatTimeChanged):Comparing two XMLs");

                var isXMLReloaded = false;
                // Out parameters must be assigned before the method can return; isScheduleChanged
                // is assigned further down, before it is read.
                isUnRegisteredFlagChanged = false;
                isHeartbeatTimeChanged = false;
                var unregistered = from unRegisteredCompare in xdoc.Descendants("UnRegistered")
                                   select unRegisteredCompare.Value.First<char>();

                if (unregistered.Count<char>() > 0)
                {
                    var unregisteredFlag = !string.IsNullOrEmpty(unregistered.First<char>().ToString()) ? unregistered.First<char>().ToString() : "N";
                    // Uses the same rule as the mapping step: anything other than "N" means
                    // unregistered.
                    if (this.ServerConfig.IsUnRegistered != ((unregisteredFlag.Trim() == "N") ? false : true))
                    {
                        this.ServerConfig.IsUnRegistered = ((unregisteredFlag.Trim() == "N") ? false : true);
                        isXMLReloaded = true;
                        isUnRegisteredFlagChanged = true;
                    }
                }
                else
                {
                    // A missing element counts as a change, which makes the caller save the
                    // document even though no value was updated.
                    isXMLReloaded = true;
                }

                var updateRequired = from updateRequiredcompare in xdoc.Descendants("IsAutoUpdateRequired")
                                     select updateRequiredcompare.Value.First<char>();

                if (updateRequired.Count<char>() > 0)
                {
                    string updateRequiredFlag = !string.IsNullOrEmpty(updateRequired.First<char>().ToString()) ? updateRequired.First<char>().ToString() : "N";
                    if (this.ServerConfig.IsAutoUpdateRequired != ((updateRequiredFlag.Trim() == "Y") ? true : false))
                    {
                        this.ServerConfig.IsAutoUpdateRequired = ((updateRequiredFlag.Trim() == "Y") ? true : false);
                        isXMLReloaded = true;
                    }
                }
                else
                {
                    isXMLReloaded = true;
                }

                var ischagnewindow = from changewindowon in xdoc.Descendants("IsChangeWindowOn")
                                     select changewindowon.Value.First<char>();

                if (ischagnewindow.Count<char>() > 0)
                {
                    var isChangeWindowFlag = !string.IsNullOrEmpty(ischagnewindow.First<char>().ToString()) ? ischagnewindow.First<char>().ToString() : "N";
                    if (this.ServerConfig.IsChangewindowOn != ((isChangeWindowFlag.Trim() == "Y") ? true : false))
                    {
                        this.ServerConfig.IsChangewindowOn = ((isChangeWindowFlag.Trim() == "Y") ? true : false);
                        isXMLReloaded = true;
                    }
                }
                else
                {
                    isXMLReloaded = true;
                }

                var isInternalDuplexEnabled = from enableduplex in xdoc.Descendants("IsInternalDuplexEnabled")
                                              select enableduplex.Value.First<char>();

                if (isInternalDuplexEnabled.Count<char>() > 0)
                {
                    var isDuplexEnabled = !string.IsNullOrEmpty(isInternalDuplexEnabled.First<char>().ToString()) ? isInternalDuplexEnabled.First<char>().ToString() : "N";
                    if (this.ServerConfig.IsInternalDuplexEnabled != ((isDuplexEnabled.Trim() == "Y") ? true : false))
                    {
                        this.ServerConfig.IsInternalDuplexEnabled = ((isDuplexEnabled.Trim() == "Y") ? true : false);
                        isXMLReloaded = true;
                    }
                }
                else
                {
                    isXMLReloaded = true;
                }

                var isExternalDuplexEnabled = from enableduplex in xdoc.Descendants("IsExternalDuplexEnabled")
                                              select enableduplex.Value.First<char>();

                if (isExternalDuplexEnabled.Count<char>() > 0)
                {
                    var isDuplexEnabled = !string.IsNullOrEmpty(isExternalDuplexEnabled.First<char>().ToString()) ? isExternalDuplexEnabled.First<char>().ToString() : "N";
                    if (this.ServerConfig.IsExternalDuplexEnabled != ((isDuplexEnabled.Trim() == "Y") ? true : false))
                    {
                        this.ServerConfig.IsExternalDuplexEnabled= ((isDuplexEnabled.Trim() == "Y") ? true : false);
                        isXMLReloaded = true;
                    }
                }
                else
                {
                    isXMLReloaded = true;
                }

                var heartbeatIntervalResult = (from heartbeatscheduletoCompare in xdoc.Descendants("Heartbeat")
                                               select heartbeatscheduletoCompare.Attribute("Period").Value).ToList();

                if (heartbeatIntervalResult.Count() > 0)
                {
                    int heartbeatInterval = 0;
                    // A non-numeric Period compares as 0. If the stored interval is not 0, the
                    // int.Parse below then throws FormatException.
                    int.TryParse(((heartbeatIntervalResult.First()).ToString()), out heartbeatInterval);

                    if (this.ServerConfig.Scheduler.SchedulerHeartbeat.HeartbeatSchedule != heartbeatInterval)
                    {
                        this.ServerConfig.Scheduler.SchedulerHeartbeat.HeartbeatSchedule = int.Parse(((heartbeatIntervalResult.First()).ToString()));
                        isXMLReloaded = true;
                        // Leads CreateXML to publish InitializeHeartbeat so the heartbeat restarts
                        // with the new period.
                        isHeartbeatTimeChanged = true;
                    }
                }
                else
                {
                    isXMLReloaded = true;
                }


                var maximumDownloadCountResult = from downloadCount in xdoc.Descendants("MaximumDownloadCount")
                                                 select downloadCount.Value;

                if (maximumDownloadCountResult.Count<string>() > 0)
                {
                    Int32 downloadCount = 0;
                    string firstResult = maximumDownloadCountResult.First<string>();

                    // As with the heartbeat, text that cannot be parsed compares as 0, while the
                    // assignment below uses int.Parse and throws on it.
                    Int32.TryParse(firstResult, out downloadCount);

                    if (this.ServerConfig.FileVersionChecker.MaximumDownloadCount != downloadCount)
                    {
                        this.ServerConfig.FileVersionChecker.MaximumDownloadCount = int.Parse(firstResult);
                        isXMLReloaded = true;
                    }
                }
                else
                {
                    isXMLReloaded = true;
                }

                // Set to false here and raised by a change in the day slots or in the start or end
                // schedule.
                isScheduleChanged = false;
                var scheduledDays = xdoc.Descendants("Day").Select(days => new
                {
                    Id = days.Attribute("Id").Value,
                    DayName = days.Attribute("DayName").Value,
                    Time = days.Attribute("Time").Value
                });

                // With no Day elements, the day slots are not compared and a missing Day element
                // does not count as a change.
                if (scheduledDays.Count() > 0)
                {
                    // A different number of slots marks the schedule as changed without matching
                    // each entry.
                    if (scheduledDays.Count() != this.ServerConfig.Scheduler.DaySchedules.Count())
                    {
                        isXMLReloaded = true;
                        isScheduleChanged = true;
                    }
                    else
                    {
                        // Each incoming slot must match a stored slot on Id and Time, and DayName
                        // is ignored. Duplicates can hide a change: stored {1 09:00, 2 10:00}
                        // against incoming {1 09:00, 1 09:00} counts as unchanged.
                        foreach (var attributes in scheduledDays)
                        {
                            if (
                                this.ServerConfig.Scheduler.DaySchedules.Where(
                                    o => o.DayId == Int32.Parse(attributes.Id) && o.Time == attributes.Time).Select(
                                        config => new
                                        {
                                            config.DayId,
                                            config.Time
                                        }).Count() == 0)
                            {
                                isXMLReloaded = true;
                                isScheduleChanged = true;
                                break;
                            }
                        }
                    }
                }

                var startdatetimeResultCompare = xdoc.Descendants("StartSchedule").Select(days => new
                {
                    Date = days.Attribute("Date").Value,
                    Month = days.Attribute("Month").Value,
                    Year = days.Attribute("Year").Value,
                    Time = days.Attribute("Time").Value
                }).FirstOrDefault();
                // Time is compared as text, so "9:00" against "09:00" counts as a change even
                // though both parse to the same hour.
                if (startdatetimeResultCompare != null)
                {
                    if (this.ServerConfig.Scheduler.StartScheduleDateTime.StartScheduleDate != Int32.Parse(startdatetimeResultCompare.Date)
                        || this.ServerConfig.Scheduler.StartScheduleDateTime.StartScheduleMonth != Int32.Parse(startdatetimeResultCompare.Month)
                        || this.ServerConfig.Scheduler.StartScheduleDateTime.StartScheduleYear != Int32.Parse(startdatetimeResultCompare.Year)
                        || this.ServerConfig.Scheduler.StartScheduleDateTime.StartScheduleTime != startdatetimeResultCompare.Time)
                    {
                        this.ServerConfig.Scheduler.StartScheduleDateTime.StartScheduleDate = Int32.Parse(startdatetimeResultCompare.Date);
                        this.ServerConfig.Scheduler.StartScheduleDateTime.StartScheduleMonth = Int32.Parse(startdatetimeResultCompare.Month);
                        this.ServerConfig.Scheduler.StartScheduleDateTime.StartScheduleYear = Int32.Parse(startdatetimeResultCompare.Year);
                        this.ServerConfig.Scheduler.StartScheduleDateTime.StartScheduleTime = startdatetimeResultCompare.Time;
                        isXMLReloaded = true;
                        isScheduleChanged = true;
                    }
                }

                var enddatetimeResultCompare = xdoc.Descendants("EndSchedule").Select(days => new
                {
                    Date = days.Attribute("Date").Value,
                    Month = days.Attribute("Month").Value,
                    Year = days.Attribute("Year").Value,
                    Time = days.Attribute("Time").Value
                }).FirstOrDefault();

                if (enddatetimeResultCompare != null)
                {
                    // The end schedule follows the same field-by-field rule as the start, and a
                    // change in it also sets isScheduleChanged.
                    if (this.ServerConfig.Scheduler.EndScheduleDateTime.EndScheduleDate != Int32.Parse(enddatetimeResultCompare.Date)
                        || this.ServerConfig.Scheduler.EndScheduleDateTime.EndScheduleMonth != Int32.Parse(enddatetimeResultCompare.Month)
                        || this.ServerConfig.Scheduler.EndScheduleDateTime.EndScheduleYear != Int32.Parse(enddatetimeResultCompare.Year)
                        || this.ServerConfig.Scheduler.EndScheduleDateTime.EndScheduleTime != enddatetimeResultCompare.Time)
                    {
                        this.ServerConfig.Scheduler.EndScheduleDateTime.EndScheduleDate = Int32.Parse(enddatetimeResultCompare.Date);
                        this.ServerConfig.Scheduler.EndScheduleDateTime.EndScheduleMonth = Int32.Parse(enddatetimeResultCompare.Month);
                        this.ServerConfig.Scheduler.EndScheduleDateTime.EndScheduleYear = Int32.Parse(enddatetimeResultCompare.Year);
                        this.ServerConfig.Scheduler.EndScheduleDateTime.EndScheduleTime = enddatetimeResultCompare.Time;
                        isXMLReloaded = true;
                        isScheduleChanged = true;
                    }
                }

                // The slot list is rebuilt from the incoming Day elements whenever the schedule
                // changed, even if only the start or end moved. With no Day elements, this leaves
                // the list empty.
                if (isScheduleChanged)
                {
                    this.ServerConfig.Scheduler.DaySchedules.Clear();
                    foreach (var attribute in scheduledDays)
                    {
                        this.ServerConfig.Scheduler.DaySchedules.Add(new ServerConfig.TaskScheduler.DaySchedule(Int32.Parse(attribute.Id), attribute.DayName, attribute.Time));
                    }
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.EnterExit, "End::ConfigurationManager:Comparexml(ServerConfig serverConfig, XDocument xdoc, out bool isHeartbeatTimeChanged):End Compared XMLx");
                // True means the caller should save this document.
                return isXMLReloaded;
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::ConfigurationManager:Comparexml(ServerConfig serverConfig, XDocument xdoc, out bool isHeartbeatTimeChanged):Exception occurred while comparing XML");
                throw;
            }
        }        

        /// <summary>
        /// CreateXML
        /// </summary>
        /// <param name="xmlDoc"></param> 
        /// <param name="isHeartbeatTimeChanged"></param>
        /// <param name="isUnRegisteredFlagChanged"></param>
        private void CreateXML(XDocument xmlDoc, bool isHeartbeatTimeChanged, bool isScheduleChanged, bool isUnRegisteredFlagChanged)
        {
            // Saves the document over ServerConfig.xml, then publishes a restart notification for
            // each change flag. The notifications go out even if the folder has disappeared and
            // the save was skipped.
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.EnterExit, "Begin::ConfigurationManager:CreateXML(XDocument xmlDoc, bool isHeartbeatTimeChanged, bool isUnRegisteredFlagChanged):Create New XML");
                if (Directory.Exists(this.destinationPath))
                {
                    // Overwrites the existing file.
                    xmlDoc.Save(this.destinationPath + "\\ServerConfig.xml");
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.EnterExit, "::ConfigurationManager:CreateXML(XDocument xmlDoc, bool isHeartbeatTimeChanged, bool isUnRegisteredFlagChanged):Created New XMLs");
                }
                else
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::ConfigurationManager:CreateXML(XDocument xmlDoc, bool isHeartbeatTimeChanged, bool isUnRegisteredFlagChanged): Config folder doesnt exists");
                }

                // A heartbeat period change publishes InitializeHeartbeat. Its enum is not
                // SendServerConfig, so this class's own subscription ignores it.
                if (isHeartbeatTimeChanged)
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.EnterExit, "::ConfigurationManager:CreateXML(XDocument xmlDoc, bool isHeartbeatTimeChanged, bool isUnRegisteredFlagChanged):Restarting Heartbeat after XML changed");
                    StringValuePayload stringValuePayload = new StringValuePayload();
                    stringValuePayload.StringPayloadEnum = StringValuePayloadEnum.InitializeHeartbeat;
                    NotificationManager.NotificationManager.NotificationManagerInstance.Publish<StringValuePayload>(stringValuePayload);
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.EnterExit, "::ConfigurationManager:CreateXML(XDocument xmlDoc, bool isHeartbeatTimeChanged, bool isUnRegisteredFlagChanged):Restarted Heartbeat after XML changed");
                }

                // A schedule change publishes one ReInitializeTaskAndFireHeartBeat message. If
                // both the heartbeat and the schedule changed, both messages are sent in this
                // order.
                if (isScheduleChanged)
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.EnterExit, "::ConfigurationManager:CreateXML(XDocument xmlDoc, bool isHeartbeatTimeChanged, bool isUnRegisteredFlagChanged):Restarting TaskScheduler after XML changed");
                    // if server Config as changed then publish it so that the task scheduler will recreate the taskscheduler based on new value.
                    var stringValuePayload = new StringValuePayload();
                    stringValuePayload.StringPayloadEnum = StringValuePayloadEnum.ReInitializeTaskAndFireHeartBeat;
                    NotificationManager.NotificationManager.NotificationManagerInstance.Publish<StringValuePayload>(stringValuePayload);
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.EnterExit, "::ConfigurationManager:CreateXML(XDocument xmlDoc, bool isHeartbeatTimeChanged, bool isUnRegisteredFlagChanged):Restarted TaskScheduler after XML changed");
                }

                if (isUnRegisteredFlagChanged)
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.EnterExit, "::ConfigurationManager:CreateXML(XDocument xmlDoc, bool isHeartbeatTimeChanged, bool isUnRegisteredFlagChanged):Restarting service after Unregistered");
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.EnterExit, "::ConfigurationManager:CreateXML(XDocument xmlDoc, bool isHeartbeatTimeChanged, bool isUnRegisteredFlagChanged):Restarted service after Unregistered");
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.EnterExit, "End::ConfigurationManager:CreateXML(XDocument xmlDoc, bool isHeartbeatTimeChanged, bool isUnRegisteredFlagChanged)");
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::ConfigurationManager:CreateXML(XDocument xmlDoc, bool isHeartbeatTimeChanged, bool isUnRegisteredFlagChanged):Exception occurred while Creating XML");
                throw;
            }
        }

        #endregion
    }
}
