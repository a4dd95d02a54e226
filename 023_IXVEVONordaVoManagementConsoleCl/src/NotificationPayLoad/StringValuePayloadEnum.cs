namespace IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoad
{
    /// <summary>
    /// Codes after the first are implicit, so each value depends on its position in this list.
    /// </summary>
    public enum StringValuePayloadEnum
    {
        RegistrationKeyforHearbeat = 0,
        RegistrationKeyforScheduler,
         TaskCheckerConfigurationXML,
        NotifyConfigChangeToScheduler,
        NotifyConfigChangeToHeartbeat,
        NotifyVersionInfoToDownloader,
        NotifyInstallationStatusToExecuter,
        NotifyBackupStatusToExecuter,
        NotifyRebootStatusToExecuter,
        NotifyRebootStatusToBalloon,
        
        /// <summary>
        /// Inserting a member anywhere shifts every later code by one, so add new members only at
        /// the end.
        /// </summary>
        NotifyInstallationStatusToDownloader,
        NotifyProceedInstallationToExecuter,
        NotifyWaitingtimeofInstallationToExecuter,
        NotifyExecuterServiceToStart,
        RegistrationKeyForRegisterClient,

        RegistrationClientIDForRegisterClient,
        RegistrationStatusForClient,
        NotifyInCompleteInstallationStatusToExecuter,
        NotifyToDownloaderFromHeartbeat,

        NotifyJAMConfig,
        NotifyCommandInQueueToUser,
        NotifyCommandElementToProcess,
        NotifyToCommandStatusToServer,
        NotifyToCommandInterpreter,
        NotifyToDuplexToStart,
        NotifyToDuplexToStop,
        NotifyToStartEverydayScheduler,
        NotifyToStopEverydayScheduler,
        NotifyToStartChangewindowtimer,


        NotifyToStopChangewindowtimer,
        NotifyToSendInstallationLog,
        NotifyBackAfterStartingExecution,
        NotifyBackJAMRegistrationDetail,
        NotifyBackJAMVersionStateDetail,
        NotifyToGetJAMRegistrationKey,
        NotifyControllertoStartJamTimer,
        NotifytoStartSerivce,
        NotifytoStopService,
        NotifytoUpdateJAMProxy,

        /// <summary>
        /// Ends the list: NotifytoStartWeeklyScheduler is one less than
        /// NotifyToStopWeeklyScheduler.
        /// </summary>
        NotifytoStartWeeklyScheduler,
        NotifyToStopWeeklyScheduler,
        // Members used by callers from other versions, added at the end so earlier codes keep
        // their values.
        AdminUpdateAutotimer,
        BackupRestoreRegistryValue,
        CheckForUpdateDownloads,
        CommandResult,
        CommandUpdater,
        DuplexConnect,
        DuplexDisConnect,
        HPMessage,
        InitializeEverydayScheduler,
        InitializeHeartbeat,
        InstallationAlreadyInProgress,
        InstallationRegistryValue,
        KillEverydayScheduler,
        KillMonthlyScheduler,
        LOADWEPPLUGIN,
        LSR_CancelOff,
        LicenseNotification,
        LogOut,
        ModuleCheckInProgressPayload,
        NewVersionRelease,
        ProceedInstallation,
        ProvisioningUpdater,
        ReInitializeTaskAndFireHeartBeat,
        ReStartScheduler,
        RebootSystem,
        RebootSystemPostInstall,
        RefreshContractMenu,
        STARTJAMSETTINGWIZARD,
        STARTJAVAAPP,
        SendCommandForUserAction,
        SendServerConfig,
        StartMonthlyScheduler,
        StartScheduler,
        UpdateJamConfig,
        UpdatePackPath,
        UpdateXmlDownloadPayload,
        UploadFile,
        WaitingTimeofInstallation,
        // Heartbeat listens under this name for what ConfigManager publishes as InitializeHeartbeat.
        StartHeartbeat = InitializeHeartbeat,
        // WeeklyScheduler (once the monthly scheduler) starts under this name on what Heartbeat
        // publishes as StartMonthlyScheduler when the month changes.
        WeeklyScheduler = StartMonthlyScheduler,
        // A server HEARTBEAT command (NotificationCommands) sends the heartbeat as the timer's CommandUpdater does.
        HeartBeat = CommandUpdater,
        // A server TASKCHECK command (NotificationCommands) asks for the task configuration as the timer's ProvisioningUpdater does.
        UserLoggedIn = ProvisioningUpdater,
        // InterpreterUtility re-picks an aborted command under this name; the CommandInterpreter takes it as SendCommandForUserAction.
        Repicked = SendCommandForUserAction,
        // Executer listens under this name for what Downloader publishes as InstallationAlreadyInProgress.
        VersionInfoObject = InstallationAlreadyInProgress
    }
}
