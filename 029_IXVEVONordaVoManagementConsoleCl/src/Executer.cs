/*
 * Runs the install step for a downloaded client update through a single shared Executer that
 * reacts to notifications on background threads. A version-status notice makes
 * CheckInstallationStatus or CheckInCompleteInstallationStatus check the package folder and mark
 * the registry Scheduled. Inside the allowed schedule window, the launch is then either requested
 * at once through StartExecution or, when a user is logged in, the users are prompted and timers
 * wait for their install-now or postpone answers. Progress comes back as registry-status notices.
 * A finished backup runs the setup executable, and the installation outcome becomes version XML,
 * registry, server and balloon updates, while a countdown kept in the registry reports a timeout.
 * The methods share the current version objects, the version number, the package path, the answer
 * table and three timers, and UpdateStatus needs versionInfoforSchedule to have been set by one of
 * the two check methods first.
 */
namespace IXVEVO.NordaVo.ManagementConsole.Client.Executer
{
    using System;
    using System.Collections;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.IO.Compression;
    using System.Threading;
    using System.Timers;
    using Cassia;
    using IXVEVO.NordaVo.ManagementConsole.Client.Common;
    using IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoad;
    using IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoads;
    using IXVEVO.NordaVo.ManagementConsole.Client.ConfigManager;
    using IXVEVO.NordaVo.ManagementConsole.Client.NotificationManager;
    using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;

    /// <summary>
    /// Executer class
    /// </summary>
    public class Executer
    {
        /// <summary>
        /// Singleton instance for execute
        /// </summary>
        private static volatile Executer instance;

        /// <summary>
        /// Static thread handler
        /// </summary>
        private static object syncRootForControllerInstance = new object();

        /// <summary>
        /// Current version number
        /// </summary>
        private string currVersionNum = string.Empty;

        /// <summary>
        /// Extract path
        /// </summary>
        private string extractPath = string.Empty;

        /// <summary>
        /// Version information
        /// </summary>
        private VersionInfo versionInfo;

        /// <summary>
        /// Version information for Schedule
        /// </summary>
        private VersionInfo versionInfoforSchedule;

        /// <summary>
        /// Exe Name
        /// </summary>
        private string installExeName = string.Empty;

        /// <summary>
        /// Destination path
        /// </summary>
        private string destinationPath = string.Empty;

        /// <summary>
        /// User login off flag
        /// </summary>
        private bool userloggedoff;

        /// <summary>
        /// User answer for postpone interval
        /// </summary>
        private System.Timers.Timer postponeTimer;

        /// <summary>
        /// Countdown timer for triggering execution
        /// </summary>
        private System.Timers.Timer installationTimer;

        /// <summary>
        /// Installation wait timer
        /// </summary>
        private System.Timers.Timer installationWaitTimer;

        /// <summary>
        /// installation timeout time remaining
        /// </summary>
        private double timeRemaining;

        /// <summary>
        /// installation timeout seconds lapsed
        /// </summary>
        private double secondsLapsed;

        /// <summary>
        /// installation total timeout interval
        /// </summary>
        private double totalSeconds;

        /// <summary>
        /// Hashtable for getting logged in user responce for installation
        /// </summary>
        private Hashtable loggedInUserResponseForInstallation;

