/*
 * Tracks a trial licence for the client and keeps the desktop background info in step with it. The
 * constructor reads a clock interval and a background-info folder from app settings, then loads
 * the registration flag and trial figures from the registry. It refreshes the wallpaper config
 * and, if the product is unregistered, starts a repeating timer. Each tick reloads the registry,
 * adds the time since the install date to a baseline, writes the seconds left back to the registry
 * and publishes a balloon message. A LicenseNotification payload with blank text marks the product
 * registered and stops the timer. One shared instance is built lazily through
 * LicenseManagerInstance, and Reset drops it so the next access builds a fresh one.
 */
namespace IXVEVO.NordaVo.ManagementConsole.Client.LicenseManager
{
    #region Namespaces
    using IXVEVO.NordaVo.ManagementConsole.Client.Common;
    using IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoad;
    using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;
    using Microsoft.Practices.Prism.Events;
    using System;
    using System.ComponentModel;
    using System.Configuration;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Timers;
    #endregion


    /// <summary>
    /// Class that inherits IDisposable and Manages All License Functionality
    /// </summary>
    public sealed class LicenseManager : IDisposable
    {
        #region Private Fields
        /// <summary>
        /// These are registry value names used through RegistryClass. TimeRemaining holds the
        /// seconds left as a decimal string, TrialPeriod holds days, and Registered counts as
        /// registered only when it trims to "Y".
        /// </summary>
        private const string TIMEREMAINING = "TimeRemaining";
        private const string TRIALPERIODKEY = "TrialPeriod";
        private const string REGISTERED = "Registered";


        /// <summary>
        /// Volatile, so the unlocked first null check in LicenseManagerInstance sees a fully
        /// published reference.
        /// </summary>
        private static volatile LicenseManager instance;
        /// <summary>
        /// Guards both creation in the LicenseManagerInstance getter and clearing in Reset, so the
        /// two cannot interleave.
        /// </summary>
        private static object syncRoot = new Object();
        /// <summary>
        /// Only EnableTimer creates this timer, and DisableTimer sets it back to null; it stays
        /// null while the product is registered.
        /// </summary>
        private Timer licenseTimer;
        private bool isRegistered = false;

        /// <summary>
        /// trialPeriod is in days and timeRemaining in seconds. secondsLapsed is a baseline fixed
        /// at construction that each tick adds to the time elapsed since the install date.
        /// </summary>
        decimal trialPeriod;
        decimal timeRemaining;
        decimal secondsLapsed;

        /// <summary>
        /// Initial value to be assigne to license manager clock to tick. default 24 hours.
        /// </summary>
        private int timerIntervalInMilliSeconds = 86400000;

        /// <summary>
        /// Folder holding the .bgi files and Wallpaper.bat, stored upper-cased from the BgInfoPath
        /// app setting.
        /// </summary>
        private string backgroundInfoPath = string.Empty;

        #endregion

        #region Constructor
        /// <summary>
        /// Private Constructor for Singleton Class Implementation
        /// </summary>
        private LicenseManager()
        {
            // A failure here goes through the default exception policy and is rethrown. The getter
            // then never assigns instance, so the next access tries construction again.
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General_Msg, "Begin::LicenseManager::LicenseManager()");

                // Fetch Timer Clock Interval. In Ms.
                string intervalMsString = (ConfigurationManager.AppSettings["LicenseManagerClockInterval"] ?? string.Empty).ToUpper();

                // Unlike the interval setting, this one has no fallback: a missing BgInfoPath key
                // throws here and fails construction.
                backgroundInfoPath = ConfigurationManager.AppSettings["BgInfoPath"].ToUpper();

                // A missing or empty setting falls back to 86400000 ms, which is 24 hours.
                // Non-numeric text makes int.Parse throw FormatException.
                intervalMsString = string.IsNullOrEmpty(intervalMsString) ? "86400000" : intervalMsString;
                timerIntervalInMilliSeconds = int.Parse(intervalMsString);

                // This must run before ChangeWallpaper and the IsRegistered test below, because it
                // sets the registration flag and loads trialPeriod and timeRemaining.
                LoadLatestRegistryValues();

                // Change wallpaper if required
                ChangeWallpaper();

