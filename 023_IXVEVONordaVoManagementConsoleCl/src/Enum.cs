using System;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Common
{
    #region Enumerations

    /// <summary>
    /// VersionExecutionStatus Enum
    /// </summary>
    
    public  enum VersionExecutionStatus
    {
        /// <summary>
        /// Default value 0, so a new VersionInfo starts as Pending.
        /// </summary>
        Pending,
        InProgress,
        Completed,
        Error,
        // Names other versions use for the same states.
        NotStarted = Pending,
        NotInitiated = Pending,
        New = Pending,
        Done = Completed,
        Success = Completed,
        Failed = Error
    }

    /// <summary>
    /// NotificationInfomationType Enum
    /// </summary>
    public enum NotificationInformationType
    {
        /// <summary>
        /// No information.
        /// </summary>
        NoInformation,
        /// <summary>
        /// Updates are not required.
        /// </summary>
        UpdatesNotRequired,
        /// <summary>
        /// Updates are available for Download/Execution.
        /// </summary>
        UpdatesAvailable,
        /// <summary>
        /// Updates should not be downloaded further.
        /// </summary>
        UpdateLimitCrossed,
        /// <summary>
        /// Latest version not found
        /// </summary>
        VersionNotFound,
        /// <summary>
        /// Update already downloaded and ready for Reinstallation.
        /// </summary>
        ReInstall,
        // Names other versions use for the same states.
        NotSet = NoInformation,
        InstallationNotRequired = UpdatesNotRequired,
        InstallationRequired = UpdatesAvailable,
        AbortInstallationAsMaxDownloadExceeded = UpdateLimitCrossed,
        CurrentVersionNotFound = VersionNotFound,
        ReInstallationRequired = ReInstall,
        PushErrorInformation
    }

    /// <summary>
    /// NotificationErrorType Enum
    /// </summary>
    public enum NotificationErrorType
    {
        /// <summary>
        /// No Error
        /// </summary>
        NoError,
        /// <summary>
        /// Empty Url
        /// </summary>
        EmptyUrl,
        /// <summary>
        /// Invalid Url
        /// </summary>
        InvalidUrl,
        /// <summary>
        /// Backup Failed
        /// </summary>
        BackupFailed,
        /// <summary>
        /// Version Installation Failed
        /// </summary>
        InstallationFailed,
        /// <summary>
        /// Restore Failed
        /// </summary>
        RestoreFailed,
        /// <summary>
        /// Version Not Found
        /// </summary>
        VersionNotFound,
        /// <summary>
        /// Restore Completed
        /// </summary>
        RestoreCompleted,
        /// <summary>
        /// Checksum Failed
        /// </summary>
        ChecksumFailed,
        /// <summary>
        /// Transient Error
        /// </summary>
        TransientError,
        /// <summary>
        /// Installation Timeout
        /// </summary>
        InstallationTimeout,
        /// <summary>
        /// Sigature could not be verified
        /// </summary>
        InvalidSignature,
        /// <summary>
        /// No summary. Tells a suspended download apart from an error that can be retried.
        /// </summary>
        SuspendedError,
        /// <summary>
        /// Shares its name with NotificationInformationType.UpdateLimitCrossed, but its number
        /// differs, so do not cast between the two.
        /// </summary>
        UpdateLimitCrossed,
        /// <summary>
        /// Error related to file not found
        /// </summary>
        FileNotFound,
        /// <summary>
        /// Error related to access denied
        /// </summary>
        AccessDenied,
         /// <summary>
        /// Error related to JAMC registration failure
        /// </summary>
        JAMCRegistrationFailure,
         /// <summary>
        /// Error related to File extraction failed
        /// </summary>
        FileExtractFailed,
        // Names other versions use for the same errors.
        None = NoError,
        NotSet = NoError,
        ChecksumError = ChecksumFailed,
        SignatureFailed = InvalidSignature,
        JAMCRegisterationFailure = JAMCRegistrationFailure,
        PermissionDenied = AccessDenied,
        // Errors other versions report that have no name here yet.
        ArgumentError = FileExtractFailed + 1,
        ConnectionRefused,
        CurrentVersionNotFound,
        DecryptionFailed,
        DownloadCompletionAccessDeniedError,
        DownloadCompletionError,
        DownloadCompletionFileNotFoundError,
        DownloadFileSizeNotMatch,
        ExecuteQuarantineFailed,
        InstallationExecutionException,
        InvalidDownloadSite,
        InvalidNordaVoDownloadUrl,
        MaximumDownloadCountExceeded,
        QuarantineFilesAlreadyAvailable,
        ServerConnectionFailed,
        SocketConnectionClosed,
        TimeoutOccurred,
        ValidationFailed,
        ZipExtractionFailed,
        ZipFileNotFound
    }

    /// <summary>
    /// NotificationEventType Enum
    /// </summary>
    public enum NotificationEventType
    {
        /// <summary>
        /// Error Event
        /// </summary>
        Error,
        /// <summary>
        /// Information event
        /// </summary>
        Information,
        /// <summary>
        /// Warning event
        /// </summary>
        Warning,
        // Event types other versions report.
        Operation,
        Success,
        Update
    }

    #endregion
}
