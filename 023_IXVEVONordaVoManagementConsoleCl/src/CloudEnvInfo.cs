namespace IXVEVO.NordaVo.ManagementConsole.Client.Common
{
    /// <summary>
    /// Zero means nothing is installing. Values are stored in order, so new ones must go at the
    /// end.
    /// </summary>
    public enum Installation_Status { No_Installation = 0, Installation_Pending, InProgress, Completed_Success, Completed_Failure,
        // Written to and read from the registry as text by the executer of another version; they
        // stay values of their own so each name reads back as written.
        Scheduled, Installed, Error, Not_Installed, InstallationFailed };
    /// <summary>
    /// Zero means no backup. Backup and restore results share one enum, so new ones must go at the
    /// end.
    /// </summary>
    public enum Backup_Restore_Status { No_Backup = 0, No_Restore, InProgress, Backup_Completed_Success, Backup_Completed_Failure, Restore_Completed_Success, Restore_Completed_Failure, Restore_Needed, Restore_NotNeeded,
        // Written to and read from the registry as text by the executer of another version; they
        // stay values of their own so each name reads back as written.
        Default, BackupStarted, BackupSucceeded, BackupFailed, NotPerformed, Not_Performed, RestoringFeature, RestoringSucceeded, RestoreSucceeded, RestoreFailed };
}