        /// <summary>
        /// Thread handler
        /// </summary>
        private static object hashTableSync = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="Executer"/> class.
        /// </summary>
        private Executer()
        {
            // Subscribing in the constructor means the first read of ExecuterInstance already has
            // every handler wired. A failure here is logged and passed to the exception policy
            // rather than thrown, so the singleton can still be created with only some of its
            // subscriptions in place, or none.
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "Begin::Executer:Executer()");
                this.Subscribe();

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "End::Executer:Executer()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::Executer:Executer():Exception occurred while intializing in constructor" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.ClientPublicMethods);
            }
        }

        /// <summary>
        /// Gets ExecuterInstance
        /// </summary>
        public static Executer ExecuterInstance
        {
            get
            {
                // Double-checked creation. The outer test skips the lock once the instance exists.
                // The inner test under syncRootForControllerInstance stops two threads that both
                // saw null from each building an Executer. The volatile field makes the finished
                // reference visible to the lock-free outer test on other threads.
                if (instance == null)
                {
                    lock (syncRootForControllerInstance)
                    {
                        if (instance == null)
                        {
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Information, "Executer:ExecuterInstance:Creating new Executer Instance");
                            instance = new Executer();
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Information, "Executer:ExecuterInstance:Created new Executer Instance successfully");
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Initializes instance
        /// </summary>
        public void Initialize()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "Begin::Executer:Initialize()");
                // Calling Subscribe a second time does not double the handlers, because Subscribe
                // unsubscribes each one before subscribing it again. It does replace postponeTimer
                // with a fresh, stopped timer.
                this.Subscribe();
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "End::Executer:Initialize()");
            }
            catch
            {
                // Unlike the constructor, which only logs, this rethrows, so the caller of
                // Initialize learns that subscribing failed.
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::Executer:Subscribe():Exception occurred while subscribing Executer");
                throw;
            }
        }

        /// <summary>
        /// This method will be called for anything needs to be done after the version detection has been performed.
        /// Ex : Notification , execution , update server etc.. Can be used accordingly
        /// </summary>
        /// <param name="versionInfo">version info object</param>
        public void CheckInstallationStatus(VersionInfo versionInfo)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Information, "Begin::Executer:CheckInstallationStatus()");
                // versionInfoforSchedule is the object that UpdateStatus and
                // CheckIfInstallationPossible read, so it is set before any status update below.
                // currVersionNum then names the version in every later server message and balloon
                // until the next call replaces it.
                this.versionInfoforSchedule = versionInfo;
                this.currVersionNum = versionInfo.VersionNumber;

                // When the configuration knows no versions, nothing is done at all, whatever
                // status the incoming version has.
                if (ConfigurationManager.ConfigurationManagerInstance.NordaVoVersionDetail.VersionInfoList.Count > 0)
                {
                    // Pending means the package has not been launched yet. The folder is checked,
                    // the registry is marked Scheduled, and the launch then depends on the
                    // schedule window and on whether a user is logged in.
                    if (versionInfo.ExecutionStatus == VersionExecutionStatus.Pending)
                    {
                        if (versionInfo != null)
                        {
                            this.versionInfo = versionInfo;
                        }

                        // This local destinationPath hides the field of the same name and is used
                        // only to check the folder. The field itself is filled later by
                        // StartExecution.
                        string destinationPath = string.Empty;
                        string versionno = string.Empty;

                        versionno = versionInfo.VersionNumber;

                        // Only the first file entry is looked at, because both branches break. Its
                        // LocalName is cut at the first ".exe" and keeps what comes before it:
                        // C:\Pkg\1.2.exe gives C:\Pkg\1.2, and a name without ".exe" is used
                        // whole. With an empty file list the path stays empty, Directory.Exists
                        // returns false for an empty string, and the not-found branch below is
                        // taken.
                        foreach (FileDetail fileDetail in versionInfo.FileDetailList)
                        {
                            int i = fileDetail.LocalName.IndexOf(".exe");

                            if (i != -1)
                            {
                                destinationPath = fileDetail.LocalName.Remove(i);
                                break;
                            }
                            else
                            {
                                destinationPath = fileDetail.LocalName;
                                break;
                            }
                        }

                        // When the folder does not exist, this version ends here. Its status
                        // becomes Error in memory and in the version XML, the registry gets
                        // Not_Installed, the server gets a ValidationFailed error and a balloon
                        // tells the user. The method then returns before the Scheduled flag is
                        // written.
                        if (!Directory.Exists(destinationPath))
                        {
                            this.UpdateStatus(versionno, VersionExecutionStatus.Error, Installation_Status.Not_Installed);
                            this.UpdateServer("Setup file path '" + destinationPath + "' not found!", versionno, false, NotificationErrorType.ValidationFailed);

                            BalloonNotificationPayload balloonNotificationPayload11 = new BalloonNotificationPayload();
                            balloonNotificationPayload11.NotificationType = BalloonPayloadNotificationType.NewError;
                            balloonNotificationPayload11.Message = "IXVEVO DC v" + versionno + " Setup file path not found!";
                            balloonNotificationPayload11.GeneralpanelVisibleTrueFalse = true;
                            NotificationManager.NotificationManagerInstance.Publish<BalloonNotificationPayload>(balloonNotificationPayload11);

                            // The path goes through isValidMessage before logging, so a carriage
                            // return or line feed inside it cannot split the log entry.
                            string versionno2 = this.isValidMessage(destinationPath);
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Information, "Error::Executer:CheckInstallationStatus() : Setup file path '" + versionno2 + "' not found!");
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "End::Executer:CheckInstallationStatus()");
                            return;
                        }

                        // Scheduled is written before the schedule and login checks. It is the
                        // registry value that the Scheduled branches below, and those in
                        // CheckInCompleteInstallationStatus, answer by running these same checks
                        // again.
                        RegistryClass.RegClassInstance.EditFieldValue("Installation_Status", Installation_Status.Scheduled.ToString());

                        // Outside the schedule window the package stays Pending and Scheduled, and
                        // only an information notice and a balloon are sent. Inside the window,
                        // with no user logged in the launch is requested at once. With a user
                        // logged in, IsuserloggedIn has already started the wait timer and the
                        // prompt, so nothing more happens here.
                        if (this.IsScheduledDay())
                        {
                            if (!this.IsuserloggedIn(versionInfo))
                            {
                                this.StartExecution(versionInfo);
                            }
                            else
                            {
                                ////no usererror notification should be given to user.
                            }
                        }
                        else
                        {
                            this.UpdateInformationToServer("Installation postponed to next schedule window.", this.currVersionNum, NotificationEventType.Success);
                            BalloonNotificationPayload balloonNotificationPayload22 = new BalloonNotificationPayload();
                            balloonNotificationPayload22.NotificationType = BalloonPayloadNotificationType.Information;
                            balloonNotificationPayload22.Message = "IXVEVO DC v" + this.currVersionNum + " installation postponed to next schedule window.";
                            balloonNotificationPayload22.GeneralpanelVisibleTrueFalse = true;
                            NotificationManager.NotificationManagerInstance.Publish<BalloonNotificationPayload>(balloonNotificationPayload22);
                        }
                    }
                    else if (versionInfo.ExecutionStatus == VersionExecutionStatus.InProgress)
                    {
                        //// registry status is checked for completion of installation
                        string status = RegistryClass.RegClassInstance.GetRegistryFieldValue("Installation_Status");

                        //// Completed
                        if (status == Installation_Status.Installed.ToString())
                        {
                            // In this InProgress branch the version was launched earlier, and the
                            // registry value decides the outcome. Installed marks the version
                            // Completed, reports success to the server, publishes LSR_CancelOff
                            // and shows a balloon.
                            this.UpdateStatus(this.currVersionNum, VersionExecutionStatus.Completed, Installation_Status.Installed);
                            this.UpdateServer("Setup completed successfully", this.currVersionNum, true, NotificationErrorType.NotSet);

                            StringValuePayload stpayloadLSR = new StringValuePayload();
                            stpayloadLSR.StringValue = string.Empty;
                            stpayloadLSR.StringPayloadEnum = StringValuePayloadEnum.LSR_CancelOff;
                            NotificationManager.NotificationManagerInstance.Publish<StringValuePayload>(stpayloadLSR);

                            BalloonNotificationPayload balloonNotificationPayload = new BalloonNotificationPayload();
                            balloonNotificationPayload.NotificationType = BalloonPayloadNotificationType.Information;
                            balloonNotificationPayload.Message = "Setup of the version " + this.currVersionNum + " is successfully completed.";
                            balloonNotificationPayload.GeneralpanelVisibleTrueFalse = true;
                            NotificationManager.NotificationManagerInstance.Publish<BalloonNotificationPayload>(balloonNotificationPayload);
                        }

                        //// failed due to Installation Execution Exception'4'
                        else if (status == Installation_Status.Error.ToString())
                        {
                            // An Error registry value turns the version to Error, puts
                            // InstallationExecutionException on the incoming object and reports
                            // the failure to the server with that error type.
                            this.UpdateStatus(this.currVersionNum, VersionExecutionStatus.Error, Installation_Status.Error);
                            versionInfo.ExecutionErrorInfo = NotificationErrorType.InstallationExecutionException;
                            this.UpdateServer("Setup Failed", this.currVersionNum, false, NotificationErrorType.InstallationExecutionException);

                            BalloonNotificationPayload balloonNotificationPayload1 = new BalloonNotificationPayload();
                            balloonNotificationPayload1.NotificationType = BalloonPayloadNotificationType.Information;
                            balloonNotificationPayload1.Message = "Setup of the version " + this.currVersionNum + " is failed.";
                            balloonNotificationPayload1.GeneralpanelVisibleTrueFalse = true;
                            NotificationManager.NotificationManagerInstance.Publish<BalloonNotificationPayload>(balloonNotificationPayload1);
                            // Backup_Restore_Status is reset to NotPerformed, a value on which
                            // BackupRestoreStatusNotification takes no action.
                            RegistryClass.RegClassInstance.EditFieldValue("Backup_Restore_Status", Backup_Restore_Status.NotPerformed.ToString());
                            if (Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\ConfigFiles"))
                            {
                            }
                        }

                        //// InProgess
                        else if (status == Installation_Status.InProgress.ToString())
                        {
                            // The install is still running, so the timeout countdown is attached.
                            // The remaining time comes from the InstallationTimeout registry
                            // value, so a newly started process continues the countdown from what
                            // an earlier one left there instead of from the full timeout.
                            this.EnableInstallationTimer();
                        }

                        //// Setup Not Yet done
                        else if (status == Installation_Status.Not_Installed.ToString())
                        {
                            ////No actio is neede by exec service. Everything will be checked try logic and download started
                        }

                        //// Scheduled -Means already a Uninterruted call done without user logged in
                        else if (status == Installation_Status.Scheduled.ToString())
                        {
                            // Scheduled under an InProgress version repeats the Pending decision.
                            // Inside the window with nobody logged in the launch is requested,
                            // with someone logged in the prompt cycle starts, and outside the
                            // window the postponement is announced.
                            if (this.IsScheduledDay())
                            {
                                if (!this.IsuserloggedIn(versionInfo))
                                {
                                    this.StartExecution(versionInfo);
                                }
                                else
                                {
                                    ////no usererror notification should be given to user.
                                }
                            }
                            else
                            {
                                this.UpdateInformationToServer("Installation postponed to next schedule window.", this.currVersionNum, NotificationEventType.Success);
                                BalloonNotificationPayload balloonNotificationPayload2 = new BalloonNotificationPayload();
                                balloonNotificationPayload2.NotificationType = BalloonPayloadNotificationType.Information;
                                balloonNotificationPayload2.Message = "IXVEVO DC v" + this.currVersionNum + " installation postponed to next schedule window.";
                                balloonNotificationPayload2.GeneralpanelVisibleTrueFalse = true;
                                NotificationManager.NotificationManagerInstance.Publish<BalloonNotificationPayload>(balloonNotificationPayload2);
                            }
                        }
                    }
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Information, "End::Executer:CheckInstallationStatus()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::Executer:CheckInstallationStatus(VersionInfo versionInfo):Exception occurred while starting Setup" + ex.Message);
                // Failures anywhere in the check, including those thrown by IsuserloggedIn,
                // IsScheduledDay or the registry, are logged and handed to the exception policy
                // instead of being thrown back onto the notification thread.
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.ClientPublicMethods);
            }
        }

        /// <summary>
        /// This method returns the user login status whether user is loggedin or logged out
        /// </summary>
        /// <param name="versionInfo">version information object</param>
        /// <returns>whether user has logged in or not</returns>
        private bool IsuserloggedIn(VersionInfo versionInfo)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "Begin::Executer:isuserloggedIn()");

                // Only when a user is logged in does this method do more than log. It then builds
                // a response table, restarts the wait timer and may prompt the users. With nobody
                // logged in it just returns false, and each caller then requests the launch.
                if (IXVEVO.NordaVo.ManagementConsole.Client.Common.Utility.UtilityInstance.IsUserLoggedIn())
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "::Executer:isuserloggedIn()User Logged IN");
                    // The response table is rebuilt on every check, which drops any answers left
                    // from an earlier prompt cycle.
                    this.loggedInUserResponseForInstallation = new Hashtable();

                    // Cassia lists the sessions on the local terminal server. Each session that
                    // has a user account gets one slot, keyed "0", "1" and so on, holding an empty
                    // value, so two signed-in users give keys "0" and "1". Proceedinstalation and
                    // WaitingtimeofInstallation fill these slots as answers arrive, and no slot is
                    // tied to a particular session.
                    using (ITerminalServer server = new TerminalServicesManager().GetLocalServer())
                    {
                        server.Open();
                        int cnt = 0;
                        foreach (ITerminalServicesSession session in server.GetSessions())
                        {
                            if (session.UserAccount != null)
                            {
                                this.loggedInUserResponseForInstallation.Add(cnt.ToString(), string.Empty);
                                cnt = cnt + 1;
                            }
                        }
                    }

                    //// starting wait time.
                    if (this.installationWaitTimer != null && this.installationWaitTimer.Enabled)
                    {
                        this.installationWaitTimer.Elapsed -= new ElapsedEventHandler(this.OnInstallationWaitTimerEvent);
                        this.installationWaitTimer.Stop();
                        this.installationWaitTimer.Enabled = false;
                        this.installationWaitTimer.Close();
                    }

                    // The block above unhooks and closes a still-enabled wait timer from an
                    // earlier cycle before this one replaces it, so only one wait timer calls
                    // OnInstallationWaitTimerEvent. An earlier timer that has already stopped is
                    // simply dropped.
                    this.installationWaitTimer = new System.Timers.Timer();
                    this.installationWaitTimer.Elapsed += new ElapsedEventHandler(this.OnInstallationWaitTimerEvent);

                    string waitTime = string.Empty;
                    // InstallationWaitTime is read in minutes and turned into milliseconds below:
                    // "5" gives 5 × 60 × 1000 = 300000 ms. An empty value is treated as "0".
                    if (System.Configuration.ConfigurationManager.AppSettings["InstallationWaitTime"].ToString() != null)
                    {
                        waitTime = System.Configuration.ConfigurationManager.AppSettings["InstallationWaitTime"].ToString();
                    }

                    waitTime = string.IsNullOrEmpty(waitTime) ? "0" : waitTime.Trim();
                    // double.Parse follows the current culture and throws on text that is not a
                    // number. That exception reaches the catch below and is rethrown to the
                    // caller.
                    double waitTimeValue = double.Parse(waitTime) * 60.0 * 1000.0;

                    // A zero wait keeps the timer's default interval.
                    if (waitTimeValue > 0)
                    {
                        // A timer interval must be positive, so only a positive wait is assigned.
                        // Otherwise the timer keeps its default of 100 ms, and the answers are
                        // collected almost at once.
                        this.installationWaitTimer.Interval = waitTimeValue;
                    }
                    // AutoReset stays at its default, so the timer would keep firing every
                    // interval. OnInstallationWaitTimerEvent stops and closes it once it has acted
                    // on the answers.
                    this.installationWaitTimer.Enabled = true;
                    this.installationWaitTimer.Start();
                    GC.KeepAlive(this.installationWaitTimer);

                    // The version is stored for OnInstallationWaitTimerEvent, which requests the
                    // launch of this.versionInfo when nobody asks for a delay.
                    this.versionInfo = versionInfo;

                    // The install-now question is shown only for a Pending version. For other
                    // statuses the wait cycle still runs without any prompt, so unless answers
                    // arrive anyway, the table stays empty and the wait ends in a launch request.
                    if (this.versionInfo.ExecutionStatus == VersionExecutionStatus.Pending)
                    {
                        BalloonNotificationPayload balloonNotificationPayload = new BalloonNotificationPayload();
                        balloonNotificationPayload.NotificationType = BalloonPayloadNotificationType.Information;
                        balloonNotificationPayload.Message = "Download completed. Do you want to Install updates now ? Please save your work before proceeding.";
                        balloonNotificationPayload.GeneralpanelVisibleTrueFalse = false;
                        NotificationManager.NotificationManagerInstance.Publish<BalloonNotificationPayload>(balloonNotificationPayload);
                    }
                }
                else
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "::Executer:isuserloggedIn()User is not Logged IN");
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "End::Executer:isuserloggedIn()");
                // The value returned comes from a second call to IsUserLoggedIn, not from the test
                // above, so it reflects the login state at the moment of return.
                return IXVEVO.NordaVo.ManagementConsole.Client.Common.Utility.UtilityInstance.IsUserLoggedIn();
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::Executer:isuserloggedIn():" + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// This is a timer event which waits till the user response is available.
        /// User response is collected from the logged in users notification panel after a user id logged in.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">timer event Args</param>
        private void OnInstallationWaitTimerEvent(object sender, ElapsedEventArgs e)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "Begin::OnInstallationWaitTimerEvent(object sender, ElapsedEventArgs e)");

                int tempValue = 0;
                int maxValue = 0;

                // Each answer that is neither empty nor INSTALL_NOW is read as whole minutes, and
                // the largest wins. Answers "15", "INSTALL_NOW" and "" give 15, so the install is
                // postponed 15 minutes even though one user asked for it now. Answers made only of
                // empty slots and INSTALL_NOW give 0, and the install starts. Zero or negative
                // minutes never beat the start value 0, and text that is not a whole number makes
                // Convert.ToInt32 throw into the catch.
                if (this.loggedInUserResponseForInstallation != null)
                {
                    foreach (DictionaryEntry tempOption in this.loggedInUserResponseForInstallation)
                    {
                        if (tempOption.Value.ToString() != string.Empty && tempOption.Value.ToString() != "INSTALL_NOW")
                        {
                            tempValue = Convert.ToInt32(tempOption.Value);

                            if (maxValue < tempValue)
                            {
                                maxValue = tempValue;
                            }
                        }
                    }
                }

                // A nonzero maxValue can only be positive here, so PostponeTimer always gets a
                // valid interval. The launch path uses the version stored by IsuserloggedIn and
                // first copies its number into currVersionNum for the later status messages.
                if (maxValue != 0)
                {
                    this.PostponeTimer(Convert.ToDouble(maxValue));
                }
                else
                {
                    this.currVersionNum = this.versionInfo.VersionNumber;
                    this.StartExecution(this.versionInfo);
                }

                //// Disable wait timer
                if (this.installationWaitTimer.Enabled)
                {
                    // The wait timer is unhooked and closed after the decision, so its next
                    // AutoReset tick does not run the decision a second time.
                    this.installationWaitTimer.Elapsed -= new ElapsedEventHandler(this.OnInstallationWaitTimerEvent);
                    this.installationWaitTimer.Stop();
                    this.installationWaitTimer.Enabled = false;
                    this.installationWaitTimer.Close();
                }

                // The table is cleared and set to null once its answers are used. An answer that
                // arrives after this makes Proceedinstalation or WaitingtimeofInstallation throw
                // when they enumerate the null table, until IsuserloggedIn builds a new one.
                this.loggedInUserResponseForInstallation.Clear();
                this.loggedInUserResponseForInstallation = null;

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "End::OnInstallationWaitTimerEvent(object sender, ElapsedEventArgs e)");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::OnInstallationWaitTimerEvent(object sender, ElapsedEventArgs e) : " + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.ClientPublicMethods);
            }
        }

        /// <summary>
        /// This method starts executing and downloads the content and runs installation file
        /// </summary>
        /// <param name="versInfo">version information</param>
        private void StartExecution(VersionInfo versInfo)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Information, "Begin::Executer::StartExecution(string versNum)");

                // Nothing happens when the configuration knows no versions or no version was
                // passed. Unlike the check methods, which work out a local path only to test it,
                // this stores the first file's path, cut at ".exe" in the same way, in the
                // destinationPath field. RunScript, BackupRestoreStatusNotification and the
                // Scheduled branch of UpdateInstallationStatusRegistry read that field later.
                if (ConfigurationManager.ConfigurationManagerInstance.NordaVoVersionDetail.VersionInfoList.Count > 0 && versInfo != null)
                {
                    this.versionInfo = versInfo;

                    foreach (FileDetail fileDetail in this.versionInfo.FileDetailList)
                    {
                        int i = fileDetail.LocalName.IndexOf(".exe");
                        if (i != -1)
                        {
                            this.destinationPath = fileDetail.LocalName.Remove(i);
                            break;
                        }
                        else
                        {
                            this.destinationPath = fileDetail.LocalName;
                            break;
                        }
                    }

                    // For a Pending version the launch is requested here, not carried out. The
                    // package folder is published as an UpdatePackPath payload, followed by an
                    // Operation notice with the version number. In this class the flow continues
                    // in UpdatePackageExecutionStartStatus, which listens for
                    // NotifyBackAfterStartingExecution payloads, and in the registry-status
                    // handlers.
                    if (this.versionInfo.ExecutionStatus == VersionExecutionStatus.Pending)
                    {
                        StringValuePayload stPayload = new StringValuePayload();
                        stPayload.StringPayloadEnum = StringValuePayloadEnum.UpdatePackPath;
                        stPayload.StringValue = destinationPath;
                        NotificationManager.NotificationManagerInstance.Publish<StringValuePayload>(stPayload);

                        NotificationInfo notification = new NotificationInfo()
                        {
                            ModuleName = ClientModuleName.ExecutorModule,
                            NotificationEventType = NotificationEventType.Operation,
                            ErrorInfo = NotificationErrorType.NotSet,
                            Message = "Setup started successfully:",
                            VersionNumber = this.versionInfo.VersionNumber
                        };

                        NotificationManager.NotificationManagerInstance.Publish<NotificationInfo>(notification);
                    }
                    else if (this.versionInfo.ExecutionStatus == VersionExecutionStatus.InProgress)
                    {
                        // For an InProgress version nothing is launched. The registry outcome is
                        // evaluated at once with an empty message, which means no reboot flag and
                        // nothing after the dash in the server notices.
                        this.UpdateInstallationStatusRegistry(string.Empty);
                    }
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Information, "End::Executer::StartExecution(string versNum)");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::Executer:StartExecution(string versNum):" + ex.Message);
                // As with the status checks, a failure here is logged and handed to the exception
                // policy, not thrown back to the timer or notification thread that called in.
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.ClientPublicMethods);
            }
        }

        /// <summary>
        /// This method subscribes for the callbacks
        /// </summary>
        private void Subscribe()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "Begin::Executer:Subscribe()");

                // PostponeTimer and OnTimedintervalEvent read postponeTimer.Enabled without a null
                // test, so the field has to hold a timer from the start. This one is created
                // stopped.
                this.postponeTimer = new System.Timers.Timer();

                // Unsubscribing each handler before subscribing it keeps exactly one registration
                // per handler when Subscribe runs more than once, as it does from the constructor
                // and again from Initialize. Every handler runs on a background thread, so
                // handlers can run at the same time as each other and as the timer callbacks.
                NotificationManager.NotificationManagerInstance.Unsubscribe<VersionInfo>(this.CheckInstallationStatus);
                NotificationManager.NotificationManagerInstance.Subscribe<VersionInfo>(this.CheckInstallationStatus, Microsoft.Practices.Prism.Events.ThreadOption.BackgroundThread, false, null);

                NotificationManager.NotificationManagerInstance.Unsubscribe<StringValuePayload>(this.BackupRestoreRegistryValueChanged);
                // StringValuePayload carries many kinds of message. Each filter lambda lets
                // through only payloads whose StringPayloadEnum matches, so this one payload type
                // feeds six handlers, and none of them checks the kind again.
                NotificationManager.NotificationManagerInstance.Subscribe<StringValuePayload>(this.BackupRestoreRegistryValueChanged, Microsoft.Practices.Prism.Events.ThreadOption.BackgroundThread, false, (stringvalpayload) => stringvalpayload.StringPayloadEnum == StringValuePayloadEnum.BackupRestoreRegistryValue);

                NotificationManager.NotificationManagerInstance.Unsubscribe<StringValuePayload>(this.InstallationStatusRegistryValueChanged);
                NotificationManager.NotificationManagerInstance.Subscribe<StringValuePayload>(this.InstallationStatusRegistryValueChanged, Microsoft.Practices.Prism.Events.ThreadOption.BackgroundThread, false, (stringvalpayload) => stringvalpayload.StringPayloadEnum == StringValuePayloadEnum.InstallationRegistryValue);

                NotificationManager.NotificationManagerInstance.Unsubscribe<StringValuePayload>(this.Proceedinstalation);
                NotificationManager.NotificationManagerInstance.Subscribe<StringValuePayload>(this.Proceedinstalation, Microsoft.Practices.Prism.Events.ThreadOption.BackgroundThread, false, (stringvalpayload) => stringvalpayload.StringPayloadEnum == StringValuePayloadEnum.ProceedInstallation);

                NotificationManager.NotificationManagerInstance.Unsubscribe<StringValuePayload>(this.WaitingtimeofInstallation);
                NotificationManager.NotificationManagerInstance.Subscribe<StringValuePayload>(this.WaitingtimeofInstallation, Microsoft.Practices.Prism.Events.ThreadOption.BackgroundThread, false, (stringvalpayload) => stringvalpayload.StringPayloadEnum == StringValuePayloadEnum.WaitingTimeofInstallation);

                NotificationManager.NotificationManagerInstance.Unsubscribe<StringValuePayload>(this.RebootsystemNotification);
                NotificationManager.NotificationManagerInstance.Subscribe<StringValuePayload>(this.RebootsystemNotification, Microsoft.Practices.Prism.Events.ThreadOption.BackgroundThread, false, (stringvalpayload) => stringvalpayload.StringPayloadEnum == StringValuePayloadEnum.RebootSystem);

                NotificationManager.NotificationManagerInstance.Unsubscribe<VersionInfoPayload>(this.CheckInCompleteInstallationStatus);
                // VersionInfoPayload notices reach CheckInCompleteInstallationStatus only when
                // tagged VersionInfoObject. The VersionInfo subscription above has no filter.
                NotificationManager.NotificationManagerInstance.Subscribe<VersionInfoPayload>(this.CheckInCompleteInstallationStatus, Microsoft.Practices.Prism.Events.ThreadOption.BackgroundThread, false, (versInfoPayload) => versInfoPayload.StringPayloadEnum == StringValuePayloadEnum.VersionInfoObject);

                NotificationManager.NotificationManagerInstance.Unsubscribe<StringValuePayload>(this.UpdatePackageExecutionStartStatus);
                NotificationManager.NotificationManagerInstance.Subscribe<StringValuePayload>(this.UpdatePackageExecutionStartStatus, Microsoft.Practices.Prism.Events.ThreadOption.BackgroundThread, false, (stringvalpayload) => stringvalpayload.StringPayloadEnum == StringValuePayloadEnum.NotifyBackAfterStartingExecution);

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "End::Executer:Subscribe()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::Executer:Subscribe():Exception occurred while subscribing Executer:" + ex.Message);
                throw;
            }
        }

        #region INCOMPLETEINSTALLATION STATUS

        /// <summary>
        /// This method gets called when the incomplete installation status check is received
        /// </summary>
        /// <param name="versPayload">version payload object</param>
        private void CheckInCompleteInstallationStatus(VersionInfoPayload versPayload)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Information, "Begin::Executer:CheckInCompleteInstallationStatus(VersionInfoPayload versPayload)");

                // Unlike CheckInstallationStatus, this sets only versionInfoforSchedule and leaves
                // currVersionNum as it was. The messages below and UpdateStatus therefore use the
                // number from the last CheckInstallationStatus call, and while currVersionNum is
                // empty UpdateStatus skips the version XML. this.versionInfo changes only later,
                // through IsuserloggedIn or StartExecution.
                this.versionInfoforSchedule = versPayload.VersionInfoObj;

                // A version in Error is retried only when the registry shows a successful restore
                // after the failure and the schedule window is open. It is then set back to
                // Pending and Not_Installed, both in storage and on the incoming object, so
                // StartExecution takes its Pending path. Any other restore status leaves the
                // failed version alone.
                if (versPayload.VersionInfoObj.ExecutionStatus == VersionExecutionStatus.Error)
                {
                    string regStatus = RegistryClass.RegClassInstance.GetRegistryFieldValue("Backup_Restore_Status");

                    if (regStatus == Backup_Restore_Status.RestoreSucceeded.ToString())
                    {
                        if (this.IsScheduledDay())
                        {
                            this.UpdateStatus(versPayload.VersionInfoObj.VersionNumber, VersionExecutionStatus.Pending, Installation_Status.Not_Installed);
                            versPayload.VersionInfoObj.ExecutionStatus = VersionExecutionStatus.Pending;

                            if (!this.IsuserloggedIn(versPayload.VersionInfoObj))
                            {
                                this.StartExecution(versPayload.VersionInfoObj);
                            }
                            else
                            {
                                ////no usererror notification should be given to user.
                            }
                        }
                        else
                        {
                            // Outside the window the retry is only announced as postponed. The
                            // version stays in Error, so the next such notice runs this same
                            // restore check again.
                            this.UpdateInformationToServer("Installation postponed to next schedule window.", this.currVersionNum, NotificationEventType.Success);
                            BalloonNotificationPayload balloonNotificationPayload = new BalloonNotificationPayload();
                            balloonNotificationPayload.NotificationType = BalloonPayloadNotificationType.Information;
                            balloonNotificationPayload.Message = "IXVEVO DC v" + this.currVersionNum + " installation postponed to next schedule window.";
                            balloonNotificationPayload.GeneralpanelVisibleTrueFalse = true;
                            NotificationManager.NotificationManagerInstance.Publish<BalloonNotificationPayload>(balloonNotificationPayload);
                        }
                    }
                }
                else if (versPayload.VersionInfoObj.ExecutionStatus == VersionExecutionStatus.Pending)
                {
                    // The Pending and InProgress branches here repeat those in
                    // CheckInstallationStatus step for step, so a change to the status handling of
                    // one has to be made in the other as well.
                    string destinationPath = string.Empty;
                    string versionno = string.Empty;

                    versionno = versPayload.VersionInfoObj.VersionNumber;

                    foreach (FileDetail fileDetail in versPayload.VersionInfoObj.FileDetailList)
                    {
                        int i = fileDetail.LocalName.IndexOf(".exe");

                        if (i != -1)
                        {
                            destinationPath = fileDetail.LocalName.Remove(i);
                            break;
                        }
                        else
                        {
                            destinationPath = fileDetail.LocalName;
                            break;
                        }
                    }

                    if (!Directory.Exists(destinationPath))
                    {
                        this.UpdateStatus(versionno, VersionExecutionStatus.Error, Installation_Status.Not_Installed);
                        this.UpdateServer("Setup file path '" + destinationPath + "' not found!", versionno, false, NotificationErrorType.ValidationFailed);

                        BalloonNotificationPayload balloonNotificationPayload11 = new BalloonNotificationPayload();
                        balloonNotificationPayload11.NotificationType = BalloonPayloadNotificationType.NewError;
                        balloonNotificationPayload11.Message = "IXVEVO DC v" + versionno + " setup file path not found!";
                        balloonNotificationPayload11.GeneralpanelVisibleTrueFalse = true;
                        NotificationManager.NotificationManagerInstance.Publish<BalloonNotificationPayload>(balloonNotificationPayload11);

                        string versionno2 = this.isValidMessage(destinationPath);
                        NordaVoExceptionAndLogger.Log(NordavoLogCategory.Information, "Error::Executer:CheckInstallationStatus() : Setup file path '" + versionno2 + "' not found!");
                        NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "End::Executer:CheckInstallationStatus()");
                        return;
                    }

                    RegistryClass.RegClassInstance.EditFieldValue("Installation_Status", Installation_Status.Scheduled.ToString());

                    if (this.IsScheduledDay())
                    {
                        if (!this.IsuserloggedIn(versPayload.VersionInfoObj))
                        {
                            this.StartExecution(versPayload.VersionInfoObj);
                        }
                        else
                        {
                            ////no usererror notification should be given to user.
                        }
                    }
                    else
                    {
                        this.UpdateInformationToServer("Installation postponed to next schedule window.", this.currVersionNum, NotificationEventType.Success);
                        BalloonNotificationPayload balloonNotificationPayload2 = new BalloonNotificationPayload();
                        balloonNotificationPayload2.NotificationType = BalloonPayloadNotificationType.Information;
                        balloonNotificationPayload2.Message = "IXVEVO DC v" + this.currVersionNum + " installation postponed to next schedule window.";
                        balloonNotificationPayload2.GeneralpanelVisibleTrueFalse = true;
                        NotificationManager.NotificationManagerInstance.Publish<BalloonNotificationPayload>(balloonNotificationPayload2);
                    }
                }
                else if (versPayload.VersionInfoObj.ExecutionStatus == VersionExecutionStatus.InProgress)
                {
                    //// registry status is checked for completion of installation
                    string status = RegistryClass.RegClassInstance.GetRegistryFieldValue("Installation_Status");

                    //// Completed
                    if (status == Installation_Status.Installed.ToString())
                    {
                        // currVersionNum, not the payload's own version number, names the version
                        // in the XML update and in every notice of this InProgress branch.
                        this.UpdateStatus(this.currVersionNum, VersionExecutionStatus.Completed, Installation_Status.Installed);

                        this.UpdateServer("Setup completed successfully", this.currVersionNum, true, NotificationErrorType.NotSet);

                        StringValuePayload stpayloadLSREnableAll = new StringValuePayload();
                        stpayloadLSREnableAll.StringValue = string.Empty;
                        stpayloadLSREnableAll.StringPayloadEnum = StringValuePayloadEnum.LSR_CancelOff;
                        NotificationManager.NotificationManagerInstance.Publish<StringValuePayload>(stpayloadLSREnableAll);

                        BalloonNotificationPayload balloonNotificationPayload = new BalloonNotificationPayload();
                        balloonNotificationPayload.NotificationType = BalloonPayloadNotificationType.Information;
                        balloonNotificationPayload.Message = "Setup of the version " + this.currVersionNum + " is successfully completed.";
                        balloonNotificationPayload.GeneralpanelVisibleTrueFalse = true;
                        NotificationManager.NotificationManagerInstance.Publish<BalloonNotificationPayload>(balloonNotificationPayload);
                    }

                    //// failed due to Installation Execution Exception'4'
                    else if (status == Installation_Status.Error.ToString())
                    {
                        this.UpdateStatus(this.currVersionNum, VersionExecutionStatus.Error, Installation_Status.Error);
                        versPayload.VersionInfoObj.ExecutionErrorInfo = NotificationErrorType.InstallationExecutionException;
                        this.UpdateServer("Setup Failed", this.currVersionNum, false, NotificationErrorType.InstallationExecutionException);

                        BalloonNotificationPayload balloonNotificationPayload1 = new BalloonNotificationPayload();
                        balloonNotificationPayload1.NotificationType = BalloonPayloadNotificationType.Information;
                        balloonNotificationPayload1.Message = "Setup of the version " + this.currVersionNum + " is failed.";
                        balloonNotificationPayload1.GeneralpanelVisibleTrueFalse = true;
                        NotificationManager.NotificationManagerInstance.Publish<BalloonNotificationPayload>(balloonNotificationPayload1);
                        RegistryClass.RegClassInstance.EditFieldValue("Backup_Restore_Status", Backup_Restore_Status.NotPerformed.ToString());
                        if (Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\ConfigFiles"))
                        {
                        }
                    }

                    //// InProgess
                    else if (status == Installation_Status.InProgress.ToString())
                    {
                        this.EnableInstallationTimer();
                    }

                    //// Setup Not Yet done
                    else if (status == Installation_Status.Not_Installed.ToString())
                    {
                        ////No action is required from executor. Everything will be checked try logic and download started
                    }

                    //// Scheduled -Means already a Uninterruted call done without user logged in
                    else if (status == Installation_Status.Scheduled.ToString())
                    {
                        if (this.IsScheduledDay())
                        {
                            if (!this.IsuserloggedIn(versPayload.VersionInfoObj))
                            {
                                this.StartExecution(versPayload.VersionInfoObj);
                            }
                            else
                            {
                                ////no usererror notification should be given to user.
                            }
                        }
                        else
                        {
                            this.UpdateInformationToServer("Installation postponed to next schedule window.", this.currVersionNum, NotificationEventType.Success);
                            BalloonNotificationPayload balloonNotificationPayload2 = new BalloonNotificationPayload();
                            balloonNotificationPayload2.NotificationType = BalloonPayloadNotificationType.Information;
                            balloonNotificationPayload2.Message = "IXVEVO DC v" + this.currVersionNum + " installation postponed to next schedule window.";
                            balloonNotificationPayload2.GeneralpanelVisibleTrueFalse = true;
                            NotificationManager.NotificationManagerInstance.Publish<BalloonNotificationPayload>(balloonNotificationPayload2);
                        }
                    }
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Information, "End::Executer:CheckInCompleteInstallationStatus(VersionInfoPayload versPayload)");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::Executer:CheckInCompleteInstallationStatus(VersionInfoPayload versPayload):Starting CheckInCompleteInstallationStatus:" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.ClientPublicMethods);
            }
        }

        /// <summary>
        /// This method helps to extract files to the destination path
        /// </summary>
        /// <param name="localpath">zipfile location</param>
        private void ExtractZipFileandExecute(string localpath)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "Begin::Executer:ExtractZipFileandExecute(string localpath)");
                // When the archive does not exist, this is only logged as an error and the method
                // returns normally, so a caller cannot tell it apart from a successful extraction.
                if (File.Exists(localpath))
                {
                    // installExeName is refreshed from the InstallExeName setting in lower case.
                    // RunScript reads the setting again on its own.
                    this.installExeName = System.Configuration.ConfigurationManager.AppSettings["InstallExeName"].ToLower();

                    // "Downloads\" is appended directly to BaseDirectory, which relies on
                    // BaseDirectory ending with a path separator. The folder cleared below is
                    // Downloads\<version number>.
                    string extractFolder = AppDomain.CurrentDomain.BaseDirectory + "Downloads\\";

                    string extractPath = extractFolder + this.versionInfo.VersionNumber;

                    string[] directories = Directory.GetFiles(extractFolder);

                    // ZipFile.ExtractToDirectory throws IOException when a file it would write
                    // already exists, so the version's earlier folder is deleted with everything
                    // in it first. Only that folder is cleared. The archive is extracted into
                    // Downloads\ itself, and other files already there are left in place.
                    if (Directory.Exists(extractPath))
                    {
                        Directory.Delete(extractPath, true);
                    }

                    ZipFile.ExtractToDirectory(localpath, extractFolder);
                }
                else
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "End::Executer:ExtractZipFileandExecute(string localpath): File does not exist");
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "End::Executer:ExtractZipFileandExecute(string localpath)");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::Executer:ExtractZipFileandExecute(string localpath):Exception occurred while Extracting Zipfile:" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// This method start execution of the exe file
        /// </summary>
        /// <param name="scriptParameters">script parameters</param>
        private void RunScript(string scriptParameters)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "Begin::Executer:RunScript(string scriptParameters)");

                string exePath = string.Empty;

                // The executable name is the InstallExeName setting in lower case, joined to the
                // destinationPath field set by StartExecution. A destinationPath of C:\Pkg\1.2
                // with a setting of Setup.exe gives "C:\Pkg\1.2\setup.exe", quoted so that spaces
                // do not split the path. Any upper-case name a caller stored in installExeName is
                // overwritten here.
                this.installExeName = System.Configuration.ConfigurationManager.AppSettings["InstallExeName"].ToLower();
                exePath = this.destinationPath + "\\" + this.installExeName;

                exePath = string.Format("\"{0}\"", exePath);

                Process process = new Process { StartInfo = { RedirectStandardOutput = false } };

                string exePathlog = this.isValidMessage(exePath);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "Begin::Executer:RunScript(string scriptParameters)exePath:" + exePathlog);

                process.StartInfo.FileName = exePath;
                // The argument is wrapped in double quotes so that a path containing spaces
                // reaches the setup as one argument. BackupRestoreStatusNotification passes the
                // package folder itself as this argument.
                scriptParameters = string.Format("\"{0}\"", scriptParameters);

                string parameters = this.isValidMessage(scriptParameters);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "Begin::Executer:RunScript(string scriptParameters)parameters:" + parameters);

                process.StartInfo.Arguments = scriptParameters;

                // CreateNoWindow takes effect only with UseShellExecute false. The setup runs
                // hidden, with no console window and without loading a user profile.
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.LoadUserProfile = false;

                process.Start();
                // WaitForExit has no timeout, so the calling thread stays blocked until the setup
                // exits. When called from BackupRestoreStatusNotification, that is a notification
                // background thread. The exit code is never read; the outcome reaches this class
                // through the registry-status handlers instead.
                process.WaitForExit();

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "End::Executer:RunScript(string scriptParameters)");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::Executer:RunScript(string scriptParameters):Exception occurred while Running exe file:" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// This method writes the status to temp file
        /// </summary>
        /// <param name="status">status staing</param>
        /// <param name="regKey">iregKey</param>
        private void TempFileExecuter(string status, string regKey)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "Begin::Executer:TempFileExecuter(string status, string regKey)");
                // A one-letter result becomes a registry value. For Installation_Status, "S"
                // writes Installed and stores currVersionNum as the installed version, and "F"
                // writes Error. For Backup_Restore_Status, "S" writes BackupSucceeded and "F"
                // writes BackupFailed. Surrounding spaces are trimmed, and any other letter or key
                // writes nothing, yet the helper below is still started.
                if (regKey == "Installation_Status")
                {
                    if (status.Trim() == "S")
                    {
                        RegistryClass.RegClassInstance.EditFieldValue("Installation_Status", Installation_Status.Installed.ToString());
                        RegistryClass.RegClassInstance.EditFieldValue("NordaVoVersion", this.currVersionNum.ToString());
                    }
                    else if (status.Trim() == "F")
                    {
                        RegistryClass.RegClassInstance.EditFieldValue("Installation_Status", Installation_Status.Error.ToString());
                    }
                }
                else if (regKey == "Backup_Restore_Status")
                {
                    if (status.Trim() == "S")
                    {
                        RegistryClass.RegClassInstance.EditFieldValue("Backup_Restore_Status", Backup_Restore_Status.BackupSucceeded.ToString());
                    }
                    else if (status.Trim() == "F")
                    {
                        RegistryClass.RegClassInstance.EditFieldValue("Backup_Restore_Status", Backup_Restore_Status.BackupFailed.ToString());
                    }
                }

                //// Call Service . To response back to the service to execute uninterupted install part 2 or backup or restore , whater it is.
                ProcessStartInfo procInfo = new ProcessStartInfo(AppDomain.CurrentDomain.BaseDirectory + "IXVEVO.NordaVo.MC.ClientServiceInterface.exe");
                // The helper executable in the application folder is started with -RC, the key
                // name and a constant last argument. All three of its standard streams are
                // redirected, which requires UseShellExecute to be false.
                procInfo.UseShellExecute = false;
                procInfo.RedirectStandardInput = true;
                procInfo.RedirectStandardError = true;
                procInfo.RedirectStandardOutput = true;
                procInfo.Arguments = "-RC " + regKey + " abcd";

                using (Process proc = Process.Start(procInfo))
                {
                    // Standard output is read to the end before WaitForExit, because waiting first
                    // could leave both processes blocked once the child fills its output pipe. The
                    // text read is echoed to the console. Standard error is redirected but not
                    // read.
                    string stdOutput = proc.StandardOutput.ReadToEnd();
                    proc.WaitForExit();
                    Console.WriteLine(stdOutput);
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "End::Executer:TempFileExecuter(string status, string regKey)");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::Executer:TempFileExecuter(string status, string regKey):" + ex.Message);
                throw;
            }
        }
        #endregion

        #region Backup Restore Status

        /// <summary>
        /// This method with be called for backup and restore registry status change notification
        /// </summary>
        /// <param name="backupRestoreRegistryValueChangedPayload">Backup restore registry changed payload</param>
        private void BackupRestoreRegistryValueChanged(StringValuePayload backupRestoreRegistryValueChangedPayload)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Information, "Begin::Executer::BackupRestoreRegistryValueChanged(StringValuePayload backupRestoreRegistryValueChangedPayload)");

                // The payload's text is ignored. The notice only triggers a fresh read of
                // Backup_Restore_Status from the registry.
                this.BackupRestoreStatusNotification();

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Information, "End::Executer::BackupRestoreRegistryValueChanged(StringValuePayload backupRestoreRegistryValueChangedPayload)");
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// This method checks the current backup restore status and accordingly performs the work
        /// </summary>
        private void BackupRestoreStatusNotification()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "Begin::Executer::BackupRestoreStatus()");

                // Trim is called on the registry value directly, so a null read throws into the
                // catch and is rethrown. An empty or blank value is only logged as an error.
                string status = RegistryClass.RegClassInstance.GetRegistryFieldValue("Backup_Restore_Status");

                if (!string.IsNullOrEmpty(status.Trim()))
                {
                    //// Succeeded
                    if (status == Backup_Restore_Status.BackupSucceeded.ToString())
                    {
                        // A finished backup starts the setup only while Installation_Status still
                        // reads Not_Installed. With any other installation status, a
                        // BackupSucceeded notice starts nothing.
                        if (RegistryClass.RegClassInstance.GetRegistryFieldValue("Installation_Status") == Installation_Status.Not_Installed.ToString())
                        {
                            // The loop runs at most once. It logs the first file's local name and
                            // calls RunScript, which blocks this handler's thread until the setup
                            // exits. With an empty file list no setup runs. The upper-case
                            // InstallExeName stored here is replaced by the lower-case one that
                            // RunScript reads.
                            foreach (FileDetail fileDetail in this.versionInfo.FileDetailList)
                            {
                                string localnameCM = this.isValidMessage(fileDetail.LocalName);
                                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "Begin::Executer::Extracting: " + localnameCM);
                                this.installExeName = System.Configuration.ConfigurationManager.AppSettings["InstallExeName"].ToUpper();
                                this.RunScript(this.destinationPath);
                                break;
                            }
                        }
                    }

                    //// Backup Failed - Needs to be Restortor History
                    else if (status == Backup_Restore_Status.BackupFailed.ToString())
                    {
                        // On a backup failure the server is told BackupFailed before the status
                        // changes, and the version ends in Error with Installation_Status set to
                        // Error.
                        this.UpdateServer("Backup Failed", this.currVersionNum, false, NotificationErrorType.BackupFailed);
                        this.versionInfo.ExecutionErrorInfo = NotificationErrorType.BackupFailed;
                        this.UpdateStatus(this.currVersionNum, VersionExecutionStatus.Error, Installation_Status.Error);
                    }

                    //// Backup Started
                    else if (status == Backup_Restore_Status.BackupStarted.ToString())
                    {
                    }

                    //// No Backup
                    else if (status == Backup_Restore_Status.Not_Performed.ToString())
                    {
                    }

                    //// No Backup
                    else if (status == Backup_Restore_Status.NotPerformed.ToString())
                    {
                    }

                    //// Restore Succeeded - Means restore is over. Now do the version history
                    else if (status == Backup_Restore_Status.RestoreSucceeded.ToString())
                    {
                        // BackupStarted and both spellings, Not_Performed and NotPerformed, fall
                        // into empty branches above. RestoreSucceeded means the system was rolled
                        // back after the install failed. The version is recorded as Error with
                        // RestoreCompleted, and the server gets the notice under the failure flag
                        // even though the restore itself worked. CheckInCompleteInstallationStatus
                        // retries versions in exactly this state.
                        this.versionInfo.ExecutionErrorInfo = NotificationErrorType.RestoreCompleted;

                        ////Failed But restore Succeeded
                        this.UpdateStatus(this.currVersionNum, VersionExecutionStatus.Error, Installation_Status.Error);
                        this.UpdateServer("Restore Completed", this.currVersionNum, false, NotificationErrorType.RestoreCompleted);
                    }

                    //// Restore Failed -That means roll back happened and restore not succeds
                    else if (status == Backup_Restore_Status.RestoreFailed.ToString())
                    {
                        // RestoreFailed only notifies the server; the version status and the
                        // registry installation value stay as they are. A value that matches none
                        // of the branches is ignored without any log entry.
                        this.UpdateServer("Restore Failed", this.currVersionNum, false, NotificationErrorType.RestoreFailed);
                    }
                }
                else
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::Executer::BackupRestoreStatus():Backup_Restore_Status in registry is Empty");
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "End::Executer::BackupRestoreStatus()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::Executer:BackupRestoreStatus():Exception occurred after Backup Restore status change:" + ex.Message);
                throw;
            }
        }
        #endregion

        #region Installation Status

        /// <summary>
        /// This method gets called when installation status registry has been changed from the from the code embedded to installation msi or exe.
        /// </summary>
        /// <param name="installationStatusRegistryValueChangedPayload">registry payload</param>
        private void InstallationStatusRegistryValueChanged(StringValuePayload installationStatusRegistryValueChangedPayload)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Information, "Begin::Executer::InstallationStatusRegistryValueChanged(StringValuePayload installationStatusRegistryValueChangedPayload)");

                // A null text is replaced by an empty string, because
                // UpdateInstallationStatusRegistry splits the message and would throw on null.
                if (installationStatusRegistryValueChangedPayload.StringValue != null)
                {
                    this.UpdateInstallationStatusRegistry(installationStatusRegistryValueChangedPayload.StringValue);
                }
                else
                {
                    this.UpdateInstallationStatusRegistry(string.Empty);
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Information, "End::Executer::InstallationStatusRegistryValueChanged(StringValuePayload installationStatusRegistryValueChangedPayload)");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::Executer:InstallationStatusRegistryValueChanged(StringValuePayload installationStatusRegistryValueChangedPayload):" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// This method reboots the system by notifying a notification
        /// </summary>
        /// <param name="rebootsystemNotification">registry payload</param>
        private void RebootsystemNotification(StringValuePayload rebootsystemNotification)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "Begin::Executer::RebootsystemNotification(StringValuePayload rebootsystemNotification)");

                // Nothing is rebooted here. A RebootSystemPostInstall payload carrying the warning
                // text is published, and the incoming argument is never read, which is why
                // UpdateInstallationStatusRegistry can pass null.
                StringValuePayload stpayload = new StringValuePayload();
                stpayload.StringPayloadEnum = StringValuePayloadEnum.RebootSystemPostInstall;
                stpayload.StringValue = "Post Install cleaning is in progress, System will reboot shortly. Please save any pending work.";
                NotificationManager.NotificationManagerInstance.Publish<StringValuePayload>(stpayload);

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "End::Executer::RebootsystemNotification(StringValuePayload rebootsystemNotification)");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::Executer:RebootsystemNotification(StringValuePayload rebootsystemNotification):" + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// This method updates the version list registry entry depending upon installation status .
        /// After installation status is retrieved from the registry. This method jumps to updtae version list registry depending upon the status
        /// </summary>
        /// <param name="message">message staus</param>
        private void UpdateInstallationStatusRegistry(string message)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "Begin::Executer::UpdateInstallationStatusRegistry(string message)");

                // Both registry values are read once at the start. Installation_Status picks the
                // outcome, and on a failure Backup_Restore_Status picks the text and the error
                // type reported.
                string installstatus = RegistryClass.RegClassInstance.GetRegistryFieldValue("Installation_Status");
                string restorestatus = RegistryClass.RegClassInstance.GetRegistryFieldValue("Backup_Restore_Status");

                // The message has the form text|flag. "Exit 0|1" gives the text "Exit 0" and a
                // reboot. "Exit 0|0" or plain "Exit 0" gives no reboot. An empty message gives
                // empty text and no reboot. Anything after a second bar is ignored.
                string[] finalstatus = message.Split('|');
                bool rebootoption = false;
                if (finalstatus.Length > 1)
                {
                    rebootoption = finalstatus[1].Trim() == "1" ? true : false;
                }

                message = finalstatus[0].Trim();

                if (!string.IsNullOrEmpty(installstatus))
                {
                    //// Succeeded
                    if (installstatus == Installation_Status.Installed.ToString())
                    {
                        // Success marks the version Completed and reports the text after a dash.
                        // The balloon warns of a reboot in 90 seconds when the flag is set. Then
                        // either the reboot notice or LSR_CancelOff is published, never both.
                        this.UpdateStatus(this.currVersionNum, VersionExecutionStatus.Completed, Installation_Status.Installed);

                        this.UpdateServer("Setup completed successfully -" + message, this.currVersionNum, true, NotificationErrorType.NotSet);

                        BalloonNotificationPayload balloonNotificationPayload = new BalloonNotificationPayload();
                        balloonNotificationPayload.NotificationType = BalloonPayloadNotificationType.Information;
                        if (rebootoption)
                        {
                            balloonNotificationPayload.Message = "IXVEVO DC v" + this.currVersionNum + " installed successfully.\n\nThe system will reboot in 90 seconds.\nPlease save any pending work.";
                        }
                        else
                        {
                            balloonNotificationPayload.Message = "IXVEVO DC v" + this.currVersionNum + " installed successfully.";
                        }

                        balloonNotificationPayload.GeneralpanelVisibleTrueFalse = true;
                        NotificationManager.NotificationManagerInstance.Publish<BalloonNotificationPayload>(balloonNotificationPayload);
                        if (rebootoption)
                        {
                            this.RebootsystemNotification(null);
                        }
                        else
                        {
                            StringValuePayload stpayloadLSR1 = new StringValuePayload();
                            stpayloadLSR1.StringValue = string.Empty;
                            stpayloadLSR1.StringPayloadEnum = StringValuePayloadEnum.LSR_CancelOff;
                            NotificationManager.NotificationManagerInstance.Publish<StringValuePayload>(stpayloadLSR1);
                        }
                    }

                    //// Failed due to Interuppted call - Installation Exceptionat 'Backup_Restore_Status':'5'
                    //// (the executer service writes InstallationFailed when it cannot start the setup)
                    else if (installstatus == Installation_Status.Error.ToString() || installstatus == Installation_Status.InstallationFailed.ToString())
                    {
                        // Error and InstallationFailed are handled alike. Each restore state below
                        // marks the version Error, sets InstallationExecutionException on
                        // versionInfo and reports to the server with its own text and error type.
                        // UpdateStatus also rewrites an InstallationFailed registry value as
                        // Error. A restore state that matches none of the branches skips all of
                        // this and goes straight to the reboot or LSR step at the end.
                        if (restorestatus == Backup_Restore_Status.BackupFailed.ToString())
                        {
                            this.UpdateStatus(this.currVersionNum, VersionExecutionStatus.Error, Installation_Status.Error);
                            this.versionInfo.ExecutionErrorInfo = NotificationErrorType.InstallationExecutionException;
                            this.UpdateServer("Backup Failed -" + message, this.currVersionNum, false, NotificationErrorType.BackupFailed);

                            BalloonNotificationPayload balloonNotificationPayload = new BalloonNotificationPayload();
                            balloonNotificationPayload.NotificationType = BalloonPayloadNotificationType.Information;
                            if (rebootoption)
                            {
                                balloonNotificationPayload.Message = "IXVEVO DC v" + this.currVersionNum + " setup failed. System backup failed.\n\n The system will reboot in next 90 seconds.\n Please save any pending work.";
                            }
                            else
                            {
                                balloonNotificationPayload.Message = "IXVEVO DC v" + this.currVersionNum + " setup failed.";
                            }

                            balloonNotificationPayload.GeneralpanelVisibleTrueFalse = true;
                            NotificationManager.NotificationManagerInstance.Publish<BalloonNotificationPayload>(balloonNotificationPayload);
                        }

                        //// Installation Exceptionat 'Backup_Restore_Status':'6'
                        else if (restorestatus == Backup_Restore_Status.RestoreFailed.ToString())
                        {
                            this.UpdateStatus(this.currVersionNum, VersionExecutionStatus.Error, Installation_Status.Error);
                            this.versionInfo.ExecutionErrorInfo = NotificationErrorType.InstallationExecutionException;
                            this.UpdateServer("Restore Failed -" + message, this.currVersionNum, false, NotificationErrorType.RestoreFailed);

                            BalloonNotificationPayload balloonNotificationPayload = new BalloonNotificationPayload();
                            balloonNotificationPayload.NotificationType = BalloonPayloadNotificationType.Information;
                            if (rebootoption)
                            {
                                balloonNotificationPayload.Message = "IXVEVO DC v" + this.currVersionNum + " setup failed. System restore failed.\n\n The system will reboot in next 90 seconds.\n Please save any pending work.";
                            }
                            else
                            {
                                balloonNotificationPayload.Message = "IXVEVO DC v" + this.currVersionNum + " setup failed. System restore failed.";
                            }

                            balloonNotificationPayload.GeneralpanelVisibleTrueFalse = true;
                            NotificationManager.NotificationManagerInstance.Publish<BalloonNotificationPayload>(balloonNotificationPayload);
                        }

                        //// Installation Exceptionat 'Backup_Restore_Status':'5'
                        else if (restorestatus == Backup_Restore_Status.RestoreSucceeded.ToString())
                        {
                            this.UpdateStatus(this.currVersionNum, VersionExecutionStatus.Error, Installation_Status.Error);
                            this.versionInfo.ExecutionErrorInfo = NotificationErrorType.InstallationExecutionException;
                            this.UpdateServer("Setup Failed -" + message, this.currVersionNum, false, NotificationErrorType.InstallationExecutionException);

                            BalloonNotificationPayload balloonNotificationPayload = new BalloonNotificationPayload();
                            balloonNotificationPayload.NotificationType = BalloonPayloadNotificationType.Information;
                            if (rebootoption)
                            {
                                balloonNotificationPayload.Message = "IXVEVO DC v" + this.currVersionNum + " setup failed. System restored successfully.\n\n The system will reboot in next 90 seconds.\n Please save any pending work.";
                            }
                            else
                            {
                                balloonNotificationPayload.Message = "IXVEVO DC v" + this.currVersionNum + " setup failed. System restored successfully.";
                            }

                            balloonNotificationPayload.GeneralpanelVisibleTrueFalse = true;
                            NotificationManager.NotificationManagerInstance.Publish<BalloonNotificationPayload>(balloonNotificationPayload);
                        }

                        //// Restoring- 7
                        else if (restorestatus == Backup_Restore_Status.RestoringFeature.ToString())
                        {
                            // While the restore is still running, the balloon cannot be closed by
                            // the user, and the reboot text says the reboot may come at any time
                            // rather than in 90 seconds.
                            this.UpdateStatus(this.currVersionNum, VersionExecutionStatus.Error, Installation_Status.Error);
                            this.versionInfo.ExecutionErrorInfo = NotificationErrorType.InstallationExecutionException;
                            this.UpdateServer("Setup Failed -" + message, this.currVersionNum, false, NotificationErrorType.InstallationExecutionException);

                            BalloonNotificationPayload balloonNotificationPayload = new BalloonNotificationPayload();
                            balloonNotificationPayload.NotificationType = BalloonPayloadNotificationType.Information;
                            if (rebootoption)
                            {
                                balloonNotificationPayload.Message = "IXVEVO DC v" + this.currVersionNum + " setup failed. System restored started.\n\n The system will reboot anytime.\n Please save any pending work.";
                            }
                            else
                            {
                                balloonNotificationPayload.Message = "IXVEVO DC v" + this.currVersionNum + " setup failed. System restored started.";
                            }

                            balloonNotificationPayload.GeneralpanelVisibleTrueFalse = true;
                            balloonNotificationPayload.HideCloseButton = true;
                            NotificationManager.NotificationManagerInstance.Publish<BalloonNotificationPayload>(balloonNotificationPayload);
                        }

                        //// Restoring Success- Not possible
                        else if (restorestatus == Backup_Restore_Status.RestoringSucceeded.ToString())
                        {
                            this.UpdateStatus(this.currVersionNum, VersionExecutionStatus.Error, Installation_Status.Error);
                            this.versionInfo.ExecutionErrorInfo = NotificationErrorType.InstallationExecutionException;
                            this.UpdateServer("Setup Failed -" + message, this.currVersionNum, false, NotificationErrorType.InstallationExecutionException);

                            BalloonNotificationPayload balloonNotificationPayload = new BalloonNotificationPayload();
                            balloonNotificationPayload.NotificationType = BalloonPayloadNotificationType.Information;
                            if (rebootoption)
                            {
                                balloonNotificationPayload.Message = "IXVEVO DC v" + this.currVersionNum + " setup failed.\n\n The system will reboot anytime.\n Please save any pending work.";
                            }
                            else
                            {
                                balloonNotificationPayload.Message = "IXVEVO DC v" + this.currVersionNum + " setup failed. ";
                            }

                            balloonNotificationPayload.GeneralpanelVisibleTrueFalse = true;
                            NotificationManager.NotificationManagerInstance.Publish<BalloonNotificationPayload>(balloonNotificationPayload);
                        }

                        //// Default - Backup Not started due to unfinished uninterupted call
                        else if (restorestatus == Backup_Restore_Status.Not_Performed.ToString() || restorestatus == Backup_Restore_Status.Default.ToString())
                        {
                            this.UpdateStatus(this.currVersionNum, VersionExecutionStatus.Error, Installation_Status.Error);
                            this.versionInfo.ExecutionErrorInfo = NotificationErrorType.InstallationExecutionException;
                            this.UpdateServer("Setup Failed -" + message, this.currVersionNum, false, NotificationErrorType.InstallationExecutionException);

                            BalloonNotificationPayload balloonNotificationPayload = new BalloonNotificationPayload();
                            balloonNotificationPayload.NotificationType = BalloonPayloadNotificationType.Information;
                            if (rebootoption)
                            {
                                balloonNotificationPayload.Message = "IXVEVO DC v" + this.currVersionNum + " setup failed.\n\n The system will reboot in next 90 seconds.\n Please save any pending work.";
                            }
                            else
                            {
                                balloonNotificationPayload.Message = "IXVEVO DC v" + this.currVersionNum + " setup failed.";
                            }

                            balloonNotificationPayload.GeneralpanelVisibleTrueFalse = true;
                            NotificationManager.NotificationManagerInstance.Publish<BalloonNotificationPayload>(balloonNotificationPayload);
                        }

                        //// LSR cancel
                        if (rebootoption)
                        {
                            this.RebootsystemNotification(null);//// This will only come from the client Exe/Service log file
                        }
                        else
                        {
                            // Without the reboot flag, LSR_CancelOff is published. This follow-up
                            // runs after whichever restore branch matched above, or after none of
                            // them.
                            StringValuePayload stpayloadLSR1 = new StringValuePayload();
                            stpayloadLSR1.StringValue = string.Empty;
                            stpayloadLSR1.StringPayloadEnum = StringValuePayloadEnum.LSR_CancelOff;
                            NotificationManager.NotificationManagerInstance.Publish<StringValuePayload>(stpayloadLSR1);
                        }
                    }

                    //// Need not be called, in a scenario to ignore when we make a blind call for installation service status
                    else if (installstatus == Installation_Status.InProgress.ToString())
                    {
                    }

                    //// Not yet installed
                    else if (installstatus == Installation_Status.Not_Installed.ToString())
                    {
                    }

                    //// Scheduled - already Uninterrupted call made , but user has not loggedout. Call Again for uninterruted
                    else if (installstatus == Installation_Status.Scheduled.ToString())
                    {
                        // Scheduled means the launch was requested but the setup has not reported
                        // that it started, so the package path is published again and the launch
                        // is requested once more. This uses the destinationPath field, which stays
                        // empty until StartExecution has run in this process.
                        StringValuePayload stpayload = new StringValuePayload();
                        stpayload.StringPayloadEnum = StringValuePayloadEnum.UpdatePackPath;
                        stpayload.StringValue = this.destinationPath;
                        NotificationManager.NotificationManagerInstance.Publish<StringValuePayload>(stpayload);
                    }
                }
                else
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::Executer::UpdateInstallationStatusRegistry(string message): Installation_Status in Registry is Empty");
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "End::Executer::UpdateInstallationStatusRegistry(string message)");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::Executer:UpdateInstallationStatusRegistry(string message):" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// This method updates the version list registry entry when the installation is just started
        /// </summary>
        /// <param name="notifyBackAfterStartingExecutionPayload">The notify back after starting execution payload.</param>
        private void UpdatePackageExecutionStartStatus(StringValuePayload notifyBackAfterStartingExecutionPayload)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "Begin::Executer::UpdatePackageExecutionStartStatus");

                //// User notififcation
                try
                {
                    // The start notice, the timeout and the countdown sit in their own try, so a
                    // failure among them is only logged. The registry and version status below are
                    // still updated.
                    BalloonNotificationPayload balloonNotificationPayload = new BalloonNotificationPayload();
                    balloonNotificationPayload.NotificationType = BalloonPayloadNotificationType.Information;
                    balloonNotificationPayload.Message = "Setup Started.";
                    balloonNotificationPayload.GeneralpanelVisibleTrueFalse = true;
                    balloonNotificationPayload.HideCloseButton = true;
                    NotificationManager.NotificationManagerInstance.Publish<BalloonNotificationPayload>(balloonNotificationPayload);

                    //// Timeout for setup
                    this.totalSeconds = Convert.ToDouble(this.versionInfo.InstallTimeout.ToString(), CultureInfo.InvariantCulture) * 60.0 * 1000.0 * 2.0;
                    // totalSeconds holds milliseconds: InstallTimeout × 60 × 1000, doubled, so a
                    // value of 30 gives 3600000. That figure is stored as InstallationTimeout, and
                    // each countdown tick subtracts the tick interval from the stored value.
                    RegistryClass.RegClassInstance.EditFieldValue("InstallationTimeout", this.totalSeconds.ToString());

                    // The countdown is attached before Installation_Status becomes InProgress
                    // below. Its first tick comes one interval later, 60000 ms by default, and a
                    // tick that sees any status other than InProgress, Installed or Error leaves
                    // the stored time alone.
                    this.EnableInstallationTimer();
                }
                catch (Exception exc)
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::Executer:UpdatePackageExecutionStartStatus:" + exc.Message);
                }

                ////Initialize backup registry and installation registry and update the version status
                RegistryClass.RegClassInstance.EditFieldValue("Backup_Restore_Status", Backup_Restore_Status.Not_Performed.ToString());

                // Backup_Restore_Status is reset to Not_Performed, which the failure branch of
                // UpdateInstallationStatusRegistry treats like Default. The version then becomes
                // InProgress in memory, in the version XML and in the registry.
                this.UpdateStatus(this.currVersionNum, VersionExecutionStatus.InProgress, Installation_Status.InProgress);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "End::Executer::UpdatePackageExecutionStartStatus");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::Executer:UpdatePackageExecutionStartStatus:" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// This method updates the status by sending notification and also updates the version.xml
        /// </summary>
        /// <param name="verNum">Version number</param>
        /// <param name="execStatus">execution status</param>
        /// <param name="regstatus">registry status</param>
        private void UpdateStatus(string verNum, VersionExecutionStatus execStatus, Installation_Status regstatus)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "Begin::Executer::UpdateStatus(string verNum,VersionExecutionStatus execStatus,Installation_Status Regstatus)");

                // versionInfoforSchedule must already have been set by CheckInstallationStatus or
                // CheckInCompleteInstallationStatus. Its status is changed in memory before the
                // version XML is written.
                this.versionInfoforSchedule.ExecutionStatus = execStatus;
                // An empty version number skips the XML write, so only the in-memory status and
                // the registry change. The XML call receives only the number and false, not the
                // new status.
                if (verNum != string.Empty)
                {
                    ConfigurationManager.ConfigurationManagerInstance.NordaVoVersionDetail.UpdateVersionStatusXml(verNum, false);
                }

                // The registry value is written last and chosen apart from execStatus, so callers
                // pair the two themselves: for example Error with Not_Installed when the package
                // folder does not exist, or Pending with Not_Installed for a retry.
                RegistryClass.RegClassInstance.EditFieldValue("Installation_Status", regstatus.ToString());

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "End::Executer::UpdateStatus(string verNum,VersionExecutionStatus execStatus,Installation_Status Regstatus)");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::Executer:UpdateStatus(string verNum,VersionExecutionStatus execStatus,Installation_Status Regstatus):" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// This method updates error message to the server
        /// </summary>
        /// <param name="message">Error/success message</param>
        /// <param name="versionNum">Version number</param>
        /// <param name="isInstallationSucceed">flag of installation status</param>
        /// <param name="notificationErrorType">Notification error type</param>
        private void UpdateServer(string message, string versionNum, bool isInstallationSucceed, NotificationErrorType notificationErrorType)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "Begin::Executer::updateServer(bool isAutoUpdateRequired,string error,string versionNum,bool isInstallationSucceed)");

                NotificationInfo notification = new NotificationInfo();
                // Both outcomes publish a NotificationInfo from the executor module, and only the
                // event type differs, Error or Success. The error type is passed through
                // unchanged, so callers reporting success pass NotSet. The failure log writes the
                // message exactly as given; the success log writes only the filtered version
                // number.
                if (!isInstallationSucceed)
                {
                    notification.ModuleName = ClientModuleName.ExecutorModule;
                    notification.NotificationEventType = NotificationEventType.Error;
                    notification.NotificationInfoType = NotificationInformationType.NotSet;
                    notification.ErrorInfo = notificationErrorType;
                    notification.Message = message;
                    notification.VersionNumber = versionNum;
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Information, "Executer::Setup failed. Error info :" + notification.ErrorInfo.ToString() + ". Message :" + notification.Message + ". Version no: " + versionNum);
                }
                else
                {
                    notification.ModuleName = ClientModuleName.ExecutorModule;
                    notification.NotificationEventType = NotificationEventType.Success;
                    notification.NotificationInfoType = NotificationInformationType.NotSet;
                    notification.ErrorInfo = notificationErrorType;
                    notification.Message = message;
                    notification.VersionNumber = versionNum;
                    string versionNum2 = this.isValidMessage(versionNum);
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Information, "Executer::Setup Success. Info :. Version no: " + versionNum2);
                }

                NotificationManager.NotificationManagerInstance.Publish<NotificationInfo>(notification);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "End::Executer::updateServer(bool isAutoUpdateRequired,string error,string versionNum,bool isInstallationSucceed)");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::Executer:updateServer(bool isAutoUpdateRequired,string error,string versionNum,bool isInstallationSucceed):" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// This method updates success information to the server
        /// </summary>
        /// <param name="message">Information message</param>
        /// <param name="versionNum">version number</param>
        /// <param name="notificationEventType">notificationEvent Type info</param>
        private void UpdateInformationToServer(string message, string versionNum, NotificationEventType notificationEventType)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "Begin::Executer::UpdateInformationToServer(string message, string versionNum, NotificationEventType notificationEventType)");

                NotificationInfo notification = new NotificationInfo();

                // The caller chooses the event type, and the error type is always NotSet. Message
                // and version number go through isValidMessage only for the log entry; the
                // published notification carries them unchanged.
                notification.ModuleName = ClientModuleName.ExecutorModule;
                notification.NotificationEventType = notificationEventType;
                notification.NotificationInfoType = NotificationInformationType.NotSet;
                notification.ErrorInfo = NotificationErrorType.NotSet;
                notification.Message = message;
                notification.VersionNumber = versionNum;

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Information, "Executer:: Setup information: " + this.isValidMessage(message) + ". Version no: " + this.isValidMessage(versionNum));
                NotificationManager.NotificationManagerInstance.Publish<NotificationInfo>(notification);

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "Begin::Executer::UpdateInformationToServer(string message, string versionNum, NotificationEventType notificationEventType)");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::Executer:UpdateInformationToServer(string message, string versionNum, NotificationEventType notificationEventType):" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// This method starts installation
        /// </summary>
        /// <param name="proceedinstallationPayload">proceed install payload</param>
        private void Proceedinstalation(StringValuePayload proceedinstallationPayload)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Information, "Begin::Executer::Proceedinstalation(StringValuePayload proceedinstalationPayload)");

                // hashTableSync is held from here until the finally block, so this handler and
                // WaitingtimeofInstallation never fill slots at the same time.
                // OnInstallationWaitTimerEvent reads and clears the table without taking this
                // lock.
                Monitor.Enter(hashTableSync);

                // Only the exact text INSTALL_NOW is recorded. Any other text sent under this kind
                // is ignored.
                if (proceedinstallationPayload.StringValue == "INSTALL_NOW")
                {
                    string key = string.Empty;

                    // The answer goes into the first empty slot the enumeration finds. Hashtable
                    // order is not insertion order, so which key gets it is not defined. With no
                    // empty slot left, key stays the empty string and the indexer adds a new entry
                    // under it, which later answers then overwrite. A null table, before the first
                    // prompt or after a wait has ended, makes the foreach throw into the catch.
                    foreach (DictionaryEntry option in this.loggedInUserResponseForInstallation)
                    {
                        if (option.Value.ToString() == string.Empty)
                        {
                            key = option.Key.ToString();
                            break;
                        }
                    }

                    this.loggedInUserResponseForInstallation[key] = "INSTALL_NOW";
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Information, "End::Executer::Proceedinstalation(StringValuePayload proceedinstalationPayload)");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::Executer:Proceedinstalation(StringValuePayload proceedinstalationPayload):" + ex.Message);
                throw;
            }
            finally
            {
                Monitor.Exit(hashTableSync);
            }
        }

        /// <summary>
        /// This method stores user wait time from the notification
        /// </summary>
        /// <param name="waitingtimePayload">waiting time paylaod</param>
        private void WaitingtimeofInstallation(StringValuePayload waitingtimePayload)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "Begin::Executer::WaitingtimeofInstallation(StringValuePayload waitingtimePayload)");

                Monitor.Enter(hashTableSync);
                // Any non-empty text is stored trimmed, in a slot found the same way.
                // OnInstallationWaitTimerEvent later reads it with Convert.ToInt32 as whole
                // minutes, so " 10 " is kept as "10" and asks for a 10-minute postponement.
                if (waitingtimePayload.StringValue != string.Empty)
                {
                    string key = string.Empty;

                    foreach (DictionaryEntry option in this.loggedInUserResponseForInstallation)
                    {
                        if (option.Value.ToString() == string.Empty)
                        {
                            key = option.Key.ToString();
                            break;
                        }
                    }

                    this.loggedInUserResponseForInstallation[key] = waitingtimePayload.StringValue.Trim();
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "End::Executer::WaitingtimeofInstallation(StringValuePayload waitingtimePayload)");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::Executer:WaitingtimeofInstallation(StringValuePayload waitingtimePayload):" + ex.Message);
                throw;
            }
            finally
            {
                Monitor.Exit(hashTableSync);
            }
        }
        #endregion

        #region Timer

        /// <summary>
        /// This method creates a timer object to trigger execution after the user suggested time interval
        /// </summary>
        /// <param name="interval">The interval to which the timer needs to be executed</param>
        private void PostponeTimer(double interval)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "Begin::Executer:PostponeTimer(double interval)");

                // The interval arrives in minutes and the timer needs milliseconds: 15 becomes 15
                // × 60 × 1000 = 900000 ms. System.Timers.Timer rejects a zero or negative interval
                // with ArgumentException, which would be rethrown.
                double dinterval = interval * 60.0 * 1000.0;

                // An earlier timer that is still enabled is unhooked and closed, so only one
                // postponement is pending. A new timer replaces the field in every case, even when
                // the old one had already stopped.
                if (this.postponeTimer.Enabled)
                {
                    this.postponeTimer.Elapsed -= new ElapsedEventHandler(this.OnTimedintervalEvent);
                    this.postponeTimer.Stop();
                    this.postponeTimer.Enabled = false;
                    this.postponeTimer.Close();
                }

                this.postponeTimer = new System.Timers.Timer();
                this.postponeTimer.Elapsed += new ElapsedEventHandler(this.OnTimedintervalEvent);
                this.postponeTimer.Interval = dinterval;
                // AutoReset stays at its default, so the timer would fire again every interval.
                // OnTimedintervalEvent stops it after its first run.
                this.postponeTimer.Enabled = true;
                this.postponeTimer.Start();
                GC.KeepAlive(this.postponeTimer);

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "End::Executer:PostponeTimer(double interval)");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::Executer:PostponeTimer(double interval):" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// This is timer elapsed event method which will be called when the timer is done
        /// </summary>
        /// <param name="source">sender object</param>
        /// <param name="e">Elapsed Event Args</param>
        private void OnTimedintervalEvent(object source, ElapsedEventArgs e)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "Begin::Executer:OnTimedintervalEvent(object source, ElapsedEventArgs e)");

                // When the delay ends, the whole decision runs again. Outside the window the
                // install is announced as postponed. Inside it, with no user logged in the launch
                // is requested, and with a user logged in IsuserloggedIn builds a new table and
                // wait timer. Users can therefore postpone again, and the cycle repeats until
                // nobody asks for a delay or nobody is logged in.
                if (this.IsScheduledDay())
                {
                    if (!this.IsuserloggedIn(this.versionInfo))
                    {
                        NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "Begin::Executer:OnTimedintervalEvent(object source, ElapsedEventArgs e)User logged-off and start execution");
                        this.StartExecution(this.versionInfo);
                    }
                    else
                    {
                        ////no usererror notification should be given to user.
                    }
                }
                else
                {
                    this.UpdateInformationToServer("Installation postponed to next schedule window.", this.currVersionNum, NotificationEventType.Success);
                    BalloonNotificationPayload balloonNotificationPayload = new BalloonNotificationPayload();
                    balloonNotificationPayload.NotificationType = BalloonPayloadNotificationType.Information;
                    balloonNotificationPayload.Message = "IXVEVO DC v" + this.currVersionNum + " installation postponed to next schedule window.";
                    balloonNotificationPayload.GeneralpanelVisibleTrueFalse = true;
                    NotificationManager.NotificationManagerInstance.Publish<BalloonNotificationPayload>(balloonNotificationPayload);
                }

                // Only a timer that is still enabled is unhooked and closed here. The next
                // PostponeTimer call replaces the field in any case.
                if (this.postponeTimer.Enabled)
                {
                    this.postponeTimer.Elapsed -= new ElapsedEventHandler(this.OnTimedintervalEvent);
                    this.postponeTimer.Stop();
                    this.postponeTimer.Enabled = false;
                    this.postponeTimer.Close();
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "End::Executer:OnTimedintervalEvent(object source, ElapsedEventArgs e)");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::Executer:OnTimedintervalEvent(object source, ElapsedEventArgs e) : " + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.ClientPublicMethods);
            }
        }
        #endregion

        /// <summary>
        /// This method checks if the process is running or not.
        /// </summary>
        /// <param name="processName">Name of the process</param>
        /// <returns>true or false</returns>
        /// <remarks>This method checks for the process started from MC</remarks>
        private bool IsProcessRunning(string processName)
        {
            // GetProcessesByName matches the process name without its file extension, so the name
            // must be passed without ".exe". A match in any session counts as running.
            Process[] processCollection = Process.GetProcessesByName(processName);

            if (processCollection.Length != 0)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "::Executer:IsProcessRunning(string sProcessName)" + this.isValidMessage(processName) + "Process is running");
                return true;
            }
            else
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "::Executer:IsProcessRunning(string sProcessName)" + this.isValidMessage(processName) + "Process is not running");
                return false;
            }
        }

        /// <summary>
        /// This method kills the process started from the Management console
        /// </summary>
        /// <param name="processName">Name of the process</param>
        private void Killprocess(string processName)
        {
            ////This method checks for the process started from MC
            Process[] processCollection = Process.GetProcessesByName(processName);
            // Only the first process found is killed. Other processes with the same name keep
            // running.
            if (processCollection.Length != 0)
            {
                processCollection[0].Kill();
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "::Executer:Killprocess(string sProcessName)Killed process called" + this.isValidMessage(processName));
            }
            else
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "::Executer:Killprocess(string sProcessName)" + this.isValidMessage(processName) + "Process is not running");
            }
        }

        /// <summary>
        /// This is installation countdown timer metod
        /// </summary>
        /// <param name="interval">timer interval</param>
        private void InstallationTimeoutTimer(double interval)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "Begin::Executer:InstallationTimeoutTimer(double interval)");

                // A countdown that is running goes on: each tick takes the interval off the stored
                // remainder, so a second timer would count twice, and a new one would start the
                // interval over at each InProgress check (every heartbeat with a version list).
                if (this.installationTimer != null)
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "End::Executer:InstallationTimeoutTimer(double interval)");
                    return;
                }

                // The interval is in milliseconds. The timer keeps its default AutoReset, so it
                // ticks until DisableTimer stops it.
                this.installationTimer = new System.Timers.Timer();
                this.installationTimer.Elapsed += new ElapsedEventHandler(this.OnInstallationTimedintervalEvent);
                this.installationTimer.Interval = interval;
                this.installationTimer.Enabled = true;
                this.installationTimer.Start();
                GC.KeepAlive(this.installationTimer);

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "End::Executer:InstallationTimeoutTimer(double interval)");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::Executer:InstallationTimeoutTimer(double interval):" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// This method disables the timer and does the resource cleanup mehanism
        /// </summary>
        private void DisableTimer()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "Begin::Executer:DisableTimer()");

                if (this.installationTimer != null)
                {
                    this.installationTimer.Enabled = false;
                    this.installationTimer.Close();
                    this.installationTimer.Dispose();
                    // Setting the field back to null is what lets InstallationTimeoutTimer build a
                    // new countdown later, because it creates one only when the field is null.
                    this.installationTimer = null;
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "End::Executer:DisableTimer()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::Executer:DisableTimer():" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// This is the installation countdown timer trigger event
        /// </summary>
        /// <param name="source">senser object</param>
        /// <param name="e">elasped event args</param>
        private void OnInstallationTimedintervalEvent(object source, ElapsedEventArgs e)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "Begin::Executer:OnInstallationTimedintervalEvent(object source, ElapsedEventArgs e)");

                // The tick size is read again on every tick, with the same 60000 ms fallback used
                // for the timer's interval. The amount subtracted matches the real tick only while
                // the setting still equals the interval the timer was built with.
                string clockInterval = System.Configuration.ConfigurationManager.AppSettings["InstallationTimeoutClockInterval"].ToUpper();
                double countdownInterval = Convert.ToDouble(string.IsNullOrEmpty(clockInterval) ? "60000" : clockInterval);
                string installState = RegistryClass.RegClassInstance.GetRegistryFieldValue("Installation_Status");

                // Only an InProgress installation counts down, and the remaining time lives in the
                // registry, not in memory. With 3600000 ms stored and 60000 ms ticks, each tick
                // writes back 60000 less. The sixtieth tick reaches 0, stops the timer and reports
                // the timeout.
                if (installState == Installation_Status.InProgress.ToString())
                {
                    this.totalSeconds = Convert.ToDouble(RegistryClass.RegClassInstance.GetRegistryFieldValue("InstallationTimeout").ToString());
                    this.timeRemaining = this.totalSeconds - countdownInterval;
                    RegistryClass.RegClassInstance.EditFieldValue("InstallationTimeout", this.timeRemaining.ToString());
                    if (this.timeRemaining <= 0)
                    {
                        this.DisableTimer();
                        this.InstalltionTimeoutUpdatetoServer();
                    }
                }
                else if (installState == Installation_Status.Installed.ToString() || installState == Installation_Status.Error.ToString())
                {
                    // A finished installation, whether it succeeded or failed, zeroes the stored
                    // time and stops the countdown. Any other status, such as Scheduled,
                    // Not_Installed or InstallationFailed, leaves the stored value as it is and
                    // the timer running.
                    RegistryClass.RegClassInstance.EditFieldValue("InstallationTimeout", "0");
                    this.DisableTimer();
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "End::Executer:OnInstallationTimedintervalEvent(object source, ElapsedEventArgs e)");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::Executer:OnInstallationTimedintervalEvent(object source, ElapsedEventArgs e) : " + ex.Message);
                // Errors in a tick go to the exception policy and are not rethrown. Because the
                // timer is not stopped on that path, it keeps ticking after a failed tick.
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.ClientPublicMethods);
            }
        }

        /// <summary>
        /// This method enables the installation timer on start of the execution
        /// </summary>
        private void EnableInstallationTimer()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "Begin::Executer:EnableInstallationTimer()");
                string timerinterval = System.Configuration.ConfigurationManager.AppSettings["InstallationTimeoutClockInterval"].ToUpper();
                // An empty setting falls back to 60000 ms, which is one tick per minute.
                // OnInstallationTimedintervalEvent reads the same key with the same fallback.
                timerinterval = string.IsNullOrEmpty(timerinterval) ? "60000" : timerinterval;
                this.InstallationTimeoutTimer(Convert.ToDouble(timerinterval));

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "End::Executer:EnableInstallationTimer()");
            }
            catch (Exception ex)
            {
                // Failures are both passed to the exception policy and thrown on to the caller.
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.ClientPublicMethods);
                throw;
            }
        }

        /// <summary>
        /// This method updates information to the server about the installation time out
        /// </summary>
        private void InstalltionTimeoutUpdatetoServer()
        {
            try
            {
                string exeName = string.Empty;
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "Begin::Executer:InstalltionTimeoutUpdatetoServer()");

                // The status is read again because the setup may have finished between the tick
                // and this call. Only a value still equal to "InProgress" is treated as a timeout.
                // The comparison uses VersionExecutionStatus.InProgress, whose name is the same
                // text as Installation_Status.InProgress.
                string status = RegistryClass.RegClassInstance.GetRegistryFieldValue("Installation_Status");

                if (System.Configuration.ConfigurationManager.AppSettings["InstallExeName"].ToString() != null)
                {
                    exeName = System.Configuration.ConfigurationManager.AppSettings["InstallExeName"].ToString();
                }

                // Both branches make the same update, so whether the setup process is still
                // running changes only the log entry written by IsProcessRunning. The version
                // becomes Error with InstallationExecutionException on versionInfoforSchedule, and
                // the server gets InstallationTimeout. A setup that is still running is not
                // stopped.
                if (this.IsProcessRunning(exeName))
                {
                    if (status == VersionExecutionStatus.InProgress.ToString())
                    {
                        this.versionInfoforSchedule.ExecutionErrorInfo = NotificationErrorType.InstallationExecutionException;
                        this.UpdateStatus(this.currVersionNum, VersionExecutionStatus.Error, Installation_Status.Error);
                        this.UpdateServer("Installation Time out", this.currVersionNum, false, NotificationErrorType.InstallationTimeout);
                    }
                }
                else
                {
                    if (status == VersionExecutionStatus.InProgress.ToString())
                    {
                        this.versionInfoforSchedule.ExecutionErrorInfo = NotificationErrorType.InstallationExecutionException;
                        this.UpdateStatus(this.currVersionNum, VersionExecutionStatus.Error, Installation_Status.Error);
                        this.UpdateServer("Installation Time out", this.currVersionNum, false, NotificationErrorType.InstallationTimeout);
                    }
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "End::Executer:InstalltionTimeoutUpdatetoServer()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.ClientPublicMethods);
                throw;
            }
        }

        /// <summary>
        /// This method checks whether installation is scheduled or not
        /// </summary>
        /// <returns>is scheduled day</returns>
        private bool IsScheduledDay()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "Begin::Executer:IsScheduledDay()");
                // DayOfWeek as a number runs from Sunday = 0 to Saturday = 6, in local time. On a
                // Wednesday day is 3, and any DaySchedule with DayId 3 opens the window.
                int day = (int)DateTime.Now.DayOfWeek;
                bool flag = false;

                // With the change window off, the weekday list alone decides, and an empty list
                // means no day qualifies. With it on, the weekday list is ignored and
                // CheckIfInstallationPossible decides.
                if (ConfigurationManager.ConfigurationManagerInstance.ServerConfig.IsChangewindowOn == false)
                {
                    if (ConfigurationManager.ConfigurationManagerInstance.ServerConfig.Scheduler.DaySchedules.Count > 0)
                    {
                        foreach (IXVEVO.NordaVo.ManagementConsole.Client.ConfigManager.ServerConfig.TaskScheduler.DaySchedule dayScheduleObj in ConfigurationManager.ConfigurationManagerInstance.ServerConfig.Scheduler.DaySchedules)
                        {
                            if (dayScheduleObj.DayId == day)
                            {
                                flag = true;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    flag = this.CheckIfInstallationPossible();
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "End::Executer:IsScheduledDay()");
                return flag;
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::Executer:IsScheduledDay():" + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// This method checks if installation possible
        /// </summary>
        /// <returns>the installation possible or not</returns>
        private bool CheckIfInstallationPossible()
        {
            bool isInstallationPossible = false;

            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "Begin::Executer:CheckIsInstallationPossible()");

                double installTimeout = 0;

                if (this.versionInfoforSchedule != null)
                {
                    // The timeout is doubled as in the installation countdown, so a version with
                    // InstallTimeout 30 passes 60 to the configuration manager. Without a stored
                    // version, 0 is passed.
                    installTimeout = Convert.ToDouble(this.versionInfoforSchedule.InstallTimeout) * 2;
                }

                isInstallationPossible = ConfigurationManager.ConfigurationManagerInstance.IsChangeWindowPeriodOn(installTimeout);

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.GeneralInformation, "End::Executer:CheckIsInstallationPossible()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::Executer:CheckIsInstallationPossible():" + ex.Message);
                throw ex;
            }

            return isInstallationPossible;
        }

        /// <summary>
        /// To make sure user input does not get interpreted as a control-channel
        /// </summary>
        /// <param name="userInput">User input string</param>
        /// <returns>Sanitized string</returns>
        public string isValidMessage(string userInput)
        {
            string safeUserInput = string.Empty;

            try
            {
                // Carriage returns and line feeds become underscores, so the text cannot start a
                // new log line: a, CR, LF, b becomes a__b. Null or empty input returns an empty
                // string, and every other character passes through unchanged.
                if (!string.IsNullOrEmpty(userInput))
                {
                    safeUserInput = userInput.Replace('\n', '_').Replace('\r', '_');
                }

                return safeUserInput;
            }
            catch (Exception ex)
            {
                safeUserInput = string.Empty;
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::Executer:isValidMessage():" + ex.Message);
                return safeUserInput;
            }
        }
    }
}
