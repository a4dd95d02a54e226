/*
 * Holds one version's identity, job, download and execution state, file list, checksum and install
 * timeout as settable properties.
 */
using System;
using System.Collections.Generic;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Common
{
    #region Class_VersionInfo
    /// <summary>
    /// VersionInfo class to store Version information.
    /// </summary>
    public class VersionInfo
    {

        public int VersionSequenceNumber { get; set; }
        public string VersionNumber { get; set; }
        public string VersionName { get; set; }
        public string JobName { get; set; }
        public string JobId { get; set; }
        /// <summary>
        /// A new VersionInfo starts with both statuses at 0, Pending, and both error infos at 0,
        /// NoError.
        /// </summary>
        public VersionExecutionStatus DownloadStatus { get; set; }
        /// <summary>
        /// Not initialised here, so it stays null until a caller assigns a list.
        /// </summary>
        public List<FileDetail> FileDetailList { get; set; }        
        public VersionExecutionStatus ExecutionStatus { get; set; }
        public DateTime ReleaseDate { get; set; }
        public NotificationErrorType DownloadErrorInfo { get; set; }
        public NotificationErrorType ExecutionErrorInfo { get; set; }
        public int DownloadRetryCount { get; set; }
        public string Checksum { get; set; }
        /// <summary>
        /// Kept as text; any caller needing a number must parse it.
        /// </summary>
        public string InstallTimeout { get; set; }
    }
    #endregion
}
