/*
 * Decides which product versions to download and starts them in order through a BITSWrapper, as a
 * lazily created singleton. Creating the instance subscribes three handlers to the notification
 * manager, recovers earlier jobs, and resumes pending downloads if recovery succeeds. A version
 * XML payload is matched against the installed version read from the registry. The versions after
 * it, or from it when the Reinstall flag is set, are rebuilt into the shared VersionInfoList, and
 * DownloadFiles then starts at most one download per call. The list and the BITS calls are shared
 * with background-thread handlers, so the methods that read or rebuild the list take the singleton
 * lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using System.Threading;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoad;
using IXVEVO.NordaVo.ManagementConsole.Client.NotificationManager;
using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;
using IXVEVO.NordaVo.ManagementConsole.Client.ConfigManager;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoads;
using Microsoft.Practices.Prism.Events;
using IXVEVO.NordaVo.ManagementConsole.Security;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Downloader
{
    /// <summary>
    /// This class is Singleton Object
    /// </summary>
    /// 
    public class Downloader : IDisposable
    {
        #region Static Members
        /// <summary>
        /// Marked volatile so that a thread which sees a non-null value in the unlocked first check
        /// also sees a fully constructed object.
        /// </summary>
        private static volatile Downloader instance = null;
        /// <summary>
        /// This lock also serialises CheckInProgressJobProgress, GetDownloadVersionInfoList and
        /// DownloadFiles, so they cannot run on another thread while the instance is still being
        /// created.
        /// </summary>
        private static object syncRootForDownloaderInstance = new Object();
        #endregion
        #region Public Members
        public static Downloader DownloaderInstance
        {
            get
            {
                // Double-checked locking: the unlocked test avoids taking the lock on every access
                // once the instance exists.
                if (instance == null)
                {
                    lock (syncRootForDownloaderInstance)
                    {
                        // Tested again inside the lock because another thread may have created the
                        // instance while this one waited.
                        if (instance == null)
                        {
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Trace, "Downloader:DownloaderInstance:Creating new Downloader Instance");
                            // The constructor runs while this thread holds the lock, and
                            // Initialize reaches DownloadFiles, which enters the same lock.
                            // Monitor locks are re-entrant for the owning thread, so this does not
                            // deadlock.
                            instance = new Downloader();
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Trace, "Downloader:DownloaderInstance:Created new Downloader Instance successfully");
                        }

                    }
                }
                return instance;
            }
        }
        #endregion

        #region Private Members
        /// <summary>
        /// Set once by Dispose(bool) so that a second Dispose call, or the finalizer after an
        /// explicit Dispose, does nothing.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// Created in the constructor and used by every download, recovery and job-state call. It
        /// is disposed only on the explicit Dispose path.
        /// </summary>
        private BITSWrapper nordaVoBitsWrapper;
        #endregion

        #region Constructor and Destructor

        //Singleton pattern - object will be created on first access
        /// <summary>
        /// Private Constructor to prevent object creation from outside
        /// </summary>
        private Downloader()
        {
            // Any failure in creating the BITS wrapper, subscription or job recovery goes to the
            // AppSuperStop policy, so a host without BITS does not stop the service. The log text
            // mentions pending jobs whatever step actually failed.
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Debug, "Begin::Downloader:Downloader()");
                // The wrapper must exist before Initialize, because CompletePendingJobs and
                // DownloadFiles call it straight away.
                nordaVoBitsWrapper = new BITSWrapper();
                // Subscribes the handlers, recovers earlier jobs and possibly starts a download,
                // all before the instance is published to other callers.
                Initialize();
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Debug, "End::Downloader:Downloader()");
            }
            catch (Exception e)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Exception, "Exception::Downloader:Downloader():Exception occurred while completing pending jobs");
                NordaVoExceptionAndLogger.HandleException(e, NordaVoExceptionPolicy.AppSuperStop);

            }
        }

        /// <summary>
        /// The finalizer passes false, so it only marks the object disposed and leaves the wrapper
        /// alone, since that object may already have been finalized.
        /// </summary>
        ~Downloader()
        {
            Dispose(false);
        }

        #endregion

        #region Public Fuctions
        /// <summary>
        /// dispose function, will be called explicitly when done with this object
        /// </summary>
        public void Dispose()
        {
            try
            {
                // Disposes the wrapper and then suppresses finalization. If Dispose(bool)
                // rethrows, the exception is logged here and not passed on, and finalization is
                // not suppressed.
                Dispose(true);
                GC.SuppressFinalize(this);
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Exception, "Exception::Downloader:Dispose():Exception occurred while disposing");

            }
        }

        /// <summary>
        ///     Starts the downloads of the pending versions.
        /// </summary>
        public void CheckPendingUpdates()
        {
            try
            {
                // The payload is only there to match the handler signature; the private overload
                // ignores it. Exceptions go to the AppSuperStop policy here instead of reaching
                // the caller.
                CheckPendingUpdates(new StringValuePayload());
            }
            catch (Exception e)
            {
                NordaVoExceptionAndLogger.HandleException(e, NordaVoExceptionPolicy.AppSuperStop);

            }
        }

        /// <summary>
        ///     Check for Updates Version
        /// </summary>
        public void CheckForUpdates(StringValuePayload versionXmlPayLoad)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Debug, "Begin::Downloader:CheckForUpdates()");
                // A non-null result means some version already has a recorded status, so no new
                // version list is built. Only the download-in-progress and installation-pending
                // cases act on it below. Other statuses, such as a failed download, fall through
                // with no action.
                VersionInfo currentVersionInfo = ConfigurationManager.ConfigurationManagerInstance.NordaVoVersionDetail.GetDownloadExecutionVersionStatus();
                if (currentVersionInfo == null)
                {

                    if (versionXmlPayLoad != null)
                    {
                        // A null payload, empty text or a null document is only logged, and the
                        // call ends without touching the version list.
                        if (!string.IsNullOrEmpty(versionXmlPayLoad.StringValue))
                        {
                            // Malformed XML throws here and reaches the AppSuperStop handler
                            // below.
                            XDocument xdocVersion = XDocument.Parse(versionXmlPayLoad.StringValue);
                            if (xdocVersion != null)
                            {
                                // Rebuilds the shared VersionInfoList as a side effect when it
                                // returns InstallationRequired or ReInstallationRequired. For
                                // every other result the list is left as it was.
                                NotificationInformationType notificationInformationType = GetDownloadVersionInfoList(xdocVersion);
                                // Both install outcomes share one path; the two differ only in the
                                // trace message.
                                if (notificationInformationType == NotificationInformationType.InstallationRequired || notificationInformationType == NotificationInformationType.ReInstallationRequired)
                                {
                                    if (ConfigurationManager.ConfigurationManagerInstance.NordaVoVersionDetail.VersionInfoList != null)
                                    {
                                        if (notificationInformationType == NotificationInformationType.InstallationRequired)
                                        {
                                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Trace, "Downloader:CheckForUpdates():Updates are available");
                                        }
                                        else
                                        {
                                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Trace, "Downloader:CheckForUpdates():Updates are available for ReInstall");
                                        }
                                        // Called after the list has been rebuilt and before any
                                        // download starts. The lock is not held between the
                                        // rebuild and this call, because each helper takes and
                                        // releases it separately.
                                        ConfigurationManager.ConfigurationManagerInstance.NordaVoVersionDetail.CreateVersionStatusXml();
                                        // Starts only the first version in the rebuilt list that
                                        // needs a download; later versions wait for the next
                                        // CheckForUpdateDownloads notification or a restart.
                                        DownloadFiles(ConfigurationManager.ConfigurationManagerInstance.NordaVoVersionDetail.VersionInfoList);
                                    }
                                    else
                                    {
                                        NordaVoExceptionAndLogger.Log(NordavoLogCategory.Exception, "Downloader:CheckForUpdates():Null object -VersionInfoList");
                                    }
                                }
                                else if (notificationInformationType == NotificationInformationType.InstallationNotRequired)
                                {
                                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Trace, "Downloader:CheckForUpdates():Updates not required");
                                }
                                else if (notificationInformationType == NotificationInformationType.AbortInstallationAsMaxDownloadExceeded)
                                {
                                    // The server is told through a published notification; nothing
                                    // is queued and the version list keeps its previous contents.
                                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Trace, "Downloader:CheckForUpdates():Updates limit crossed,notify the server");
                                    NotificationInfo limitNotificationInfo = new NotificationInfo()
                                    {
                                        ModuleName = ClientModuleName.Downloader,
                                        NotificationEventType = NotificationEventType.Information,
                                        ErrorInfo = NotificationErrorType.MaximumDownloadCountExceeded,
                                        Message = "Updates limit is crossed more than maximum download value."
                                    };
                                    NotificationManager.NotificationManager.NotificationManagerInstance.Publish(limitNotificationInfo);
                                }
                                else if (notificationInformationType == NotificationInformationType.CurrentVersionNotFound)
                                {
                                    // Returned when the registry version does not appear in the
                                    // XML. This is also the result for XML with no NordavoVersion
                                    // elements.
                                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Trace, "Downloader:CheckForUpdates():Current version is not found in the Version List");
                                    NotificationInfo versionNotFoundNotificationInfo = new NotificationInfo()
                                    {
                                        ModuleName = ClientModuleName.Downloader,
                                        NotificationEventType = NotificationEventType.Error,
                                        ErrorInfo = NotificationErrorType.CurrentVersionNotFound,
                                        Message = "Current version is not found in the Version List"
                                    };
                                    NotificationManager.NotificationManager.NotificationManagerInstance.Publish(versionNotFoundNotificationInfo);
                                }
                            }
                            else
                            {
                                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Exception, "Downloader:CheckForUpdates():Null object - Xdocument while converting version xml string");
                            }
                        }
                        else
                        {
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Exception, "Downloader:CheckForUpdates():Empty string - versionXmlPayLoad.StringValue while converting version xml string");
                        }
                    }
                    else
                    {
                        NordaVoExceptionAndLogger.Log(NordavoLogCategory.Exception, "Downloader:CheckForUpdates():Null object - StringValuePayload::versionXmlPayLoad while converting version xml string");
                    }

                }
                else if (currentVersionInfo.DownloadStatus == VersionExecutionStatus.Success)
                {
                    // The download finished but the version is not yet executed, so the current
                    // status is republished with InstallationAlreadyInProgress instead of checking
                    // for new versions.
                    if (currentVersionInfo.ExecutionStatus != VersionExecutionStatus.Success)
                    {
                        // For example, DownloadStatus Success with ExecutionStatus InProgress
                        // lands here, while Success with Success does nothing at all.
                        NordaVoExceptionAndLogger.Log(NordavoLogCategory.Debug, "Downloader:CheckForUpdates():Installation is inprogress ,so unable to check for new updates now");
                        VersionInfoPayload versionInfoPayload = new VersionInfoPayload();
                        versionInfoPayload.StringPayloadEnum = StringValuePayloadEnum.InstallationAlreadyInProgress;
                        versionInfoPayload.VersionInfoObj = currentVersionInfo;
                        NotificationManager.NotificationManager.NotificationManagerInstance.Publish(versionInfoPayload);
                    }
                }
                else if (currentVersionInfo.DownloadStatus == VersionExecutionStatus.InProgress)
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Debug, "Downloader:CheckForUpdates():Download is inprogress ,so unable to check for new updates now");
                    // Only the job state of the current version is refreshed; the new XML in the
                    // payload is ignored.
                    nordaVoBitsWrapper.CheckAndUpdateJobState(currentVersionInfo);

                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Debug, "End::Downloader:CheckForUpdates()");
            }
            catch (Exception e)
            {
                // Any exception in the steps above, including failed parsing or a missing registry
                // value, ends here under the AppSuperStop policy.
                NordaVoExceptionAndLogger.HandleException(e, NordaVoExceptionPolicy.AppSuperStop);

            }

        }

        #endregion
        #region Protected Members

        /// <summary>
        /// Protected implementation of Dispose pattern.
        /// </summary>
        /// <param name="disposing">if disposing is true, manangedobject will be cleaned</param>
        protected virtual void Dispose(bool disposing)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Debug, "Begin::Downloader:Dispose()");
                // Guards against releasing the wrapper twice.
                if (!disposed)
                {
                    if (disposing)
                    {
                        if (nordaVoBitsWrapper != null)
                        {
                            // Managed resources are released only when called from Dispose(), not
                            // from the finalizer.
                            nordaVoBitsWrapper.Dispose();
                        }
                    }

                    // Indicate that the instance has been disposed.
                    disposed = true;
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Debug, "Begin::Downloader:Dispose()");
            }
            catch
            {

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Exception, "Exception::Downloader:Dispose():Exception occurred while disposing");
                // Rethrows so that the public Dispose can log the failure; the disposed flag stays
                // false if the wrapper's Dispose throws.
                throw;
            }
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Initialize downloader, registering to publishers
        /// </summary>
        private void Initialize()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Debug, "Begin::Downloader:Initialize()");
                // Handlers are registered before recovery, so notifications published while
                // pending jobs complete already reach this object.
                Subscribe();
                // Pending downloads resume only when the wrapper reports that earlier jobs
                // completed. On false nothing is downloaded until a later notification arrives.
                if (CompletePendingJobs())
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Debug, "Downloader:Initialize()::Installation is completed, check for pending updates.");
                    // Null is safe here because the private overload never reads its argument.
                    CheckPendingUpdates(null);
                }
                else
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Debug, "Downloader:Initialize()::Installation is not completed, could be error");
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Debug, "End::Downloader:Initialize()");
            }
            catch
            {

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Exception, "Exception::Downloader:Subscribe():Exception occurred while subscribing downloder");
                // The message names Subscribe, but any failure in Initialize is logged with it
                // before being rethrown to the constructor.
                throw;
            }
        }

        /// <summary>
        ///     Downloads the pending versions, also triggered by the notification manager.
        /// </summary>
        /// <param name="value"></param>
        private void CheckPendingUpdates(StringValuePayload value)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Debug, "Begin::Downloader:CheckPendingUpdates()");
                // Reads the list as it currently stands in the configuration manager without
                // rebuilding it. A null list makes DownloadFiles throw, and the exception is
                // rethrown to the caller.
                DownloadFiles(ConfigurationManager.ConfigurationManagerInstance.NordaVoVersionDetail.VersionInfoList);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Debug, "End::Downloader:CheckPendingUpdates()");
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Exception, "Exception::Downloader:CheckPendingUpdates():Exception occurred while checking for pending downloads");
                // The exception is rethrown; the public overload and the constructor decide which
                // policy handles it.
                throw;
            }
        }

        private bool CompletePendingJobs()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Debug, "Begin::Downloader:CompletePendingJobs()");
                // The result decides in Initialize whether pending downloads are resumed.
                bool isSuccessValue = nordaVoBitsWrapper.CompletePendingJobs();
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Debug, "End::Downloader:CompletePendingJobs()");
                return isSuccessValue;
            }
            catch
            {

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Exception, "Exception::Downloader:CompletePendingJobs():Exception occurred while completing pending tasks");
                throw;
            }
        }

        //Register to publishers
        private void Subscribe()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Debug, "Begin::Downloader:Subscribe()");

                // Each handler is removed before it is added, so that calling Subscribe again is
                // meant to leave one registration per handler. Each filter below accepts a single
                // StringPayloadEnum value, so one payload type drives each handler.
                NotificationManager.NotificationManager.NotificationManagerInstance.Unsubscribe(new Action<StringValuePayload>(CheckForUpdates));
                // UpdateXmlDownloadPayload payloads carry the version XML to CheckForUpdates,
                // delivered on a background thread.
                NotificationManager.NotificationManager.NotificationManagerInstance.Subscribe(
                                    new Action<StringValuePayload>(CheckForUpdates),
                                    ThreadOption.BackgroundThread,
                                    false,
                                    (i) => { return (i.StringPayloadEnum == StringValuePayloadEnum.UpdateXmlDownloadPayload); }
                                    );


                // CheckForUpdateDownloads payloads only trigger a scan of the existing list; their
                // content is not read.
                NotificationManager.NotificationManager.NotificationManagerInstance.Unsubscribe(new Action<StringValuePayload>(CheckPendingUpdates));
                NotificationManager.NotificationManager.NotificationManagerInstance.Subscribe(
                                    new Action<StringValuePayload>(CheckPendingUpdates),
                                    ThreadOption.BackgroundThread,
                                    false,
                                    (i) => { return (i.StringPayloadEnum == StringValuePayloadEnum.CheckForUpdateDownloads); }
                                    );

                // ModuleCheckInProgressPayload payloads trigger a refresh of the job state for the
                // version being downloaded.
                NotificationManager.NotificationManager.NotificationManagerInstance.Unsubscribe(new Action<StringValuePayload>(CheckInProgressJobProgress));
                NotificationManager.NotificationManager.NotificationManagerInstance.Subscribe(
                                    new Action<StringValuePayload>(CheckInProgressJobProgress),
                                    ThreadOption.BackgroundThread,
                                    false,
                                    (i) => { return (i.StringPayloadEnum == StringValuePayloadEnum.ModuleCheckInProgressPayload); }
                                    );

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Debug, "End::Downloader:Subscribe()");
            }
            catch
            {

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Exception, "Exception::Downloader:Subscribe():Exception occurred while subscribing downloder");
                throw;
            }
        }

        /// <summary>
        /// Walks the list in order and acts on the first version that decides the outcome, so at
        /// most one DownloadVersion call happens per invocation. Versions whose download already
        /// succeeded, or whose execution has started, are passed over. For example, with statuses
        /// Success, NotInitiated and NotInitiated, only the second version is started. A null list
        /// throws when the loop begins.
        /// </summary>
        private void DownloadFiles(List<VersionInfo> versionInfoList)
        {
            // Holds the singleton lock so the scan cannot interleave with a rebuild of the list or
            // with another caller queueing the same version.
            Monitor.Enter(syncRootForDownloaderInstance);
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Debug, "Begin::Downloader:DownloadFiles()");
                foreach (VersionInfo versionInfo in versionInfoList)
                {
                    // A null entry is logged and skipped without ending the scan.
                    if (versionInfo != null)
                    {
                        //If the current version status is download_failed, abort the total download and wait for next 
                        if (versionInfo.DownloadStatus == VersionExecutionStatus.Failed)
                        {
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Debug, "Downloader:DownloadFiles()::version download status is error , so skipping new downloads.");
                            // A failed version blocks every version after it. For example, a
                            // version marked Failed because of a bad URL stops the scan, and no
                            // later version is downloaded.
                            break;
                        }

                        if (versionInfo.DownloadStatus == VersionExecutionStatus.NotInitiated)
                        {
                            // Download not started but execution already recorded: the entry is
                            // passed over, and the scan moves on.
                            if (versionInfo.ExecutionStatus != VersionExecutionStatus.NotInitiated)
                            {
                                continue;
                            }
                            // Starts the first untouched version and stops, so versions download
                            // one at a time in list order.
                            nordaVoBitsWrapper.DownloadVersion(versionInfo);
                            break;
                        }

                        if (versionInfo.DownloadStatus == VersionExecutionStatus.InProgress)
                        {
                            // Only versions not yet executed are resumed; other in-progress
                            // entries are passed over.
                            if (versionInfo.ExecutionStatus != VersionExecutionStatus.NotInitiated)
                            {
                                continue;
                            }

                            else if (nordaVoBitsWrapper.IsJobExists(versionInfo.VersionNumber))
                            {
                                // A BITS job for this version number already exists, so the scan
                                // waits for it instead of starting a second download.
                                break;
                            }
                            else
                            {
                                // Marked in progress but no job exists, for example after the jobs
                                // were lost, so the download is started again.
                                nordaVoBitsWrapper.DownloadVersion(versionInfo);
                                break;
                            }
                        }
                    }
                    else
                    {
                        NordaVoExceptionAndLogger.Log(NordavoLogCategory.Exception, "Downloader:DownloadFiles():Null object : versionInfo");
                    }

                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Debug, "End::Downloader:DownloadFiles()");
            }

            catch
            {

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Exception, "Exception::Downloader:DownloadFiles():Exception occurred while downloading version");
                throw;
            }
            finally
            {
                // Releases the lock on every path, including the rethrow above.
                Monitor.Exit(syncRootForDownloaderInstance);
            }
        }

        /// <summary>
        /// Finds the first version whose download is in progress and whose execution has not
        /// started, then refreshes its job state and stops. If no entry matches, nothing happens.
        /// </summary>
        private void CheckInProgressJobProgress(StringValuePayload payload)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Debug, "Begin::Downloader:CheckInProgressJobProgress()");
                // Entered inside the try block, so the finally below always runs Monitor.Exit,
                // even if an exception is thrown before the lock is taken.
                Monitor.Enter(syncRootForDownloaderInstance);
                // A null VersionInfoList throws here, and the exception is logged and rethrown.
                foreach (VersionInfo versionInfo in ConfigurationManager.ConfigurationManagerInstance.NordaVoVersionDetail.VersionInfoList)
                {
                    if (versionInfo != null)
                    {
                        if (versionInfo.DownloadStatus == VersionExecutionStatus.InProgress && versionInfo.ExecutionStatus == VersionExecutionStatus.NotInitiated)
                        {
                            nordaVoBitsWrapper.CheckAndUpdateJobState(versionInfo);
                            break;
                        }
                    }
                    else
                    {
                        NordaVoExceptionAndLogger.Log(NordavoLogCategory.Exception, "Downloader:CheckInProgressJobProgress():Null object : versionInfo");
                    }
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Debug, "End::Downloader:CheckInProgressJobProgress()");
            }
            catch
            {

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Exception, "Exception::Downloader:CheckInProgressJobProgress():Exception occurred while checking version status");
                throw;
            }
            finally
            {
                Monitor.Exit(syncRootForDownloaderInstance);
            }
        }

        /// <summary>
        /// Maps the version XML and the installed version from the registry to one outcome. It
        /// rebuilds the shared VersionInfoList only for the two install outcomes.
        /// </summary>
        private NotificationInformationType GetDownloadVersionInfoList(XDocument xdocVersion)
        {
            // Kept as the result when the installed version is not found in the XML.
            NotificationInformationType notificationInformationType = NotificationInformationType.CurrentVersionNotFound;
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Debug, "Begin::Downloader:GetDownloadVersionInfoList()");
                Monitor.Enter(syncRootForDownloaderInstance);
                // Every NordavoVersion element must have all seven child elements and an integer
                // VersionSequenceNo. A missing element causes a NullReferenceException, and a
                // non-numeric sequence causes int.Parse to throw; both are rethrown. Items keep
                // document order, and that order decides the download order.
                var versionItems = (from version in xdocVersion.Descendants("NordavoVersion")
                                    select new
                                    {
                                        VersionNumber = version.Element("VersionNumber").Value,
                                        VersionName = version.Element("VersionName").Value,
                                        DownloadUrl = version.Element("DownloadUrl").Value,
                                        ReleaseDate = version.Element("ReleaseDate").Value,
                                        VersionSequenceNo = int.Parse(version.Element("VersionSequenceNo").Value),
                                        Checksum = version.Element("FileCheckSum").Value,
                                        timeout = version.Element("InstallTimeout").Value
                                    }).ToList();


                if (versionItems != null)
                {
                    //Will not check the status of current version in the version. Download should start from the version number mentioned in the Registry
                    string currentInstalledNordaVoVersion = RegistryClass.RegClassInstance.GetRegistryFieldValue("NordaVoVersion");
                    // A missing or empty registry value is treated as an error and thrown, so
                    // CheckForUpdates passes it to the AppSuperStop policy.
                    if (string.IsNullOrEmpty(currentInstalledNordaVoVersion))
                    {
                        NordaVoExceptionAndLogger.Log(NordavoLogCategory.Exception, "Exception::Downloader:GetDownloadVersionInfoList():Exception occurred while getting NordaVoVersion from registry");
                        throw new Exception("NordaVoVersion from registry returns null or empty");
                    }
                    // Left at the matching position after the loop; if there is no match,
                    // versionExists stays false and the value is not used.
                    int indexOfInstalledVersion = 0;
                    int downLoadVersionCount = versionItems.Count;
                    bool versionExists = false;
                    // Both sides are trimmed and compared case-sensitively; the first match wins.
                    for (; indexOfInstalledVersion < downLoadVersionCount; indexOfInstalledVersion++)
                    {
                        var version = versionItems[indexOfInstalledVersion];
                        if (version != null)
                        {
                            //Need to install from next version of current version from server.                             
                            if (version.VersionNumber.Trim() == currentInstalledNordaVoVersion.Trim())
                            {
                                versionExists = true;
                                break;
                            }
                        }
                    }
                    //If current installed nordavo version is found in the version list, then only proceed further otherwise nothing to process
                    if (versionExists)
                    {
                        // Moves to the version after the installed one. For example, with five
                        // versions and the installed version at index 1, downloads start at index
                        // 2.
                        indexOfInstalledVersion++;

                        string strValue = RegistryClass.RegClassInstance.GetRegistryFieldValue("Reinstall");
                        if (!string.IsNullOrEmpty(strValue))
                        {
                            if (strValue.Trim() == "1")
                            {
                                // With Reinstall set to exactly "1" after trimming, the start
                                // moves back so the installed version is included again. In the
                                // example above, the start becomes index 1.
                                indexOfInstalledVersion--;
                            }
                        }

                        // Only reachable without Reinstall when the installed version is the last
                        // one, for example index 4 of 5, which gives 5 == 5. With Reinstall the
                        // start stays at 4, leaving one version, and the result is
                        // ReInstallationRequired.
                        if (indexOfInstalledVersion == downLoadVersionCount)
                        {
                            //No Updates Required
                            indexOfInstalledVersion = 0;
                            notificationInformationType = NotificationInformationType.InstallationNotRequired;
                        }
                        else if (downLoadVersionCount - indexOfInstalledVersion <= ConfigurationManager.ConfigurationManagerInstance.ServerConfig.FileVersionChecker.MaximumDownloadCount && downLoadVersionCount - indexOfInstalledVersion > 0)
                        {
                            if (!string.IsNullOrEmpty(strValue) && strValue.Trim() == "1")
                            {
                                notificationInformationType = NotificationInformationType.ReInstallationRequired;
                            }
                            else
                            {
                                notificationInformationType = NotificationInformationType.InstallationRequired;
                            }
                        }
                        else
                        {
                            // Reached when the remaining count is larger than
                            // MaximumDownloadCount. For example, eight remaining versions with a
                            // maximum of five aborts the update, and the list is not rebuilt.
                            notificationInformationType = NotificationInformationType.AbortInstallationAsMaxDownloadExceeded;
                        }

                        if (notificationInformationType == NotificationInformationType.ReInstallationRequired || notificationInformationType == NotificationInformationType.InstallationRequired)
                        {
                            // Created on demand so that the rebuild below always has a list to
                            // fill.
                            if (ConfigurationManager.ConfigurationManagerInstance.NordaVoVersionDetail.VersionInfoList == null)
                            {
                                ConfigurationManager.ConfigurationManagerInstance.NordaVoVersionDetail.VersionInfoList = new List<VersionInfo>();
                            }

                            if (ConfigurationManager.ConfigurationManagerInstance.NordaVoVersionDetail.VersionInfoList != null)
                            {
                                // The previous contents, including their download and execution
                                // statuses, are discarded and replaced by the new range.
                                ConfigurationManager.ConfigurationManagerInstance.NordaVoVersionDetail.VersionInfoList.Clear();
                                // Continues from the start index computed above. In the
                                // five-version example without Reinstall, indexes 2, 3 and 4 are
                                // added in order.
                                for (; indexOfInstalledVersion < versionItems.Count; indexOfInstalledVersion++)
                                {
                                    var version = versionItems[indexOfInstalledVersion];
                                    if (version != null)
                                    {
                                        VersionInfo versionInfo = new VersionInfo();
                                        versionInfo.VersionName = version.VersionName.Trim();
                                        versionInfo.VersionNumber = version.VersionNumber.Trim();
                                        versionInfo.VersionSequenceNumber = version.VersionSequenceNo;
                                        // New entries start with zero retries; their statuses are
                                        // not set here unless the URL check below fails.
                                        versionInfo.DownloadRetryCount = 0;
                                        versionInfo.Checksum = version.Checksum.Trim();
                                        versionInfo.InstallTimeout = version.timeout.Trim();
                                        
                                        versionInfo.FileDetailList = new List<FileDetail>();
                                       
                                        // Each version gets exactly one FileDetail, whose
                                        // RemoteName is set only when the URL passes the checks.
                                        FileDetail fileDetail = new FileDetail();
                                       //Validate for domain name
                                        if (!string.IsNullOrEmpty(version.DownloadUrl) && version.DownloadUrl.Trim().Length > 0)
                                         {
                                              string downloadUrl = version.DownloadUrl.Trim();
                                              Uri downloadUri;
                                              // The URL must match an allowed domain, parse as an
                                              // absolute URI and use https. For example, an http
                                              // URL on an allowed domain still fails.
                                              if (CheckDomain(downloadUrl) && Uri.TryCreate(downloadUrl, UriKind.Absolute, out downloadUri) && downloadUri.Scheme == Uri.UriSchemeHttps)
                                              {
                                                      fileDetail.RemoteName = downloadUrl;
                                             }
                                             else
                                             {
                                                  // The entry is still added, with no RemoteName, so
                                                  // DownloadFiles stops at it and no later version is
                                                  // downloaded.
                                                  versionInfo.DownloadStatus = VersionExecutionStatus.Failed;
                                                  versionInfo.DownloadErrorInfo = NotificationErrorType.InvalidDownloadSite;                                                 
                                             }
                                         }
                                         else
                                         {
                                               // An empty or whitespace URL is marked Failed with
                                               // its own error type, with the same effect on
                                               // DownloadFiles.
                                               versionInfo.DownloadStatus = VersionExecutionStatus.Failed;
                                                versionInfo.DownloadErrorInfo = NotificationErrorType.InvalidNordaVoDownloadUrl;
                                         }

                                        // Failed entries stay in the list, so their status and
                                        // error type remain visible to later readers of
                                        // VersionInfoList.
                                        versionInfo.FileDetailList.Add(fileDetail);
                                        ConfigurationManager.ConfigurationManagerInstance.NordaVoVersionDetail.VersionInfoList.Add(versionInfo);
                                    }

                                }



                            }
                            else
                            {
                                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Exception, "Error::Downloader:GetDownloadVersionInfoList():Null object VersionInfoList");
                            }

                        }
                    }
                }



                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Debug, "End::Downloader:GetDownloadVersionInfoList()");
            }
            catch
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Exception, "Exception::Downloader:GetDownloadVersionInfoList():Exception occurred while getting version file info");
                throw;
            }
            finally
            {
                Monitor.Exit(syncRootForDownloaderInstance);
            }
            // Returned only after the lock has been released in the finally block.
            return notificationInformationType;
        }

        /// <summary>
        /// Returns true only when the URL's host equals, or is a subdomain of, an allowed domain.
        /// Any exception is logged at Debug level and counts as not allowed.
        /// </summary>
        private bool CheckDomain(string domainurl)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Debug, "Begin::Downloader:CheckDomain()");
                Uri domainUri;
                if (!string.IsNullOrEmpty(domainurl) && Uri.TryCreate(domainurl, UriKind.Absolute, out domainUri))
                {
                    // Lowercased so that the ordinal comparison in IsHostInDomain ignores case.
                    string host = domainUri.Host.ToLowerInvariant();

                    // Rereads appSettings from the configuration file on each call, so edits to
                    // DownloadDomain apply without a restart.
                    System.Configuration.ConfigurationManager.RefreshSection("appSettings");
                    // When DownloadDomain is set, only its list is used. A host that matches none
                    // of its entries is rejected, and the three built-in domains are not tried.
                    if (System.Configuration.ConfigurationManager.AppSettings["DownloadDomain"] != null && !string.IsNullOrWhiteSpace(System.Configuration.ConfigurationManager.AppSettings["DownloadDomain"]))
                    {

                        // The setting is a comma-separated list. For example, "a.org,,.b.net"
                        // yields two entries; a blank entry such as " " survives the split but is
                        // rejected by IsHostInDomain.
                        string[] domainlist = System.Configuration.ConfigurationManager.AppSettings["DownloadDomain"].ToLower().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        if (domainlist != null)
                        {

                            for (int i = 0; i < domainlist.Length; i++)
                            {

                                // The first entry that matches wins.
                                if (IsHostInDomain(host, domainlist[i]))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    else if (IsHostInDomain(host, "hp.com") || IsHostInDomain(host, "hpicorp.net") || IsHostInDomain(host, "hpicloud.net"))

                    {
                        // Built-in domains apply only when DownloadDomain is missing or blank.
                        return true;
                    }
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Debug, "End::Downloader:CheckDomain()");
                // Reached for an unparsable or relative URL, or when no domain matched.
                return false;
            }
            catch (Exception e)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Debug, "Error::Downloader:CheckDomain() " + e.Message);
                // Errors, for example from reading the configuration, are treated as a failed
                // check and not propagated.
                return false;
            }
        }

        /// <summary>
        /// Matches the exact domain or a subdomain on a dot boundary, and expects the caller to
        /// pass the host already lowercased.
        /// </summary>
        private static bool IsHostInDomain(string host, string domain)
        {
            // Trims and strips leading dots, so ".example.org" and "example.org" behave the same.
            // An entry of only dots or spaces becomes empty.
            string d = domain.Trim().TrimStart('.').ToLowerInvariant();
            if (d.Length == 0)
            {
                return false;
            }
            // For example, with domain "example.org", the hosts "example.org" and "dl.example.org"
            // match, but "badexample.org" does not, because the suffix has to begin with a dot.
            return host == d || host.EndsWith("." + d, StringComparison.Ordinal);
        }
        #endregion


    }
}
