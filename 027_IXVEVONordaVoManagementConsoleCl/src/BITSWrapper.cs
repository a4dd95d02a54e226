/*
 * Downloads a version's packages through the Windows Background Intelligent Transfer Service using
 * SharpBits, then verifies, extracts and reports them. DownloadVersion first checks whether the
 * package is already on disk and valid. If it is not, DownloadVersion creates a job named from
 * JOBNAME, the delimiter and the version number, adds credentials, proxy settings, files and
 * handlers, and resumes the job. When BITS reports a transfer or an error, the handlers run
 * CompletePendingJobs or cancel the failed job. CompletePendingJobs completes jobs, checks
 * checksum and optional signature, runs the package to extract it, updates the version status XML
 * and publishes notifications, retrying failed completions through DownloadVersion up to
 * RETRYCOUNT times. A static lock shared by every instance serializes job enumeration and status
 * updates, and the external processes (bitsadmin, signtool and the package) are run synchronously.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using NotificationPayLoad = IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoad;
using IXVEVO.NordaVo.ManagementConsole.Client.NotificationManager;
using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;
using IXVEVO.NordaVo.ManagementConsole.Security;
using SharpBits.Base;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Downloader
{
    /// <summary>
    /// Wrapper class for BITS.ONET
    /// </summary>
    public class BITSWrapper : IDisposable
    {
        /// <summary>
        /// Every job this class creates is named with this prefix, the delimiter and a version
        /// number. IsJobExists, CheckAndUpdateJobState, CompletePendingJobs and the error handler
        /// find their jobs by checking that the display name contains this prefix.
        /// </summary>
        private const string JOBNAME = "NordaVoJob";
        /// <summary>
        /// Separates the prefix from the version number in a job name. GetVersionNumber splits at
        /// the first occurrence, so a version that itself contains an underscore is still recovered
        /// whole.
        /// </summary>
        private const string JOBNAMEDELIMITER = "_";
        /// <summary>
        /// Upper bound on DownloadRetryCount. A version is downloaded again only while its count is
        /// below this value, so after the first attempt at most three retries are made.
        /// </summary>
        private const int RETRYCOUNT = 3;
        /// <summary>
        /// Static, so one lock is shared by every BITSWrapper in the process. Monitor is
        /// re-entrant, which lets CompletePendingJobs hold the lock while calling
        /// CheckForPendingRetryDownloads and UpdateErrorInfoInVersionXmlStatus, which take it again
        /// on the same thread.
        /// </summary>
        private static object syncRootLockInstance = new object();
        /// <summary>
        /// Holds the UserName app setting as stored. CreateJob passes it through
        /// Security.Common.Decrypt before using it as the server user name.
        /// </summary>
        private string USERNAME = string.Empty;
        /// <summary>
        /// The job most recently made by CreateJob on this instance. Each new download, including
        /// each retry, replaces it, and Dispose releases only the job held here, not jobs reached
        /// by enumeration.
        /// </summary>
        private BitsJob nordaVoJob = null;
        private BitsManager bitsManager = new BitsManager();
        /// <summary>
        /// Defaults to the application base directory and is replaced in the constructor when
        /// DownloadPath is set. AddFiles, CheckFilesIntegrity and ExtractDownloadedFile all build
        /// paths from this one value, so files are saved, checked and extracted in the same folder.
        /// </summary>
        private string destinationPath = AppDomain.CurrentDomain.BaseDirectory;
        private bool disposed;
        /// <summary>
        /// Built from the hashed EncodeVal setting. GetData uses it to unprotect the password and
        /// domain that CreateJob reads from the registry.
        /// </summary>
        private Encryption encryption;
        
        /// <summary>
        /// Result of CheckFilesIntegrity. Valid means the checksum matched, the signature passed or
        /// was not checked, and extraction ran. InValid means nothing could be checked: no list, no
        /// usable file name, file missing or no checksum. The other three each map to their own
        /// NotificationErrorType in CompletePendingJobs.
        /// </summary>
        private enum FileIntegrity
        {
            Valid,
            InValid,
            ChecksumError,
            SignatureFailed,
            FileExtractFailed
        }

        #region Constructor
        /// <summary>
        /// Reads settings once: the download folder, the encrypted user name and the EncodeVal key.
        /// Example: with base directory C:\App\bin\ and DownloadPath ..\Downloads, the setting
        /// becomes ..\DOWNLOADS and then \DOWNLOADS once ".." is stripped. Removing "\bin\" from
        /// the base gives C:\App, and C:\App\DOWNLOADS is created if it does not exist.
        /// </summary>
        public BITSWrapper()
        {
            // The setting is upper-cased before use, so the folder is created with a capitalised
            // name.
            string downloadPath = ConfigurationManager.AppSettings["DownloadPath"].ToUpper();
            this.USERNAME = ConfigurationManager.AppSettings["UserName"];
            if (!String.IsNullOrEmpty(downloadPath))
            {
                // Joined without a separator, so the leading backslash left after stripping ".."
                // supplies it. Every ".." is removed, so no parent-directory step survives. The
                // "\bin\" replacement is case-sensitive and removes every occurrence.
                this.destinationPath = this.destinationPath.Replace(@"\bin\", string.Empty) + downloadPath.Replace("..", string.Empty);
                if (!Directory.Exists(this.destinationPath))
                {
                    Directory.CreateDirectory(this.destinationPath);
                }
            }

            string encodeVal = String.Empty;
            if (ConfigurationManager.AppSettings["EncodeVal"] != null)
            {
                encodeVal = ConfigurationManager.AppSettings["EncodeVal"].ToString();
                // The hash of the setting, not the raw value, is what Encryption receives as its
                // key.
                encodeVal = Security.Common.Hash(encodeVal);
            }

            // Always created, so GetData has an Encryption object even when EncodeVal is absent.
            this.encryption = new Encryption(encodeVal);
        }
        #endregion

        #region Destructor
        /// <summary>
        /// This destructor will run only if the Dispose 
        /// method does not get called.
        /// It gives your base class the opportunity to 
        /// finalize.
        /// Do not provide destructors in types derived 
        /// from this class.
        /// </summary>
        ~BITSWrapper()
        {  
            // Do not re-create Dispose clean-up code here.
            Dispose(false);
        }
        #endregion

        #region  Dispose Methods
        /// <summary>
        /// Callpoint methos for dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Called with true from Dispose and with false from the finalizer. The BITS manager
            // and the current job are released only when disposing is true, since managed objects
            // may already be finalized during finalization. The disposed flag makes any later call
            // only log. Exceptions are logged and rethrown here; the public Dispose swallows them.
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::BITSWrapper:Dispose(bool)");
                // Check to see if Dispose has already been called.
                if (!this.disposed)
                {
                    // If disposing equals true, dispose all managed 
                    // and unmanaged resources.
                    if (disposing)
                    {
                        // Dispose managed resources.
                        if (this.bitsManager != null)
                        {
                            this.bitsManager.Dispose();
                        }
                        // Only the job held in nordaVoJob is released here. No Cancel call is
                        // made, and jobs found through enumeration are not touched.
                        if (this.nordaVoJob != null)
                        {
                            this.nordaVoJob.Dispose();
                        }
                    }
                    // Note disposing has been done.
                    this.disposed = true;
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::BITSWrapper:Dispose(bool)");
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::BITSWrapper:Dispose(bool):Exception occurred while disposing");
                throw;
            }            
        }

        /// <summary>
        /// User callpoint for dispose, this implementation 
        /// cannot be overridden
        /// </summary>
        public void Dispose()
        {
            // If Dispose(true) throws, the error is logged and swallowed and SuppressFinalize is
            // skipped, so the finalizer can still run Dispose(false) later.
            try
            {
                Dispose(true);
                GC.SuppressFinalize(this);  
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::BITSWrapper:Dispose():Exception occurred while disposing");           
            }         
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Entry point for one version. It skips the download when CheckFilesIntegrity already
        /// finds a valid, extracted package; otherwise it starts a new BITS job for the version's
        /// files. Completion is not awaited: it arrives later through the transferred or error
        /// handlers. CheckForDownloadRetryAndUpdateXML also calls this for retries, and each call
        /// replaces nordaVoJob.
        /// </summary>
        public void DownloadVersion(VersionInfo versionInfo)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::BITSWrapper:DownloadVersion()");
                
                // Besides testing, CheckFilesIntegrity runs the package to extract it when the
                // checksum matches, so Valid here means the files are already unpacked into
                // destinationPath.
                FileIntegrity integrity = this.CheckFilesIntegrity(versionInfo);

                if (integrity != FileIntegrity.Valid)
                {
                    // Order matters. CreateJob sets nordaVoJob, which AddFiles, AddSecurityCheck
                    // and StartJob all use, and files and flags must be in place before StartJob
                    // resumes the job, which BITS creates suspended.
                    this.CreateJob(versionInfo);
                    this.AddFiles(versionInfo.FileDetailList);

                    bool checkCrl = false;
                    string checkCrlFlag = ConfigurationManager.AppSettings["CheckCRLforBITS"];
                    if (!string.IsNullOrEmpty(checkCrlFlag))
                    {
                        // Convert.ToBoolean accepts only true or false, in any case, after
                        // trimming. Any other non-empty value throws FormatException, which the
                        // catch below logs and rethrows before any job is started.
                        checkCrl = Convert.ToBoolean(checkCrlFlag.Trim());
                    }

                    if (checkCrl)
                    {
                        this.AddSecurityCheck();
                    }
                    else
                    {
                        NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info, "BITSWrapper:DownloadVersion::CRLforBITS flag is off, so the job does not check for CRL.");
                    }

                    // Resume begins the transfer. From here BITS works in the background and
                    // reports through the handlers that CreateJob attached.
                    this.StartJob();
                    versionInfo.DownloadStatus = VersionExecutionStatus.InProgress;
                    NotificationInfo version = new NotificationInfo
                    {
                        ModuleName = ClientModuleName.Downloader,
                        NotificationEventType = NotificationEventType.Update,
                        ErrorInfo = NotificationErrorType.None,
                        Message = "Download started successfully. Job-name :" + this.nordaVoJob.DisplayName,
                        VersionNumber = versionInfo.VersionNumber
                    };

                    // Publishes, through the process-wide notification manager, that the download
                    // has started, naming the BITS job.
                    NotificationManager.NotificationManager.NotificationManagerInstance.Publish(version);
                }
                else
                {
                    // Marked Completed with no job at all, since the files have already passed
                    // every check and been extracted.
                    versionInfo.DownloadStatus = VersionExecutionStatus.Completed;
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info, "BITSWrapper:DownloadVersion::Download not needed as the file is already downloaded and not modified.");
                }

                // Persists the version status in both branches: InProgress after a job starts,
                // Completed when the files were already valid.
                ConfigManager.ConfigurationManager.ConfigurationManagerInstance.NordaVoVersionDetail.UpdateVersionStatusXml(versionInfo.VersionNumber, true);
                // Only a package already valid on disk notifies the executer here; after a fresh
                // download this happens at the end of CompletePendingJobs.
                if ((FileIntegrity.Valid == integrity))
                {
                    this.NotifyInstallationStatusToExecuter();
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::BITSWrapper:DownloadVersion()");
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::BITSWrapper:DownloadVersion():Exception occurred while downloading the version by creating new job");
                throw;
            }
        }

        /// <summary>
        /// Reports whether a current-user BITS job exists whose display name contains both the job
        /// prefix and versName. Matching is by substring, so a versName of 1.2 also matches a job
        /// for 1.20. Returning from inside the loop still releases the lock through finally.
        /// </summary>
        public bool IsJobExists(string versName)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::BITSWrapper:IsJobExists()");
                // Taken before enumerating because EnumJobs refreshes the manager's Jobs
                // collection, which the other methods and the BITS callbacks also walk.
                Monitor.Enter(syncRootLockInstance);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "BITSWrapper:IsJobExists()::Entered Lock");
                this.bitsManager.EnumJobs(JobOwner.CurrentUser);
                foreach (BitsJob job in this.bitsManager.Jobs.Values)
                {
                    if (job != null && job.DisplayName.Contains(JOBNAME) && job.DisplayName.Contains(versName))
                    {
                        return true;
                    }
                }                
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::BITSWrapper:IsJobExists()");
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::BITSWrapper:IsJobExists():Exception occurred while checking for job exists");
                throw;
            }
            finally
            {
                Monitor.Exit(syncRootLockInstance);
            }

            // Reached only when no job matched; finally has already released the lock.
            return false;
        }

        /// <summary>
        /// Looks at the current-user jobs for one version and cancels those BITS left in
        /// TransientError or Suspended. For each, it marks the version Error with the matching
        /// error type, persists it and pushes an error notification. Returns true only for a
        /// transient error, at the first such job. A suspended job is cancelled and reported but
        /// the loop goes on, and the result stays false unless a transient-error job follows.
        /// </summary>
        public bool CheckAndUpdateJobState(VersionInfo versInfo)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::BITSWrapper:CheckAndUpdateJobState()");
               
                Monitor.Enter(syncRootLockInstance);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "BITSWrapper:CheckAndUpdateJobState()::Entered Lock");

                this.bitsManager.EnumJobs(JobOwner.CurrentUser);
                foreach (BitsJob job in this.bitsManager.Jobs.Values)
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "BITSWrapper:CheckAndUpdateJobState() :Inside foreach");
                    if (job != null && job.DisplayName.Contains(JOBNAME) && job.DisplayName.Contains(versInfo.VersionNumber))
                    {
                        NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "BITSWrapper:CheckAndUpdateJobState() :" + this.isValidMessage(job.DisplayName));
                        if (job.State == JobState.TransientError)
                        {
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "BITSWrapper:CheckAndUpdateJobState():Transient error, inform to server");
                            // The error text is read before Cancel, since a cancelled job is
                            // removed from BITS.
                            string errorMsg = "Unable to download; Transient error." + this.NotifyError(job.Error);
                            job.Cancel();
                            versInfo.DownloadStatus = VersionExecutionStatus.Error;
                            versInfo.DownloadErrorInfo = NotificationErrorType.TransientError;
                            ConfigManager.ConfigurationManager.ConfigurationManagerInstance.NordaVoVersionDetail.UpdateVersionStatusXml(versInfo.VersionNumber, true);
                            NotificationInfo errorNotification = new NotificationInfo
                            {
                                ModuleName = ClientModuleName.Downloader,
                                NotificationEventType = NotificationEventType.Error,
                                ErrorInfo = NotificationErrorType.TransientError,
                                NotificationInfoType = NotificationInformationType.PushErrorInformation,
                                Message = errorMsg,
                                VersionNumber = versInfo.VersionNumber
                            };

                            NotificationManager.NotificationManager.NotificationManagerInstance.Publish(errorNotification);
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info,
                                "BITSWrapper::Error : " + errorMsg + ".VersionNumber : " +
                                this.isValidMessage(versInfo.VersionNumber));
                            return true;
                        }
                        else if (job.State == JobState.Suspended)
                        {
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "BITSWrapper:CheckAndUpdateJobState():Transient error, inform to server");
                            string errorMsg = "Unable to download; Suspended error" + this.NotifyError(job.Error);
                            job.Cancel();
                            versInfo.DownloadStatus = VersionExecutionStatus.Error;
                            versInfo.DownloadErrorInfo = NotificationErrorType.SuspendedError;
                            ConfigManager.ConfigurationManager.ConfigurationManagerInstance.NordaVoVersionDetail.UpdateVersionStatusXml(versInfo.VersionNumber, true);
                            NotificationInfo errorNotification = new NotificationInfo
                            {
                                ModuleName = ClientModuleName.Downloader,
                                NotificationEventType = NotificationEventType.Error,
                                ErrorInfo = NotificationErrorType.SuspendedError,
                                NotificationInfoType = NotificationInformationType.PushErrorInformation,
                                Message = errorMsg,
                                VersionNumber = versInfo.VersionNumber
                            };

                            NotificationManager.NotificationManager.NotificationManagerInstance.Publish(errorNotification);
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info,
                                "BITSWrapper::Error : " + errorMsg + ".VersionNumber : " +
                                this.isValidMessage(versInfo.VersionNumber));
                        }
                    }
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::BITSWrapper:CheckAndUpdateJobState()");
                return false;
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::BITSWrapper:CheckAndUpdateJobState():Exception occurred while checking for job exists");
                throw;
            }
            finally
            {
                Monitor.Exit(syncRootLockInstance);
            }
        }
       

        /// <summary>
        /// Completes the transferred jobs, re-attaches handlers to the queued/connecting/transferring jobs
        /// and cancels the jobs which are in error or transient error state
        /// </summary>
        public bool CompletePendingJobs()
        {
            // Result of NotifyInstallationStatusToExecuter, returned to the caller: true only when
            // no version is pending or in progress for installation.
            bool pendingExecution = false;
            // Version of the last transferred job met in the loop; the outer catch puts it in the
            // notification it publishes.
            string versionnumber = String.Empty;
            // Set when Complete fails. That path has already published its own error, so the outer
            // catch then skips its generic notification.
            bool downloadError = false;
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::BITSWrapper:CompletePendingJobs()");
                
                Monitor.Enter(syncRootLockInstance);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "BITSWrapper:CompletePendingJobs()::Entered Lock");
                // The job values are copied with ToArray, so Complete and Cancel inside the loop
                // cannot change the collection being walked. Every current-user job with the
                // prefix is handled, not only the one that raised an event, so one call sweeps all
                // NordaVo jobs.
                foreach (BitsJob job in this.bitsManager.EnumJobs(JobOwner.CurrentUser).Values.ToArray())
                {
                    if (job != null && job.DisplayName.Contains(JOBNAME))
                    {
                        // Name and id are read up front because Complete or Cancel ends the job,
                        // and both values are still needed afterward for status and notifications.
                        string displayName = job.DisplayName;
                        string jobId = job.JobId.ToString();
                        // Transferred means BITS holds all the bytes but the files are not yet at
                        // their local names. Complete moves them there, and only then can the
                        // integrity check read them.
                        if (job.State == JobState.Transferred)
                        {
                            // The version comes from the job name; for example, NordaVoJob_2.0
                            // gives 2.0. If no version is found, downloadedPack is null and only
                            // log entries are written for it.
                            versionnumber = this.GetVersionNumber(displayName);
                            VersionInfo downloadedPack = ConfigManager.ConfigurationManager.ConfigurationManagerInstance.NordaVoVersionDetail.GetVersionInfoByNumber(versionnumber);
                            // Complete is wrapped on its own so that its failure can be reported
                            // against the version before the exception leaves the sweep.
                            try
                            {
                                job.Complete();
                            }
                            catch (Exception ex)
                            {
                                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::BITSWrapper:CompletePendingJobs(): Download error:" + ex.Message + ", so cancelling the job name: " + this.isValidMessage(displayName));
                                downloadError = true;
                                job.Cancel();
                                if (downloadedPack != null)
                                {
                                    downloadedPack.DownloadStatus = VersionExecutionStatus.Error;
                                    string strError = string.Empty;

                                    // The error type is chosen from the exception text. A message
                                    // containing both Access and denied (case-sensitive) is
                                    // reported as access denied; every other failure is reported
                                    // as file not found.
                                    if (ex.Message.Contains("Access") && ex.Message.Contains("denied"))
                                    {
                                        strError = "Download could not complete, as access is denied.";
                                        downloadedPack.DownloadErrorInfo = NotificationErrorType.DownloadCompletionAccessDeniedError;
                                    }
                                    else
                                    {
                                        strError = "Download could not complete, as file is not found.";
                                        downloadedPack.DownloadErrorInfo = NotificationErrorType.DownloadCompletionFileNotFoundError;
                                    }

                                    ConfigManager.ConfigurationManager.ConfigurationManagerInstance.NordaVoVersionDetail.UpdateVersionStatusXml(downloadedPack.VersionNumber, true);
                                    NotificationInfo errornotification = new NotificationInfo
                                    {
                                        ModuleName = ClientModuleName.Downloader,
                                        NotificationEventType = NotificationEventType.Error,
                                        ErrorInfo = downloadedPack.DownloadErrorInfo,
                                        NotificationInfoType = NotificationInformationType.PushErrorInformation,
                                        Message = strError,
                                        VersionNumber = downloadedPack.VersionNumber
                                    };

                                    NotificationManager.NotificationManager.NotificationManagerInstance.Publish(errornotification);
                                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info, "BITSWrapper:: Download Error: " + strError + ". VersionNumber:" + this.isValidMessage(downloadedPack.VersionNumber));
                                }
                                else
                                {
                                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "BITSWrapper:CompletePendingJobs():Null object : versionInfo");
                                }

                                // Rethrown after reporting, which ends this sweep and skips the
                                // retry check and the executer notification. The outer catch sees
                                // downloadError and publishes nothing more.
                                throw ex;
                            }

                            if (downloadedPack != null)
                            {
                                // Runs after Complete so the files are at their final paths; a
                                // Valid result also means the package has been extracted.
                                FileIntegrity integrity = this.CheckFilesIntegrity(downloadedPack);
                                if (integrity != FileIntegrity.Valid)
                                {
                                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "BITSWrapper:CompletePendingJobs():Checksum of the downloaded file not same, update to server");
                                    downloadedPack.DownloadStatus = VersionExecutionStatus.Error;
                                    string errorMsg = string.Empty;

                                    // Each failure kind maps to its own error type. InValid (for
                                    // example, file missing or no checksum) gets the generic
                                    // message but the ChecksumError type.
                                    if (integrity == FileIntegrity.ChecksumError)
                                    {
                                        errorMsg = "Download completed but checksum didn't match.";
                                        downloadedPack.DownloadErrorInfo = NotificationErrorType.ChecksumError;
                                    }
                                    else if (integrity == FileIntegrity.SignatureFailed)
                                    {
                                        errorMsg = "Download completed but signature is invalid.";
                                        downloadedPack.DownloadErrorInfo = NotificationErrorType.SignatureFailed;
                                    }
                                    else if (integrity == FileIntegrity.FileExtractFailed)
                                    {
                                        errorMsg = "Download completed but unable to extract the file.";
                                        downloadedPack.DownloadErrorInfo = NotificationErrorType.FileExtractFailed;
                                    }
                                    else
                                    {
                                        errorMsg = "Download completed but unable to validate checksum or signature or extract.";
                                        downloadedPack.DownloadErrorInfo = NotificationErrorType.ChecksumError;
                                    }

                                    ConfigManager.ConfigurationManager.ConfigurationManagerInstance.NordaVoVersionDetail.UpdateVersionStatusXml(downloadedPack.VersionNumber, true);
                                    NotificationInfo errornotification = new NotificationInfo
                                    {
                                        ModuleName = ClientModuleName.Downloader,
                                        NotificationEventType = NotificationEventType.Error,
                                        ErrorInfo = downloadedPack.DownloadErrorInfo,
                                        NotificationInfoType = NotificationInformationType.PushErrorInformation,
                                        Message = errorMsg,
                                        VersionNumber = downloadedPack.VersionNumber
                                    };

                                    NotificationManager.NotificationManager.NotificationManagerInstance.Publish(errornotification);
                                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info, "BITSWrapper:: Download Error: " + errorMsg + ". VersionNumber:" + this.isValidMessage(downloadedPack.VersionNumber));
                                }
                                else
                                {
                                    // On success the job name and id are recorded on the version
                                    // before its status is persisted below.
                                    downloadedPack.DownloadStatus = VersionExecutionStatus.Completed;
                                    downloadedPack.JobName = displayName;
                                    downloadedPack.JobId = jobId;
                                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info, "BITSWrapper:: Download completed successfully. Job-name :" + this.isValidMessage(displayName));

                                    // Sending notification to nordavo that latest pack is downloaded.
                                    NotificationInfo downloadNotification = new NotificationInfo
                                    {
                                        ModuleName = ClientModuleName.Downloader,
                                        NotificationEventType = NotificationEventType.Update,
                                        ErrorInfo = NotificationErrorType.None,
                                        Message = "Download completed successfully. Job-name :" + displayName,
                                        VersionNumber = downloadedPack.VersionNumber
                                    };

                                    NotificationManager.NotificationManager.NotificationManagerInstance.Publish(downloadNotification);
                                }
                            }
                            else
                            {
                                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "BITSWrapper:CompletePendingJobs():Null object : versionInfo while fetching from GetVersionInfoByNumber()");
                            }

                            
                            // Persists whatever this branch set, Completed or an error, keyed by
                            // the number taken from the job name. It runs even when no VersionInfo
                            // was found.
                            ConfigManager.ConfigurationManager.ConfigurationManagerInstance.NordaVoVersionDetail.UpdateVersionStatusXml(versionnumber, true);
                        }
                        else if (job.State == JobState.Queued || job.State == JobState.Connecting || job.State == JobState.Transferring)
                        {
                            // Jobs still queued, connecting or transferring get this instance's
                            // handlers, so their later transfer or error events reach
                            // CompletePendingJobs or the error handler.
                            this.AddHandlers(job);
                        }
                        else if (job.State == JobState.Error || job.State == JobState.TransientError)
                        {
                            // The error is formatted before Cancel removes the job.
                            // UpdateErrorInfoInVersionXmlStatus then marks the version failed and
                            // may start a retry through DownloadVersion while this lock is still
                            // held.
                            string errorMessage = this.NotifyError(job.Error);
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info, "BITSWrapper:: Download Error. Cancelling the job - name: " + this.isValidMessage(displayName) + "Message :" + errorMessage);
                            job.Cancel();
                            this.UpdateErrorInfoInVersionXmlStatus(displayName, errorMessage, NotificationErrorType.DownloadCompletionError);
                            
                        }
                    }
                }
                // Retry failures are logged and swallowed so that the executer notification below
                // still runs.
                try
                {
                    this.CheckForPendingRetryDownloads();
                }
                catch (Exception ex)
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::BITSWrapper:CompletePendingJobs():Exception occurred while completing the transferred job." + ex.Message);
                }

                // The result of the whole sweep: true when no installation is pending or in
                // progress.
                pendingExecution = this.NotifyInstallationStatusToExecuter();
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::BITSWrapper:CompletePendingJobs()");
                
            }
            catch (Exception ex)
            {
                // Logs the full exception, publishes a generic notification unless the Complete
                // path already reported, and rethrows. Finally releases the lock in every case.
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::BITSWrapper:CompletePendingJobs():Exception occurred while completing the transferred job." + ex.Message + "," + ex.ToString());
                if (!downloadError)
                {
                    // The job name in this message is that of nordaVoJob, the job this instance
                    // last created, which may differ from the job being completed. It is empty
                    // when this instance has created no job.
                    NotificationInfo downloadNotification = new NotificationInfo
                    {
                        ModuleName = ClientModuleName.Downloader,
                        NotificationEventType = NotificationEventType.Update,
                        ErrorInfo = NotificationErrorType.TransientError,
                        Message = "Download Error. Exception occurred while completing job. " + ex.Message + " Job-name :" + (this.nordaVoJob != null ? this.nordaVoJob.DisplayName : string.Empty),
                        VersionNumber = versionnumber
                    };
                    NotificationManager.NotificationManager.NotificationManagerInstance.Publish(downloadNotification);
                }

                throw ex;
            }
            finally
            {
                Monitor.Exit(syncRootLockInstance);
            }

            return pendingExecution;
        }
        #endregion

        #region Utility Methods - Private
        /// <summary>
        /// Verifies the file's Authenticode signature by running signtool verify /pa with the
        /// signtool.exe found under UtilityPath below the base directory. The result is true only
        /// when the tool exits with 0 and its standard output contains success in any case. An
        /// empty path, an empty UtilityPath or any other outcome gives false. A failure to start
        /// the tool is logged and rethrown.
        /// </summary>
        private bool ValidateSignature(string filePath)
        {
            bool output = false;
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::BITSWrapper:ValidateSignature(string)");
                if (!String.IsNullOrEmpty(filePath))
                {
                    string utilityPath = ConfigurationManager.AppSettings["UtilityPath"].ToUpper();
                    if (!string.IsNullOrEmpty(utilityPath))
                    {
                        string utilitypath = AppDomain.CurrentDomain.BaseDirectory + utilityPath + "//signtool.exe";
                        // Quoted so a path containing spaces reaches the tool as one argument.
                        filePath = string.Format("\"{0}\"", filePath);
                        string arguments = "verify /pa " + filePath;

                        var proc = new Process
                        {
                            StartInfo =
                            {
                                UseShellExecute = false,
                                RedirectStandardOutput = true,
                                FileName = utilitypath,
                                Arguments = arguments,
                                WindowStyle = ProcessWindowStyle.Hidden,
                                CreateNoWindow = true
                            }
                        };
                        proc.Start ();
                        // Standard output is read to the end before WaitForExit, because waiting
                        // first could block indefinitely if the tool filled the output pipe.
                        string stdoutx = proc.StandardOutput.ReadToEnd ();
                        proc.WaitForExit ();
                        int exitCode = proc.ExitCode;
                        proc.Close ();
                        NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "BITSWrapper:ValidateSignature(string):output :" + this.isValidMessage(stdoutx));
                        // Exit code 0 alone is not enough. For example, output containing
                        // Successfully verified passes because its lower-cased form contains
                        // success.
                        if (exitCode == 0 && !string.IsNullOrEmpty(stdoutx) && stdoutx.ToLower().Contains("success"))
                        {
                            return true;
                        }
                    }
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::BITSWrapper:ValidateSignature(string)");
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Exception::BITSWrapper:ValidateSignature(string)");
                throw;
            }

            return output;
        }

        /// <summary>
        /// Runs bitsadmin /SetProxySettings for the current job with OVERRIDE, the given proxy list
        /// and NULL as the bypass list. This comes in addition to the values CreateJob sets through
        /// SharpBits. The exit code is not read; only a failure to start the process raises an
        /// exception.
        /// </summary>
        private void AddProxySettings(string proxyInfo)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::BITSWrapper:AddProxySettings()");
                string commandPath = @"bitsadmin";
                // JobId is a Guid, and the doubled braces are format escapes, so the id is written
                // wrapped in literal braces, the form bitsadmin takes for a job.
                string jobGuid = string.Format("{{{0}}}", this.nordaVoJob.JobId);
                string parameter = " /SetProxySettings " + jobGuid + " OVERRIDE " + QuoteArgument(proxyInfo) + " NULL";

                Process proc = new Process
                {
                    StartInfo =
                    {
                        UseShellExecute = false,
                        RedirectStandardOutput = false,
                        FileName = commandPath,
                        Arguments = parameter,
                        WindowStyle = ProcessWindowStyle.Hidden,
                        CreateNoWindow = true
                    }
                };
                proc.Start();
                proc.WaitForExit();
                proc.Close();

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::BITSWrapper:AddProxySettings()");
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Exception::BITSWrapper:AddProxySettings()");
                throw;
            }
        }

        /// <summary>
        /// Runs bitsadmin /SetCredentials for the current job with target PROXY and scheme BASIC,
        /// passing the user name and the password each through QuoteArgument. Like the other
        /// bitsadmin helpers, it waits for exit but reads neither exit code nor output.
        /// </summary>
        private void AddProxyCredentials(string userName, string password)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::BITSWrapper:AddProxyCredentials()");
                string commandPath = @"bitsadmin";
                string jobGuid = string.Format("{{{0}}}", this.nordaVoJob.JobId);
                string parameter = " /SetCredentials " + jobGuid + " PROXY BASIC " + QuoteArgument(userName) + " " + QuoteArgument(password);

                Process proc = new Process
                {
                    StartInfo =
                    {
                        UseShellExecute = false,
                        RedirectStandardOutput = false,
                        FileName = commandPath,
                        Arguments = parameter,
                        WindowStyle = ProcessWindowStyle.Hidden,
                        CreateNoWindow = true
                    }
                };
                proc.Start();
                proc.WaitForExit();
                proc.Close();
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::BITSWrapper:AddProxyCredentials()");
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Exception::BITSWrapper:AddProxySettings()");
                throw;
            }
        }

        /// <summary>
        /// Wraps a value in double quotes and escapes inner quotes with a backslash so it stays one
        /// command-line argument. Null becomes an empty quoted argument. Example: ab"c becomes
        /// "ab\"c".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            return "\"" + (value ?? string.Empty).Replace("\"", "\\\"") + "\"";
        }

        /// <summary>
        /// Runs bitsadmin /SetSecurityFlags for the current job with the flag value 1.
        /// DownloadVersion calls it only when CheckCRLforBITS is true, after CreateJob, which
        /// supplies the job id, and before StartJob, so the flag is set before the transfer begins.
        /// </summary>
        private void AddSecurityCheck()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::BITSWrapper:AddSecurityCheck()");
                string commandPath = @"bitsadmin";
                
                string jobGuid = string.Format("{{{0}}}", this.nordaVoJob.JobId);

                string parameter = " /SetSecurityFlags " + jobGuid + " 1";

                Process proc = new Process
                {
                    StartInfo =
                        {
                            UseShellExecute = false,
                            RedirectStandardOutput = false,
                            FileName = commandPath,
                            Arguments = parameter,
                            WindowStyle = ProcessWindowStyle.Hidden,
                            CreateNoWindow = true
                        }
                };
                proc.Start();
                proc.WaitForExit();
                proc.Close();
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::BITSWrapper:AddSecurityCheck()");
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Exception::BITSWrapper:AddSecurityCheck()");
                throw;
            }
        }

        /// <summary>
        /// Runs the downloaded file itself as a program with -y, -o and the quoted destination
        /// folder, and waits for it to exit. Example: with destinationPath C:\App\DOWNLOADS the
        /// arguments are -y -o"C:\App\DOWNLOADS", with no space after -o. Returns true whenever a
        /// non-empty path was started and exited, whatever its exit code. Any exception is logged
        /// and becomes false, which CheckFilesIntegrity reports as FileExtractFailed.
        /// </summary>
        private bool ExtractDownloadedFile(string filePath)
        {
            bool output = false;
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::BITSWrapper:ExtractDownloadedFile(string)");
                if (!string.IsNullOrEmpty(filePath))
                {
                    // The program name goes unquoted: the framework quotes it where the platform
                    // needs it, and Mono finds no file under a name with quotes in it.
                    string path = string.Format("\"{0}\"", this.destinationPath);
                    string parameter = "-y" + " -o" + path;
                    var proc = new Process
                    {
                        StartInfo =
                        {
                            UseShellExecute = false,
                            RedirectStandardOutput = false,
                            FileName = filePath,
                            Arguments = parameter,
                            WindowStyle = ProcessWindowStyle.Hidden,
                            CreateNoWindow = true
                        }
                    };
                    proc.Start();
                    proc.WaitForExit();
                    proc.Close();
                    output = true;
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::BITSWrapper:ExtractDownloadedFile(string)");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Exception::BITSWrapper:ExtractDownloadedFile(string) :" + ex.Message);
            }

            return output;
        }

        /// <summary>
        /// Walks the version list in order and retries versions whose download failed with
        /// DownloadCompletionError and whose retry count is below RETRYCOUNT. The walk stops at the
        /// first version that has neither a download error nor a completed execution. Example: for
        /// A (Error, DownloadCompletionError, count 1), B (download InProgress) and C (Error), A is
        /// retried and the loop stops at B, never reaching C.
        /// </summary>
        private void CheckForPendingRetryDownloads()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::BITSWrapper:CheckForPendingRetryDownloads()");
                Monitor.Enter(syncRootLockInstance);
                foreach (VersionInfo version in ConfigManager.ConfigurationManager.ConfigurationManagerInstance.NordaVoVersionDetail.VersionInfoList)
                {
                    if (version != null)
                    {
                        // A version already executed is passed over; one still in flight ends the
                        // walk, so later versions wait until it settles.
                        if ((version.DownloadStatus != VersionExecutionStatus.Error) && (version.ExecutionStatus != VersionExecutionStatus.Completed))
                        {
                            break;
                        }
                        else if ((version.DownloadStatus == VersionExecutionStatus.Error) && (version.DownloadErrorInfo == NotificationErrorType.DownloadCompletionError) && (version.DownloadRetryCount < RETRYCOUNT))
                        {
                            // An empty message and false are passed, so when the retry is refused
                            // no error notification comes from here. The callee still retries only
                            // when the execution status is New.
                            this.CheckForDownloadRetryAndUpdateXML(version, string.Empty, false);
                        }
                    }
                    else
                    {
                        NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "BITSWrapper:CheckForPendingRetryDownloads():Null object : VersionInfo");
                    }
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::BITSWrapper:CheckForPendingRetryDownloads()");
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::BITSWrapper:CheckForPendingRetryDownloads():Exception occurred while checking for pending retry downloads");
                throw;
            }
            finally
            {
                Monitor.Exit(syncRootLockInstance);
            }
        }

        /// <summary>
        /// Maps a job name back to its version, marks the download Error with the given type, and
        /// hands it to CheckForDownloadRetryAndUpdateXML with notification on. That either starts a
        /// retry or persists the status and publishes the error. If no version matches, only a log
        /// entry is written.
        /// </summary>
        private void UpdateErrorInfoInVersionXmlStatus(string jobName, string errorMessage, NotificationErrorType errorType)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::BITSWrapper:UpdateErrorInfoInVersionXmlStatus()");
                // The name is parsed before the lock is taken; the lock covers the lookup, the
                // update and any retry download.
                string versionNumber = this.GetVersionNumber(jobName);
                Monitor.Enter(syncRootLockInstance);
                VersionInfo versionInfo = (ConfigManager.ConfigurationManager.ConfigurationManagerInstance.NordaVoVersionDetail.GetVersionInfoByNumber(versionNumber));

                if (versionInfo != null)
                {
                    versionInfo.DownloadStatus = VersionExecutionStatus.Error;
                    versionInfo.DownloadErrorInfo = errorType;
                    this.CheckForDownloadRetryAndUpdateXML(versionInfo, errorMessage, true);
                }
                else
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "BITSWrapper:UpdateErrorInfoInVersionXmlStatus():Null object : VersionInfo");
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::BITSWrapper:UpdateErrorInfoInVersionXmlStatus()");
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::BITSWrapper:UpdateErrorInfoInVersionXmlStatus():Exception occurred while updating the download status");
                throw;
            }
            finally
            {
                Monitor.Exit(syncRootLockInstance);
            }
        }

        /// <summary>
        /// Retries a failed version only while DownloadRetryCount is below RETRYCOUNT and the
        /// execution status is New. With RETRYCOUNT 3, counts 0, 1 and 2 each allow one retry; at 3
        /// the else branch runs. There, updateStatusInXml decides whether the status is persisted
        /// and a DownloadCompletionError notification carrying errorMessage is published; otherwise
        /// only a log entry is written.
        /// </summary>
        private void CheckForDownloadRetryAndUpdateXML(VersionInfo versionInfo, string errorMessage, bool updateStatusInXml = false)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::BITSWrapper:CheckForDownloadRetryAndUpdateXML()");
                if (versionInfo.DownloadRetryCount < RETRYCOUNT && versionInfo.ExecutionStatus == VersionExecutionStatus.New)
                {
                    // The count is raised and persisted before DownloadVersion starts a new job,
                    // so the attempt counts even if DownloadVersion throws.
                    versionInfo.DownloadRetryCount++;
                    ConfigManager.ConfigurationManager.ConfigurationManagerInstance.NordaVoVersionDetail.UpdateVersionStatusXml(versionInfo.VersionNumber, true);
                    this.DownloadVersion(versionInfo);
                }
                else
                {
                    if (updateStatusInXml)
                    {
                        ConfigManager.ConfigurationManager.ConfigurationManagerInstance.NordaVoVersionDetail.UpdateVersionStatusXml(versionInfo.VersionNumber, true);
                        NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info, "BITSWrapper:CheckForDownloadRetryAndUpdateXML(): Maximum retry attempt is done, notify to server about download error for version: " + this.isValidMessage(versionInfo.VersionNumber) + ",Error:" + errorMessage);
                        NotificationInfo errorNotification = new NotificationInfo
                        {
                            ModuleName = ClientModuleName.Downloader,
                            NotificationEventType = NotificationEventType.Error,
                            ErrorInfo = NotificationErrorType.DownloadCompletionError,
                            NotificationInfoType = NotificationInformationType.PushErrorInformation,
                            Message = errorMessage,
                            VersionNumber = versionInfo.VersionNumber
                        };

                        NotificationManager.NotificationManager.NotificationManagerInstance.Publish(errorNotification);
                    }

                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "BITSWrapper:CheckForDownloadRetryAndUpdateXML():Reached maximum retry for download of this version : " + versionInfo.VersionNumber);
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::BITSWrapper:CheckForDownloadRetryAndUpdateXML()");
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::BITSWrapper:CheckForDownloadRetryAndUpdateXML():Exception occurred while checking for retry for the download");
                throw;
            }
        }

        /// <summary>
        /// Subscribes this instance to the job's transferred and error events. CreateJob and
        /// CompletePendingJobs both call it, and these handlers are what drive completion and error
        /// handling after DownloadVersion returns.
        /// </summary>
        private void AddHandlers(BitsJob job)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::BITSWrapper:AddHandlers()");
                // BITS raises only the events named in these flags, so JobTransferred and
                // JobErrorOccured must be set for the handlers below to run.
                job.NotificationFlags = NotificationFlags.JobTransferred
                                     | NotificationFlags.JobErrorOccured
                                     | NotificationFlags.JobModified;
                job.OnJobTransferred += this.Job_OnJobTransferredEvent;
                job.OnJobError += this.Job_OnJobErroredEvent;
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::BITSWrapper:AddHandlers()");
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::BITSWrapper:AddHandlers():Exception occurred while adding handlers to the job");
                throw;
            }
        }

        /// <summary>
        /// Creates a download job named NordaVoJob_ plus the version, for example NordaVoJob_2.0,
        /// and stores it in nordaVoJob. It then adds server credentials, proxy settings and proxy
        /// credentials, and attaches the handlers last. If any step fails, the partly built job is
        /// cancelled and the exception is rethrown.
        /// </summary>
        private void CreateJob(VersionInfo versionInfo)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::BITSWrapper:CreateJob()");
                this.nordaVoJob = this.bitsManager.CreateJob(JOBNAME + JOBNAMEDELIMITER + versionInfo.VersionNumber, JobType.Download);
                if (this.nordaVoJob != null)
                {
                    BitsCredentials cred = new BitsCredentials();
                    // These settings apply when a domain is configured; without one, the scheme
                    // below switches to Basic.
                    cred.AuthenticationScheme = AuthenticationScheme.NTLM;
                    cred.AuthenticationTarget = AuthenticationTarget.Server;
                    string userName = string.Empty;
                    string password = String.Empty;
                    string domain = String.Empty;
                    ProxyInfo proxy;
                    try
                    {
                        // Password and domain come from the registry in protected form and are
                        // unprotected by GetData below. A registry failure is logged and rethrown,
                        // and the outer catch then cancels the new job.
                        password = RegistryClass.RegClassInstance.GetRegistryFieldValue("BITSCredential");
                        domain = RegistryClass.RegClassInstance.GetRegistryFieldValue("BITSDomain");
                    }
                    catch (Exception ex)
                    {
                        NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::BITSWrapper:CreateJob(): Unable to get value from registry" + ex.Message);
                        throw ex;
                    }
                    
                    // The user name comes from appSettings and is decrypted with
                    // Security.Common.Decrypt, a different routine from the GetData used for the
                    // registry values.
                    if (!string.IsNullOrEmpty(USERNAME))
                    {
                        userName = Security.Common.Decrypt(USERNAME);
                    }

                    if (!string.IsNullOrEmpty(password))
                    {
                        password = GetData(password);
                    }

                    if (!string.IsNullOrEmpty(domain))
                    {
                        domain = GetData(domain);
                        cred.UserName = domain + @"\" + userName;
                    }
                    else
                    {
                        cred.UserName = userName;
                        cred.AuthenticationScheme = AuthenticationScheme.Basic;
                    }

                    cred.Password = password;
                    cred.AuthenticationTarget = AuthenticationTarget.Server;
                    this.nordaVoJob.AddCredentials(cred);
                    // A null proxy setting leaves the job's proxy as BITS defaults it and adds no
                    // proxy credentials.
                    proxy = Utility.UtilityInstance.ProxySetting();
                    if (proxy != null)
                    {
                        if (!proxy.UseDefault)
                        {
                            // An explicit proxy is set as address:port with no bypass list and
                            // Override usage. AddProxySettings then applies the same list again
                            // through bitsadmin.
                            this.nordaVoJob.ProxySettings.ProxyList = proxy.ProxyAddress + ":" + proxy.ProxyPort;
                            this.nordaVoJob.ProxySettings.ProxyBypassList = string.Empty;
                            this.nordaVoJob.ProxySettings.ProxyUsage = ProxyUsage.Override;
                            this.AddProxySettings(this.nordaVoJob.ProxySettings.ProxyList);
                        }
                        else
                        {
                            // Preconfig makes BITS use the proxy configured on the system.
                            this.nordaVoJob.ProxySettings.ProxyUsage = ProxyUsage.Preconfig;
                        }
                        
                        if (proxy.UseProxyCred)
                        {
                            // One proxy credential is added for every AuthenticationScheme value,
                            // so the job holds a credential for whichever scheme the proxy asks
                            // for. The NetworkCredential wrapper yields the proxy password as a
                            // plain string.
                            foreach (AuthenticationScheme proxyScheme in Enum.GetValues(typeof(AuthenticationScheme)))
                            {
                                this.nordaVoJob.AddCredentials(
                                    this.SetProxyCredentialScheme(
                                        proxyScheme,
                                        proxy.UserName,
                                        new NetworkCredential(string.Empty, proxy.Password).Password));
                            }
                        }
                    }

                    // Handlers are attached only once the job is fully configured.
                    this.AddHandlers(this.nordaVoJob);
                }
                else
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "BITSWrapper:CreateJob():Null object : this.nordaVoJob");
                    // Treated as a failure. The catch below logs it and rethrows, and since
                    // nordaVoJob is null, nothing is cancelled.
                    throw new Exception("Exception occurred CreateJob returns null bits job");
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::BITSWrapper:CreateJob()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::BITSWrapper:AddFiles():Exception occurred while creating new job." + ex.Message);
                // Cancels the job created above, so a failed setup leaves no job for IsJobExists
                // or CompletePendingJobs to find later.
                if (this.nordaVoJob != null)
                {
                    this.nordaVoJob.Cancel();
                }

                throw ex;
            }
        }

        /// <summary>
        /// Builds one credential aimed at the proxy for the given scheme; CreateJob calls it once
        /// per AuthenticationScheme value.
        /// </summary>
        private BitsCredentials SetProxyCredentialScheme(AuthenticationScheme type, string username, string password)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::BITSWrapper:SetProxyCredentialScheme()");
                BitsCredentials cred = new BitsCredentials();
                cred.AuthenticationScheme = type;
                cred.AuthenticationTarget = AuthenticationTarget.Proxy;
                cred.UserName = username;
                cred.Password = password;
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::BITSWrapper:SetProxyCredentialScheme()");
                return cred;
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Exception::BITSWrapper:SetProxyCredentialScheme()");
                throw;
            }
        }

        /// <summary>
        /// Adds one transfer to the current job for each non-null entry. The last segment of the
        /// remote path becomes the local file name under destinationPath; for example, a path
        /// ending in /packs/setup.exe is saved as destinationPath\setup.exe. Entries without a file
        /// name are logged and skipped. Two entries with the same last segment map to the same
        /// local path.
        /// </summary>
        private void AddFiles(List<FileDetail> fileDetailsList)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::BITSWrapper:AddFiles()");
                if (fileDetailsList != null)
                {
                    foreach (FileDetail fileDetail in fileDetailsList)
                    {
                        if (fileDetail != null)
                        {
                            // A remote name that is not an absolute URI makes this constructor
                            // throw, which is logged and rethrown, so no later files are added.
                            Uri uri2parse = new Uri(fileDetail.RemoteName);
                            string fileName = Path.GetFileName(uri2parse.LocalPath);
                            if (!string.IsNullOrEmpty(fileName))
                            {
                                string localFullPath = this.destinationPath + "\\" + fileName;
                                this.nordaVoJob.AddFile(
                                    fileDetail.RemoteName,
                                    localFullPath);
                            }
                            else
                            {
                                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "BITSWrapper:AddFiles():Null or empty string : fileName, while parsing from remote url");
                            }
                        }
                        else
                        {
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "BITSWrapper:AddFiles():Null object : fileDetail in VersionInfo");
                        }
                    }
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::BITSWrapper:AddFiles()");
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::BITSWrapper:AddFiles():Exception occurred while adding files to the job");
                throw;
            }
        }

        /// <summary>
        /// Checks only the first entry whose remote name yields a file name. That file must exist
        /// under destinationPath, the version must have a checksum, and Security.Common.GetChecksum
        /// of the file must equal it. Then the signature must pass if CheckForSingatureValidation
        /// is true, and finally the file is run to extract it. Any missing piece gives InValid.
        /// DownloadVersion uses this before a download and CompletePendingJobs after one.
        /// </summary>
        private FileIntegrity CheckFilesIntegrity(VersionInfo versionInfo)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::BITSWrapper:CheckFilesIntegrity()");
                // A null version or list logs an error and yields InValid, so DownloadVersion goes
                // on to create a job.
                if (versionInfo != null && versionInfo.FileDetailList != null)
                {
                    foreach (FileDetail fileDetail in versionInfo.FileDetailList)
                    {
                        if (fileDetail != null)
                        {
                            Uri uri2parse = new Uri(fileDetail.RemoteName);
                            string fileName = Path.GetFileName(uri2parse.LocalPath);
                            if (!string.IsNullOrEmpty(fileName))
                            {
                                string fullPath = this.destinationPath + "\\" + fileName;
                                if (File.Exists(fullPath))
                                {
                                    if (!string.IsNullOrEmpty(versionInfo.Checksum))
                                    {
                                        // An exact string comparison with the stored checksum; any
                                        // difference, including letter case, gives ChecksumError.
                                        if (versionInfo.Checksum == Security.Common.GetChecksum(fullPath))
                                        {
                                            // LocalName becomes the path up to the first .exe; for
                                            // example, C:\App\DOWNLOADS\setup.exe gives
                                            // C:\App\DOWNLOADS\setup. The match is case-sensitive,
                                            // so for a .EXE name LocalName is left unchanged.
                                            int pos = fullPath.IndexOf(".exe");
                                            if (pos != -1)
                                            {
                                                fileDetail.LocalName = fullPath.Remove(pos);
                                            }

                                            // Re-reads appSettings from the config file, so a
                                            // change to the signature flag takes effect without
                                            // restarting the process.
                                            ConfigurationManager.RefreshSection("appSettings");
                                            string signatureCheckFlag = ConfigurationManager.AppSettings["CheckForSingatureValidation"];
                                            // Only true, in any case and after trimming, turns the
                                            // check on; a missing or other value skips it.
                                            if (signatureCheckFlag != null && !string.IsNullOrWhiteSpace(signatureCheckFlag) && signatureCheckFlag.Trim().ToLower() == "true")
                                            {
                                                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info, "BITSWrapper:CheckFilesIntegrity():ValidateSignature flag is turned on.");
                                                if (!this.ValidateSignature(fullPath))
                                                {
                                                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info, "BITSWrapper:CheckFilesIntegrity::Error::Signature is invalid.");
                                                    return FileIntegrity.SignatureFailed;
                                                }
                                            }
                                            else
                                            {
                                                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info, "BITSWrapper:CheckFilesIntegrity():ValidateSignature flag is turned off.");
                                            }

                                            // Extraction runs only after the checksum, and the
                                            // signature when enabled, have passed, so a package
                                            // that fails them is never executed here.
                                            if (this.ExtractDownloadedFile(fullPath))
                                            {
                                                return FileIntegrity.Valid;                                                
                                            }
                                            else
                                            {
                                                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info, "BITSWrapper:CheckFilesIntegrity(string)::File extract failed");
                                                return FileIntegrity.FileExtractFailed;
                                            }
                                        }
                                        else
                                        {
                                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info, "BITSWrapper:CheckFilesIntegrity(string)::Checksum failed.");
                                            return FileIntegrity.ChecksumError; 
                                        }
                                    }
                                }

                                // Stops after the first entry with a usable file name, so later
                                // entries are never examined. Reaching here because the file was
                                // missing or had no checksum yields InValid.
                                break;
                            }
                            else
                            {
                                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "BITSWrapper:CheckFilesIntegrity():Null or empty string : fileName, while parsing from remote url");            
                            }
                        }
                        else
                        {
                             NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "BITSWrapper:CheckFilesIntegrity():Null object : fileDetail in VersionInfo");                        
                        }
                    }                  
                }
                else
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "BITSWrapper:CheckFilesIntegrity():Null object : fileDetaillist is null");
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::BITSWrapper:CheckFilesIntegrity()");
                return FileIntegrity.InValid;
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::BITSWrapper:CheckFilesIntegrity():Exception occurred while checking integrity of the files");  
                throw;              
            }
        }

        /// <summary>
        /// Returns true when at least one entry is non-null with a non-empty remote name; it does
        /// not check that the name parses as a URI. A null list logs an error and returns false.
        /// </summary>
        private bool IsRemoteUrlValid(List<FileDetail> fileDetailsList)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::BITSWrapper:IsRemoteUrlValid()");
                bool isSuccessful = false;
                if (fileDetailsList != null)
                {
                    foreach (FileDetail fileDetail in fileDetailsList)
                    {
                        if (fileDetail != null && !string.IsNullOrEmpty(fileDetail.RemoteName))
                        {
                            isSuccessful = true;
                        }
                    }
                }
                else
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "BITSWrapper:IsRemoteUrlValid():Null object : fileDetailsList is null");
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::BITSWrapper:IsRemoteUrlValid()");
                return isSuccessful;
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::BITSWrapper:IsRemoteUrlValid():Exception occurred while adding files to the job");
                throw;
            }
        }

        /// <summary>
        /// Resume starts a newly created job, which BITS holds suspended until then, so it must
        /// follow AddFiles and every setting.
        /// </summary>
        private void StartJob()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::BITSWrapper:StartJob()");
                this.nordaVoJob.Resume();
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::BITSWrapper:StartJob()");
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::BITSWrapper:StartJob():Exception occurred while starting the job");
                throw;
            }
        }

        /// <summary>
        /// Asks the version detail for a version whose installation is pending or in progress.
        /// Unless that version's execution status is Error, it publishes the VersionInfo itself.
        /// Returns true only when no such version exists; when one exists it returns false, whether
        /// or not it was published.
        /// </summary>
        private bool NotifyInstallationStatusToExecuter()
        {
            try
            {
                bool publish = false;
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::BITSWrapper:NotifyInstallationStatusToExecuter()");
                VersionInfo latestVersion = ConfigManager.ConfigurationManager.ConfigurationManagerInstance.NordaVoVersionDetail.GetExecutionPendingOrInProgressVersion();
                // No pending or in-progress version is the one case that yields true, telling the
                // caller nothing is waiting to be installed.
                if (latestVersion != null)
                {
                    if (latestVersion.ExecutionStatus != VersionExecutionStatus.Error)
                    {
                        NotificationPayLoad.StringValuePayload latestVersionNumber =new NotificationPayLoad.StringValuePayload();
                        latestVersionNumber.StringPayloadEnum = NotificationPayLoad.StringValuePayloadEnum.NewVersionRelease;
                        latestVersionNumber.StringValue = latestVersion.VersionNumber;
                        NotificationManager.NotificationManager.NotificationManagerInstance.Publish(latestVersion);
                    }
                }
                else
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "BITSWrapper:NotifyInstallationStatusToExecuter():" + "No installation pending or in-progress");
                    publish = true;
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::BITSWrapper:NotifyInstallationStatusToExecuter()");
                return publish;
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::BITSWrapper:NotifyInstallationStatusToExecuter():Exception occurred while notifying installation status to Executer");
                throw;
            }
        }            
        #endregion

        #region Event Handler
        /// <summary>
        /// Each transferred event triggers a full CompletePendingJobs sweep over all NordaVo jobs.
        /// Exceptions go to the client exception policy instead of back into the BITS callback.
        /// </summary>
        private void Job_OnJobTransferredEvent(object sender, JobNotificationEventArgs e)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::BITSWrapper:Job_OnJobTransferredEvent()");
                this.CompletePendingJobs();
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::BITSWrapper:Job_OnJobTransferredEvent()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.ClientPolicy);
            }
        }

        private void Job_OnJobModifiedEvent(object sender, JobNotificationEventArgs e)
        {
        }

        /// <summary>
        /// Handles a BITS error event. It formats the error from the event, then cancels the first
        /// NordaVo job found in Error or TransientError and records the error against its version,
        /// which may start a retry. The sender is not consulted, so the job cancelled is the first
        /// failed one in enumeration order. Exceptions go to the client exception policy.
        /// </summary>
        private void Job_OnJobErroredEvent(object sender, JobErrorNotificationEventArgs e)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::BITSWrapper:job_OnJobErroredEvent()");
                if (e != null)
                {
                    // Formatted before the lock is taken; NotifyError gives an empty string for a
                    // null error.
                    string errorMsg = this.NotifyError(e.Error);

                    Monitor.Enter(syncRootLockInstance);
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "BITSWrapper:job_OnJobErroredEvent()::Entered Lock");
                    this.bitsManager.EnumJobs(JobOwner.CurrentUser);
                    foreach (BitsJob job in this.bitsManager.Jobs.Values)
                    {
                        if (job != null && job.DisplayName.Contains(JOBNAME))
                        {
                            if (job.State == JobState.Error || job.State == JobState.TransientError)
                            {
                                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "BITSWrapper:job_OnJobErroredEvent(): Download error , so cancelling the job name: " + this.isValidMessage(job.DisplayName));
                                // The name is copied before Cancel ends the job, and it is then
                                // used to find the version.
                                string jobUpdatedName = job.DisplayName;
                                job.Cancel();
                                this.UpdateErrorInfoInVersionXmlStatus(jobUpdatedName, errorMsg, NotificationErrorType.DownloadCompletionError);
                                break;
                            }
                        }
                    }
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::BITSWrapper:job_OnJobErroredEvent()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.ClientPolicy);
            }
            finally
            {
                Monitor.Exit(syncRootLockInstance);
            }
        }
        #endregion

        #region Common Methods
        /// <summary>
        /// Joins ContextDescription, Description and Error Code into one string and logs it. A null
        /// error gives the empty string. Any exception while formatting is logged and swallowed,
        /// and the empty string is returned.
        /// </summary>
        private string NotifyError(BitsError error)
        {
            string errorMsg = string.Empty;
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::BITSWrapper:NotifyError()");
                if (error != null)
                {
                    errorMsg = string.Format(
                                    "ContextDescription:" + error.ContextDescription + "; Description:" +
                                    error.Description + "; Error Code:" + error.ErrorCode.ToString(), string.Empty);
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "BITSWrapper:NotifyError(): Error Message :" + errorMsg);
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::BITSWrapper:NotifyError()");
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::BITSWrapper:NotifyError():Exception occurred while notifing the error");             
            }

            return errorMsg;
        }

        /// <summary>
        /// Returns everything after the first delimiter. NordaVoJob_2.0 has the delimiter at index
        /// 10 and gives 2.0, and NordaVoJob_1_b gives 1_b. A name without the delimiter, or null or
        /// empty, gives the empty string after an error log.
        /// </summary>
        private string GetVersionNumber(string jobName)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::BITSWrapper:GetVersionNumber()");
                if (!string.IsNullOrEmpty(jobName))
                {
                    int position = jobName.IndexOf(JOBNAMEDELIMITER);
                    if (position > -1 && position < jobName.Length)
                    {
                        return jobName.Substring(position + 1);
                    }
                    else
                    {
                        NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "BITSWrapper:GetVersionNumber():Index out of range :jobname");
                    }
                }
                else
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "BITSWrapper:GetVersionNumber():jobname string is emptry or null");
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::BITSWrapper:GetVersionNumber()");
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::BITSWrapper:GetVersionNumber():Exception occurred while getting the version number");
                throw;
            }

            return string.Empty;
        }

        /// <summary>
        /// Unprotects a value with the Encryption built from the hashed EncodeVal setting,
        /// returning the empty string if no Encryption object exists. Errors from Unprotect are
        /// rethrown to CreateJob, whose catch cancels the job.
        /// </summary>
        private string GetData(string input)
        {
            string output = string.Empty;
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::Controller:GetData()");
                if (this.encryption != null)
                {
                    output = this.encryption.Unprotect(input);
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::Controller:GetData()");
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return output;
        }
        /// <summary>
        /// Replaces every carriage return and line feed with an underscore so logged values stay on
        /// one line; for example, a\r\nb becomes a__b. Null or empty input gives the empty string.
        /// It returns the cleaned text, not a yes-or-no result.
        /// </summary>
        public string isValidMessage(string userInput)
        {
            string errorMessage = "";
            try
            {
                if (!string.IsNullOrEmpty(userInput))
                {
                    errorMessage = userInput.Replace('\n', '_').Replace('\r', '_');       
                }
                return errorMessage;
            }
            catch (Exception ex)
            {
                errorMessage = "";
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::Executer:isValidMessage():" + ex.Message);
                return errorMessage;
            }
        }
        #endregion.
    }
}