                // Example: with a 30-day trial and 864000 seconds (10 days) stored as remaining,
                // totalTrialSeconds is 2592000 and secondsLapsed becomes 1728000. A stored
                // remaining of zero, or none at all, leaves the baseline at 0.
                if (!IsRegistered)
                {
                    secondsLapsed = 0;

                    // Calculate total trial seconds.
                    decimal totalTrialSeconds = trialPeriod * 24 * 60 * 60;

                    // If Successfully Read Time Apply Time
                    if (timeRemaining != 0)
                    {
                        secondsLapsed = totalTrialSeconds - timeRemaining;

                    }
                    // If Not Intitialize to Max Trial Limit in Seconds
                    else
                    {
                        secondsLapsed = 0;
                    }

                    // EnableTimer reads the Registered value from the registry again and only
                    // creates the timer if it still is not "Y".
                    EnableTimer();
                }

                // register event notifications 
                NotificationManager.NotificationManager.NotificationManagerInstance.Unsubscribe<StringValuePayload>(this.SetRegistrationStatus);
                // The handler runs on a background thread, and the filter passes only
                // LicenseNotification payloads. Passing false for keepSubscriberReferenceAlive
                // makes Prism hold the subscriber by a weak reference.
                NotificationManager.NotificationManager.NotificationManagerInstance.Subscribe<StringValuePayload>(this.SetRegistrationStatus,
                    ThreadOption.BackgroundThread, false,
                    (StringValuePayload i) => i.StringPayloadEnum == StringValuePayloadEnum.LicenseNotification);

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General_Msg, "End::LicenseManager::LicenseManager()");

            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.Default);
                // The rethrow makes the getter fail, so callers see the construction error.
                throw;
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Initializes this singleton instance of the license manager class. Thread Safe.
        /// </summary>
        public static LicenseManager LicenseManagerInstance
        {
            // Double-checked locking: once the instance exists, the outer check skips the lock
            // entirely.
            get
            {
                // Double Lock
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Informational_Msg, "LicenseManager:LicenseManagerInstance:Creating License Manager Instance");

                            // The whole constructor runs inside the lock. That includes the
                            // registry reads, the wallpaper batch run and the timer start, so
                            // other callers of the getter wait for all of it.
                            instance = new LicenseManager();

                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Informational_Msg, "LicenseManager:LicenseManagerInstance:Created License Manager Instance");
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is registered.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is registered; otherwise, <c>false</c>.
        /// </value>
        public bool IsRegistered
        {
            get
            {
                return isRegistered;
            }

            // The setter acts only on a real change, so the wallpaper script runs only on a
            // transition. Assigning the same value does nothing, which is why the constructor
            // calls ChangeWallpaper itself.
            set
            {
                if (isRegistered != value)
                {
                    isRegistered = value;

                    //  Change wallpaper if required
                    ChangeWallpaper();
                }
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Resets this instance.
        /// </summary>
        public void Reset()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General_Msg, "Begin::LicenseManager:Reset()");

                // The timer is stopped and the static reference cleared under the same lock the
                // getter uses. The next LicenseManagerInstance access then constructs again and
                // re-reads the registry and settings.
                lock (syncRoot)
                {
                    DisableTimer();
                    instance = null;

                    // need collection to destroy instance as pbject is still active and referenced.
                    GC.Collect();
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General_Msg, "End::LicenseManager:Reset()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error_Msg, "Error::LicenseManager:Reset():" + ex.Message);

                throw;
            }
        }
        #endregion

        #region IDisposable

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Dispose releases only the timer. It neither sets licenseTimer to null nor clears the
            // shared instance.
            this.Dispose(true);

            // Suppress Finalize.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the specified disposing.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        private void Dispose(bool disposing)
        {
            // The timer is the only disposable member, so it is released only on the explicit
            // dispose path.
            if (disposing && licenseTimer != null)
                licenseTimer.Dispose();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Sets the registration status.
        /// </summary>
        /// <param name="stringValuePayload">The string value payload.</param>
        private void SetRegistrationStatus(StringValuePayload stringValuePayload)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General_Msg, "Begin::LicenseManager:SetRegistrationStatus()");

                // Only text that is blank after trimming counts as registration; any other text is
                // ignored. A null StringValue throws and lands in the catch below.
                if (stringValuePayload.StringValue.Trim() == string.Empty)
                {
                    // The flag is set first, so the setter swaps the wallpaper to the registered
                    // config, and then the timer is stopped so no further ticks publish trial
                    // messages.
                    IsRegistered = true;

                    DisableTimer();

                    // Run Client Services
                    RunClientServices();
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General_Msg, "End::LicenseManager:SetRegistrationStatus()");

            }
            catch (Exception ex)
            {
                // Errors are logged and handled but not rethrown, because this is an event handler
                // running on a background thread.
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error_Msg, "Error::LicenseManager:SetRegistrationStatus():" + ex.Message);

                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.Default);
            }
        }

        /// <summary>
        /// Loads the latest registry values.
        /// </summary>
        private void LoadLatestRegistryValues()
        {
            // Both the constructor and every timer tick call this method, so registration done
            // elsewhere is picked up on the next tick.
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General_Msg, "Begin::LicenseManager:LoadLatestRegistryValues()");

                CheckRegistrationStatus();

                // When registered, trialPeriod and timeRemaining are left untouched and keep
                // whatever they held before.
                if (IsRegistered)
                {
                    // refrence depends on value so it shouldn't be null
                    if (licenseTimer != null)
                    {
                        DisableTimer();
                    }
                }
                else
                {
                    string timeRemainingString = RegistryClass.RegClassInstance.GetRegistryFieldValue(TIMEREMAINING);

                    // An empty or missing value parses as "0". Non-numeric text makes
                    // decimal.Parse throw FormatException, which is logged and rethrown to the
                    // caller.
                    string trialPeriodString = RegistryClass.RegClassInstance.GetRegistryFieldValue(TRIALPERIODKEY);

                    // Read Licence Container trial Period from registry. Sets tiral period to 0. if registry not present.
                    trialPeriod = decimal.Parse(string.IsNullOrEmpty(trialPeriodString) ? "0" : trialPeriodString.Trim());

                    // If no prior time exists check Start with Zero as time remaining
                    timeRemaining = decimal.Parse(string.IsNullOrEmpty(timeRemainingString) ? "0" : timeRemainingString.Trim());
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General_Msg, "End::LicenseManager:LoadLatestRegistryValues()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error_Msg, "Error::LicenseManager:LoadLatestRegistryValues():" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Checks the registration status.
        /// </summary>
        private void CheckRegistrationStatus()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General_Msg, "Begin::LicenseManager:CheckRegistrationStatus()");

                // The comparison is exact after trimming, so "y" or "Yes" count as unregistered.
                // The assignment goes through the property, so a change here also redraws the
                // wallpaper.
                IsRegistered = RegistryClass.RegClassInstance.GetRegistryFieldValue(REGISTERED).Trim() == "Y" ? true : false;

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General_Msg, "End::LicenseManager:CheckRegistrationStatus()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error_Msg, "Error::LicenseManager:CheckRegistrationStatus():" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Validates the trial period.
        /// </summary>
        /// <param name="secondsLapsed">The seconds lapsed.</param>
        private void ValidateTrialPeriod(decimal secondsLapsed)
        {
            // Example: a 30-day trial gives 2592000 seconds; with 2000000 lapsed, timeRemaining is
            // 592000. That value is written to the registry and shown in the balloon. Negative
            // results are stored as they are.
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General_Msg, "Begin::LicenseManager:ValidateTrialPeriod()");

                ///  Calculate Remaining Trial Period
                decimal totalTrialSeconds = trialPeriod * 24 * 60 * 60;
                // This overwrites the timeRemaining field, which later reads of the registry and
                // the balloon text both use.
                timeRemaining = totalTrialSeconds - secondsLapsed;

                //  Write time lapsed status to registry
                WriteElapsedTimeToRegistry(timeRemaining.ToString());

                //  Do Stuff. Send Notification to UI
                SendBalloonNotification(timeRemaining.ToString());

                //  IF Expired Kill Services
                if (timeRemaining <= 0)
                {
                    // This runs only once the remaining time reaches zero or goes below it.
                    KillClientServices();
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General_Msg, "End::LicenseManager:ValidateTrialPeriod()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error_Msg, "Error::LicenseManager:ValidateTrialPeriod():" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Sends the balloon notification.
        /// </summary>
        /// <param name="timeRemaining">The time remaining.</param>
        private void SendBalloonNotification(string timeRemaining)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General_Msg, "Begin::LicenseManager:SendBalloonNotification()");

                // This string parameter hides the timeRemaining field, so everything in this
                // method works on the passed-in text. Blank text is treated as "0".
                timeRemaining = (timeRemaining.ToString().Trim() == string.Empty ? "0" : timeRemaining.ToString().Trim());

                string message = string.Empty;

                // Exactly zero is not below zero, so it falls into the else branch and reports
                // "today".
                if (double.Parse(timeRemaining.ToString().Trim()) < 0)
                {
                    message = "Unregistered server. Your trial period expired. Please register immediately.";
                }
                else
                {
                    // Seconds are converted to days, and Convert.ToInt32 rounds half to even. For
                    // example, 592000 seconds is 6.85 days, which rounds to 7 and gives "7 days".
                    // 129600 seconds is 1.5 days, which rounds to 2. 86400 seconds gives 1, which
                    // is not above 1, so the message says "today".
                    double remainingDays = double.Parse(timeRemaining) / 60 / 60 / 24;

                    if (Convert.ToInt32(remainingDays) > 1)
                    {
                        message = "Unregistered server. Your trial period will expire in " + Convert.ToInt32(remainingDays).ToString() + " days. Please register immediately.";
                    }
                    else
                    {
                        message = "Unregistered server. Your trial period will expire today. Please register immediately.";
                    }
                }

                // Every trial message goes out as an ErrorMessage balloon with the general panel
                // made visible, whatever the time left.
                BalloonNotificationPayload payLoad = new BalloonNotificationPayload();

                payLoad.NotificationType = BalloonPayloadNotificationType.ErrorMessage;
                payLoad.Message = message;
                payLoad.GeneralpanelVisibleTrueFalse = true;

                NotificationManager.NotificationManager.NotificationManagerInstance.Publish(payLoad);

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General_Msg, "End::LicenseManager:SendBalloonNotification()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error_Msg, "Error::LicenseManager:SendBalloonNotification():" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Kills the client services.
        /// </summary>
        private void KillClientServices()
        {

        }

        /// <summary>
        /// Stops the service.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        private void StopService(string serviceName)
        {

        }

        /// <summary>
        /// Runs the client services.
        /// </summary>
        private void RunClientServices()
        {

        }

        /// <summary>
        /// Runs the service.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        private void RunService(string serviceName)
        {

        }

        /// <summary>
        /// Called when [timed event].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ElapsedEventArgs"/> instance containing the event data.</param>
        private void OnTimedEvent(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer raises this on a thread-pool thread. Exceptions are logged and
            // handled without rethrowing, so the timer keeps firing.
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General_Msg, "Begin::LicenseManager:OnTimedEvent()");

                // Reloading first means a registration recorded in the registry since the last
                // tick takes the else branch and stops the timer.
                LoadLatestRegistryValues();

                if (!IsRegistered)
                {
                    // Calculate Seconds Lapsed
                    DateTime dateTimeNow = DateTime.Now;
                    // InstallDate must be month/day/year with a four-digit year. Any other format
                    // throws FormatException, and the catch below ends the tick without updating
                    // anything.
                    DateTime installationDate = DateTime.ParseExact(RegistryClass.RegClassInstance.GetRegistryFieldValue("InstallDate"),
                        "M/d/yyyy",
                        CultureInfo.InvariantCulture);
                    // The result is local time now minus midnight of the install date, so the
                    // delta counts whole days since install plus today's time of day.
                    TimeSpan timeDelta = dateTimeNow.Subtract(installationDate);

                    // Example: a baseline of 1728000 seconds plus 86400 seconds since install
                    // gives 1814400, which is passed on as the lapsed total.
                    decimal totalSecondsLapsed = secondsLapsed + (decimal)timeDelta.TotalSeconds;

                    ValidateTrialPeriod(totalSecondsLapsed);
                }
                else
                {
                    // Disable Timer
                    DisableTimer();
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General_Msg, "End::LicenseManager:OnTimedEvent()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error_Msg, "Error::LicenseManager:OnTimedEvent():" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.Default);
            }
        }

        /// <summary>
        /// Writes the elapsed time to registry.
        /// </summary>
        /// <param name="elapsedTimeInSeconds">The elapsed time in seconds.</param>
        private void WriteElapsedTimeToRegistry(string elapsedTimeInSeconds)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General_Msg, "Begin::LicenseManager:WriteElapsedTimeToRegistry()");

                // The value stored here is the remaining seconds that ValidateTrialPeriod
                // computes, not the elapsed seconds.
                RegistryClass.RegClassInstance.EditFieldValue(TIMEREMAINING, elapsedTimeInSeconds.Trim());

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General_Msg, "End::LicenseManager:WriteElapsedTimeToRegistry()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error_Msg, "Error::LicenseManager:WriteElapsedTimeToRegistry():" + ex.Message);

                throw;
            }
        }

        /// <summary>
        /// Enables the Tmer <c>secondsTimer</c> ..
        /// </summary>
        private void EnableTimer()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Informational_Msg, "Begin::LicenseManager:EnableTimer()");

                // This checks the registry flag directly rather than IsRegistered, so a flag
                // written between load and enable still prevents the timer.
                if(RegistryClass.RegClassInstance.GetRegistryFieldValue(REGISTERED).Trim() != "Y")
                {
                    //Create the timer only if product isn't registered
                    licenseTimer = new System.Timers.Timer();
                    // The handler is attached before the timer is enabled. The first tick comes
                    // after one full interval, and AutoReset keeps it repeating.
                    licenseTimer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
                    licenseTimer.Interval = timerIntervalInMilliSeconds; // Check Interval is every 24 hours or whatever is indicated in config (refer constructor)
                    licenseTimer.Enabled = true;
                    // This refers to the timer at this point; the instance field is what keeps it
                    // reachable afterward.
                    GC.KeepAlive(licenseTimer);
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Informational_Msg, "End::LicenseManager:EnableTimer()");

            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error_Msg, "Error::LicenseManager:EnableTimer():" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Disables the Timer <c>secondsTimer</c> ..
        /// </summary>
        private void DisableTimer()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Informational_Msg, "Begin::LicenseManager:DisableTimer()");

                // The null check makes repeated calls, and calls when no timer was ever created, a
                // no-op.
                if (licenseTimer != null)
                {
                    licenseTimer.Enabled = false;
                    licenseTimer.Close();
                    licenseTimer.Dispose();
                    // Clearing the reference lets LoadLatestRegistryValues and Dispose skip the
                    // timer, and lets EnableTimer create a new one.
                    licenseTimer = null;
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Informational_Msg, "End::LicenseManager:DisableTimer()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error_Msg, "Error::LicenseManager:DisableTimer():" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Changes the wallpaper.
        /// </summary>
        private void ChangeWallpaper()
        {
            try
            {
                // Only an InstallTypeSWOnly value of "1" skips the wallpaper work. Any other
                // value, including empty, carries on.
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General_Msg, "Begin::LicenseManager:ChangeWallpaper()");

                //If installation is for software install Type do not perform any Background Info
                if (RegistryClass.RegClassInstance.GetRegistryFieldValue("InstallTypeSWOnly").ToUpper().Trim() != "1")
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.General_Msg, "Info::LicenseManager:ChangeWallpaper():Info:Install type NOT software only. Changing wallpaper.(BgInfo)");

                    // A registered product copies Config-reg.bgi over Config.bgi, and an
                    // unregistered one copies Config-unreg.bgi. The target is deleted first
                    // because File.Copy without overwrite throws if the target already exists.
                    string sourcePath = "Config-reg.bgi";
                    string destinationPath = "Config-unreg.bgi";
                    string destinationFileName = "Config.bgi";

                    // This reads the field, which the IsRegistered setter has already updated
                    // before calling this method.
                    if (isRegistered)
                    {
                        if (File.Exists(backgroundInfoPath + "\\" + destinationFileName))
                        {
                            File.Delete(backgroundInfoPath + "\\" + destinationFileName);
                        }

                        File.Copy(backgroundInfoPath + "\\" + sourcePath, backgroundInfoPath + "\\" + destinationFileName);
                    }
                    else
                    {
                        if (File.Exists(backgroundInfoPath + "\\" + destinationFileName))
                        {
                            File.Delete(backgroundInfoPath + "\\" + destinationFileName);
                        }

                        File.Copy(backgroundInfoPath + "\\" + destinationPath, backgroundInfoPath + "\\" + destinationFileName);
                    }

                    // Wallpaper.bat runs with no shell and no window. Reading standard output to
                    // the end blocks until the script closes its output, so the caller waits for
                    // the wallpaper change to finish.
                    using (Process changeWallpaperProcess = new Process())
                    {
                        ProcessStartInfo wallpaperChangeStartInfo = new ProcessStartInfo(backgroundInfoPath + "\\" + "Wallpaper.bat");
                        wallpaperChangeStartInfo.UseShellExecute = false;
                        wallpaperChangeStartInfo.RedirectStandardInput = true;
                        wallpaperChangeStartInfo.RedirectStandardError = true;
                        wallpaperChangeStartInfo.RedirectStandardOutput = true;
                        wallpaperChangeStartInfo.CreateNoWindow = true;

                        changeWallpaperProcess.StartInfo = wallpaperChangeStartInfo;
                        changeWallpaperProcess.Start();
                        changeWallpaperProcess.StandardOutput.ReadToEnd();
                        changeWallpaperProcess.Dispose();
                    }
                }
                else
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.General_Msg, "Info::LicenseManager:ChangeWallpaper():Info:Install type software only. skipping change wallpaper.(BgInfo)");
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General_Msg, "End::LicenseManager:ChangeWallpaper()");
            }
            catch (Exception ex)
            {
                // Errors are logged and handled without rethrowing, so a missing .bgi file or
                // batch failure does not stop construction or a change of registration state.
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error_Msg, "Error::LicenseManager:ChangeWallpaper():" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.Default);
            }
        }
        #endregion
    }

}
