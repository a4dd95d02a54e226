/*
 * Runs one printer firmware upgrade job, either by telling the printer to download and install the
 * image itself ("kick pull") or by downloading the image into a local cache and pushing it to the
 * printer over a socket. HandleAsync waits for a slot in a process-wide semaphore, resolves the
 * device, and reads its uptime, firmware version, kick pull capability and current operation in
 * one request. It then cancels any leftover device operation and runs exactly one of the two
 * paths. The kick pull path chains SetKickPullFWUpgrade, MonitorPullDownloadStatus,
 * SetUpdateInstall and MonitorRebootStatus; both monitors poll every 30 seconds and ask the server
 * whether a cancel is pending. One UpgradeResponse and one correlationData dictionary are shared
 * and changed in place by every step, and progress is reported by posting them repeatedly. Once
 * the try block is entered, the finally block posts the final result, unlocks the cached image and
 * releases the semaphore slot.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Api.Proxy.Firmware;
using IXVEVO.Ralvidor.Common.Code.EventRouter;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Plugins;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;
using IXVEVO.Ralvidor.Connector.Ext.DeviceComm;
using IXVEVO.Ralvidor.Connector.Ext.Persist;
using Newtonsoft.Json.Linq;
using DeviceItemOperation = IXVEVO.Ralvidor.Common.Api.Proxy.DeviceItemOperation;

namespace IXVEVO.Ralvidor.Connector.Ext.Firmware
{
    /// <summary>
    /// Handles WorkType.FirmwareKickPull requests. Besides the final outcome, it calls the base
    /// class's PostResult many times during a job to publish step text such as "Step 7 of 10 -
    /// ...".
    /// </summary>
    public class FirmwareKickPullWorkHandler : WorkHandler<FirmwareUpgradeRequest, UpgradeResponse>
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("FirmwareKickPullWorkHandler", typeof(FirmwareKickPullWorkHandler));

        /// <summary>
        /// Shared by every instance of the handler, so the limit on simultaneous upgrades applies
        /// to the whole process. It is volatile so that the double-checked creation in the
        /// constructor publishes a fully built object. Its capacity is fixed by the first instance
        /// constructed; a later change to FirmwareUpgradeMaxConcurrent does not resize it.
        /// </summary>
        private static volatile SemaphoreSlim semaphore;
        /// <summary>
        /// Guards only the one-time creation of the semaphore.
        /// </summary>
        private static readonly object lockObj = new object();
        private readonly IFirmwareUpgrade firmwareUpgrade;
        private readonly IFirmwareDownload legacyFirmwareDownload;
        private readonly IDeviceManager deviceManager;
        private readonly IDeviceCache deviceCache;
        private readonly IFirmwareUpgradeUtility firmwareUpgradeUtility;
        private readonly IFirmwareCache firmwareCache;
        private readonly ICloudProxyData cloudProxyData;
        private readonly IConnectorStateQuery connectorStateQuery;
        private readonly IPlatformManager platformManager;
        private readonly IDirectServicesClient directServicesClient;

        /// <summary>
        /// Device config item names that are requested or set on the printer. Responses are matched
        /// against them with exact, case-sensitive string comparison.
        /// </summary>
        private const string DEVICE_FIRMWARE_VERSION = "DeviceFirmwareVersion";
        private const string SYS_UP_TIME = "SysUpTime";
        private const string FIRMWARE_KICK_PULL_CAPABILITY = "FirmwareUpdateKickPullCapability";
        private const string FIRMWARE_UPDATE_KICK_PULL = "FirmwareUpdateKickPull";
        private const string FIRMWARE_UPDATE_KICK_PULL_STATUS = "FirmwareUpdateKickPullStatus";
        /// <summary>
        /// Fallback limit in minutes for both the download stall wait and the reboot wait, used
        /// when correlation data has no integer override.
        /// </summary>
        private const int DEFAULT_MAX_DELAY_MINUTES = 45;
        /// <summary>
        /// Correlation data keys read by GetOptionalTimeValues; their values are parsed as whole
        /// minutes.
        /// </summary>
        private const string MAX_DOWNLOAD_TIME_MINUTES = "MaxDownloadTimeMinutes";
        private const string MAX_REBOOT_TIME_MINUTES = "MaxRebootTimeMinutes";
        /// <summary>
        /// Correlation data key holding the correlation id that is written into every trace line.
        /// </summary>
        private const string CID = "CorrelationId";
        /// <summary>
        /// Field names looked up by ParseFWUpdateKickPull inside the JSON-like text values the
        /// printer returns.
        /// </summary>
        private const string PAUSE_SUPPORTED = "PauseAfterDownloadSupported";
        private const string OPERATION_ID = "OperationId";
        private const string STATUS = "Status";
        private const string DOWNLOAD_PROGRESS_PERCENT = "DownloadProgressPercent";
        private const string STEP_RESULT_DETAILS = "StepResultDetails";
        /// <summary>
        /// Used both as the correlation data key written when a cancel cannot be carried out, and
        /// as the key looked up in the server's ResultDetails to detect a pending cancel.
        /// </summary>
        private const string CANCEL_RESULT_KEY = "CancelResult";
        private const string FAILURE_REASON = "FailureReason";
        private const string FAILURE_DETAILS = "FailureDetails";
        /// <summary>
        /// Concurrency used when FirmwareUpgradeMaxConcurrent does not parse as an integer.
        /// </summary>
        private const int MAX_FIRMWARE_UPGRADES_DEFAULT = 10;

        public FirmwareKickPullWorkHandler(IWorkResultResponder responder, 
            IDeviceManager deviceManager,
            IDeviceCache deviceCache,
            IFirmwareDownload legacyFirmwareDownload,
            IFirmwareUpgradeUtility firmwareUpgradeUtility, 
            IFirmwareCache firmwareCache, 
            ICloudProxyData cloudProxyData, 
            IConnectorStateQuery connectorStateQuery,
            IFirmwareUpgrade firmwareUpgrade,
            IPlatformManager platformManager,
            IDirectServicesClient directServicesClient)
            : base(responder)
        {
            // deviceManager, deviceCache, firmwareUpgrade and directServicesClient are stored
            // without a check, so a null one only surfaces when it is first used.
            Guard.ArgumentNotNull(legacyFirmwareDownload, "firmwareKickPullDownload");
            Guard.ArgumentNotNull(firmwareUpgradeUtility, "firmwareUpgradeUtility");
            Guard.ArgumentNotNull(firmwareCache, "firmwareCache");
            Guard.ArgumentNotNull(cloudProxyData, "cloudProxyData");
            Guard.ArgumentNotNull(connectorStateQuery, "connectorStateQuery");
            Guard.ArgumentNotNull(platformManager, "platformManager");

            this.deviceManager = deviceManager;
            this.deviceCache = deviceCache;
            this.legacyFirmwareDownload = legacyFirmwareDownload;
            this.firmwareUpgradeUtility = firmwareUpgradeUtility;
            this.firmwareCache = firmwareCache;
            this.cloudProxyData = cloudProxyData;
            this.connectorStateQuery = connectorStateQuery;
            this.firmwareUpgrade = firmwareUpgrade;
            this.platformManager = platformManager;
            this.directServicesClient = directServicesClient;

            // Double-checked creation. The outer test avoids taking the lock on every
            // construction, and the inner test stops two threads that both saw null from each
            // creating a semaphore. Initial and maximum count are the same value, so a setting of
            // "3" allows three jobs to hold slots at once. A value of 0 or less makes the
            // SemaphoreSlim constructor throw.
            if (semaphore == null)
            {
                lock (lockObj)
                {
                    if (semaphore == null)
                    {
                        semaphore = new SemaphoreSlim(MaxConcurrentFirmwareUpgrades, MaxConcurrentFirmwareUpgrades);
                    }
                }
            }
        }

        public override WorkType WorkType
        {
            get { return WorkType.FirmwareKickPull; }
        }

        /// <summary>
        /// Drives the whole job. Every early return inside the try still passes through the finally
        /// block, so each path ends with exactly one final PostResult, plus whatever progress posts
        /// happened before it.
        /// </summary>
        protected override async Task HandleAsync(IDictionary<string, string> correlationData, FirmwareUpgradeRequest request, CancellationToken cancelToken)
        {
            //stop watch for device activities
            Stopwatch sw = new Stopwatch();
            // Read before anything else so that every later trace line can carry it; a missing key
            // yields null (see SafeGetCorrelationData).
            var cid = SafeGetCorrelationData(correlationData, CID);
            var conLock = new ConcurrentLock(semaphore);
            // These guards run before the try block, so a null request or identifier throws to the
            // caller without posting a result or touching the semaphore.
            Guard.ArgumentNotNull(request, "request");
            Guard.ArgumentNotNull(request.DeviceIdentifier, "request.DeviceIdentifier");
            Guard.ArgumentNotNull(request.FirmwareInfo, "request.FirmwareInfo");
            // Starts as InProgress with "Unknown" versions. The same object is overwritten step by
            // step and posted both as progress and as the final result.
            UpgradeResponse response = new UpgradeResponse
            {
                OriginalFWVersion = "Unknown",
                Reason = UpgradeReason.InProgress,
                FinalFWVersion = "Unknown"
            };

            try
            {
                sw.Start();

                // DeviceId is written into the shared correlation data because
                // CheckForCancelPendingAndCancelAsync later reads correlationData["DeviceId"] to
                // build the server path it queries.
                correlationData = CorrelationDataUpdate(correlationData, "DeviceId", request.DeviceIdentifier.DeviceIdentity.DeviceId.ToString());

                // The slot is held for the whole job, including the long download and reboot
                // polling loops, until the finally block releases it.
                await conLock.AcquireAsync(cancelToken);

                // While the connector is upgrading itself, the job fails at once with the
                // ConnectorUpgrading reason and nothing is sent to the device.
                if (connectorStateQuery.IsUpgradingConnector)
                {
                    Tracer.InfoMsg("et=FWUJ1 ConnectorUpgrading, cid={0}", cid);

                    response.Reason = UpgradeReason.Failed;
                    response.Details = DeviceResultReason.ConnectorUpgrading.ToString();
                    return;
                }

                Tracer.InfoMsg("et=FWUJ1 Starting FWUpgrade, targetVersion={0}, fileName={1}, url={2}, cid={3}",
                    request.FirmwareInfo.Version,
                    request.FirmwareInfo.ImageFileName,
                    request.FirmwareInfo.SourceUrl,
                    cid);

                // Resolve the Dsd from server since kickpull need network access info for a target pull
                DeviceResolutionResult deviceResolutionResult = await ResolveDevice(request.DeviceIdentifier, cancelToken);

                // Resolution failure carries the parsed DeviceResultReason into Details, or
                // UnknownCondition when it could not be parsed.
                if (deviceResolutionResult.DeviceResolutionFailed)
                {
                    response.Reason = UpgradeReason.Failed;
                    response.Details = deviceResolutionResult.DeviceResultReason.ToString();
                    Tracer.InfoMsg("et=FWUJ1.1 Device resolution failed, cid={0}", cid);

                    return;
                }

                DSDevice dsdDevice = deviceResolutionResult.DSDevice;

                // A single device round trip that fills uptime, firmware version, kick pull
                // support and any in-progress operation id and status.
                OverallGetInfo kickPullGetInfo = await GetAllKickPullObjects(dsdDevice, cancelToken);

                // StatusOK is false only when the device gave no response at all. An error
                // response leaves it true with FailureReason set, so the job continues with null
                // version and uptime and with kick pull marked unsupported.
                if (!kickPullGetInfo.StatusOK)
                {
                    Tracer.InfoMsg("et=FWUJ1.1 Getting device fw version, device kick pull supported, currentOperation and sysUpTime unsuccessful, cid={0}", cid);
                    response.Reason = UpgradeReason.Failed;
                    response.Details = DeviceResultReason.FailedDeviceFirmwareVersionNotSupported.ToString();
                    return;
                }

                // On a virtual platform kick pull is mandatory, and a device without it fails
                // here. On a non-virtual platform the same device simply takes the legacy path
                // further down.
                if (platformManager.IsVirtual() && !kickPullGetInfo.KickPullIsSupported)
                {
                    Tracer.InfoMsg("et=FWUJ1.1 Devicefirmware does not support kick pull, Mcid={0}, cid={1}", dsdDevice.Mcid, cid);
                    response.Reason = UpgradeReason.Failed;
                    response.Details = DeviceResultReason.FailedDeviceFirmwareVersionNotSupported.ToString();
                    return;
                }

                // A non-null status other than "InstallComplete" means an earlier operation is
                // still open on the device. The comparison is case-sensitive, and an empty status
                // (item present but no Status field) also counts as open. The job goes ahead
                // whether or not the cancel succeeded.
                if (kickPullGetInfo.OperationStatus != null && kickPullGetInfo.OperationStatus != "InstallComplete")
                {
                    if (string.IsNullOrEmpty(kickPullGetInfo.InProgressOperationId))
                    {
                        Tracer.InfoMsg("et=FWUJ1.1 Previous device operation did not have an opId, operationStatus={0}, cid={1}", kickPullGetInfo.OperationStatus, cid);
                    }
                    else
                    {
                        bool cancelResult = await CancelKickPullOperationOnDeviceAsync(dsdDevice, kickPullGetInfo.InProgressOperationId, cancelToken, cid);
                        if (cancelResult)
                        {
                            Tracer.InfoMsg("et=FWUJ1.1 Cancelled previous device operation, cid={0}, opId={1}", cid, kickPullGetInfo.InProgressOperationId);
                        }
                        else
                        {
                            Tracer.InfoMsg("et=FWUJ1.1 Failed to cancel previous device operation, cid={0}, opId={1}", cid, kickPullGetInfo.InProgressOperationId);
                        }
                    }
                }

                // First server cancel check, with CancelState.NotNeeded. Nothing has been started
                // on the device yet, so a pending cancel just ends the job as Canceled without any
                // device call, which is why a null operation id is acceptable here.
                if (await CheckForCancelPendingAndCancelAsync(cid, null, dsdDevice, correlationData, cancelToken, CancelState.NotNeeded))
                {
                    response.Reason = UpgradeReason.Canceled;
                    response.Details = "Firmware upgrade canceled";
                    return;
                }

                // Uptime is stored in correlation data only when the device reported it
                // successfully; nothing further in this handler reads it.
                if (kickPullGetInfo.SysUptime != null)
                {
                    Tracer.DebugMsg("et=FWUJ1.1 Got SysUptime={0}, cid={1}", kickPullGetInfo.SysUptime, cid);
                    correlationData = CorrelationDataUpdate(correlationData, SYS_UP_TIME, kickPullGetInfo.SysUptime);
                }

                // Without a reported version, OriginalFWVersion stays "Unknown" for the log events
                // and the final response.
                if (kickPullGetInfo.FWVersion != null)
                {
                    Tracer.DebugMsg("et=FWUJ1.2 OriginalFWVersion={0}, cid={1}", kickPullGetInfo.FWVersion, cid);
                    response.OriginalFWVersion = kickPullGetInfo.FWVersion;
                }

                // Taken together with the check above: a virtual platform always reaches here with
                // kick pull supported and uses it, while a non-virtual platform always uses the
                // legacy push path.
                bool useKickPull = platformManager.IsVirtual() && kickPullGetInfo.KickPullIsSupported;
                FirmwareImageInfo firmwareInfo = null;
                if (useKickPull)
                {
                    response.Details = "Step 6 of 10 - Sending firmware download request to printer";

                    // Missing request fields are replaced by the literal text "null", so a missing
                    // SourceUrl is sent to the printer as the download URL rather than failing at
                    // this point.
                    var url = request.FirmwareInfo.SourceUrl == null ? "null" : request.FirmwareInfo.SourceUrl;
                    var version = request.FirmwareInfo.Version == null ? "null" : request.FirmwareInfo.Version;
                    var imageFileName = request.FirmwareInfo.ImageFileName == null ? "null" : request.FirmwareInfo.ImageFileName;

                    Tracer.DebugMsg("et=FWUJ1.3 vJAMC, SourceUrl={0}, Version={1}, Name={2}, cid={3}", url, version, imageFileName, cid);
                    // We have to create a FW ImageInfo object for the next call, its only use is thereafter the url and version
                    firmwareInfo = new FirmwareImageInfo(FirmwareType.Software, imageFileName, version, DateTime.Now, null, "100");
                    firmwareInfo.SourceUrl = url;
                }
                else
                {
                    response.Details = "Step 5 of 10 - Staging file for local share";
                    Tracer.DebugMsg("et=FWUJ1.3 on-premise JAMC, cid={0}", cid);
                    // Legacy path: the cache registers the file name and size before any download.
                    // Size is converted with the invariant culture; a value that does not convert
                    // throws into the outer catch.
                    bool success = await firmwareCache.RegisterImageAsync(request.FirmwareInfo.ImageFileName, Convert.ToInt64(request.FirmwareInfo.Size, System.Globalization.CultureInfo.InvariantCulture), cancelToken);

                    if (!success)
                    {
                        Tracer.InfoMsg("et=FWUJ1.4 firmwareCache.RegisterImageAsync failed, cid={0}", cid);
                        response.Reason = UpgradeReason.Failed;
                        response.Details = "Connector could not register a location for the image";
                        return;
                    }

                    Tracer.InfoMsg("et=FWUJ1.4 firmwareCache.RegisterImageAsync worked, locking image={0}, cid={1}", request.FirmwareInfo.ImageFileName, cid);
                    // Paired with UnlockImage in the finally block, which unlocks by the same file
                    // name on every exit path.
                    firmwareCache.LockImage(request.FirmwareInfo.ImageFileName);

                    Task<FirmwareImageInfo> downloadImageTask = null;
                    bool downloadOk = true;

                    try
                    {
                        // The source URL is rewritten in place on the request. A null or empty
                        // result means the URL is neither proxy-convertible nor on an allowed
                        // host, and the job fails before any download.
                        request.FirmwareInfo.SourceUrl = ModifySourcePath(request.FirmwareInfo.SourceUrl);
                        if (string.IsNullOrEmpty(request.FirmwareInfo.SourceUrl))
                        {
                            Tracer.ErrorMsg("et=FWUJ1.5 S3 url conversion failure, exception={exception}, cid={cid}.", new UriFormatException("Could not convert url to a reverse proxy url"), cid);
                            response.Reason = UpgradeReason.Failed;
                            response.Details = "Connector could not convert the direct url to a reverse proxy url";
                            return;
                        }
                        // The download is awaited first, so reading Result afterwards does not
                        // block the thread.
                        downloadImageTask = legacyFirmwareDownload.DownloadFirmwareImageAsync(request.FirmwareInfo, cancelToken).Task;
                        await downloadImageTask;
                        firmwareInfo = downloadImageTask.Result;
                        // The version from the request replaces whatever version the download
                        // returned, so later log events and correlation data show the requested
                        // target.
                        firmwareInfo.Version = request.FirmwareInfo.Version;
                    }
                    catch (Exception e)
                    {
                        // On a download exception the cache entry is removed and, if a file exists
                        // at the path given by ImageFileName, it is deleted. downloadOk then
                        // routes the job to the failure branch below.
                        string file = request.FirmwareInfo.ImageFileName;

                        Tracer.ErrorMsg("et=FWUJ1.5 Firmware download failure, no values set, exception={0}, removing and deleting file={1}, cid={2}.", e, e.Message, file, cid);
                        firmwareCache.RemoveImage(file);

                        if (File.Exists(file))
                        {
                            File.Delete(file);
                        }

                        downloadOk = false;

                        correlationData = CorrelationDataUpdate(correlationData, "Exception", e?.Message);
                    }

                    // firmwareInfo can be null without an exception when the download returns
                    // null; the task exception, if any, is recorded in correlation data instead.
                    if (firmwareInfo == null)
                    {
                        correlationData = CorrelationDataUpdate(correlationData, "Exception", downloadImageTask?.Exception?.Message);
                        Tracer.ErrorMsg("et=FWUJ1.6 Null info, Failed firmware image download, no values set, cid={0}.", downloadImageTask?.Exception, cid);
                    }
                    // Both the exception case and the null-result case end with
                    // DownloadFirmwareImageFailed.
                    if (firmwareInfo == null || !downloadOk)
                    {
                        Tracer.ErrorMsg("et=FWUJ1.7 (null info or !downloadOK) Download firmware image failed; No values set, cid={0}.", downloadImageTask?.Exception, cid);
                        response.Reason = UpgradeReason.Failed;
                        response.Details = DeviceResultReason.DownloadFirmwareImageFailed.ToString();
                        return;
                    }

                    Tracer.DebugMsg("et=FWUJ1.7 FW image download success, cid={0}", cid);
                    // Server log event for the finished download; Elapsed is measured from the
                    // start of HandleAsync.
                    var downloadCompleteLogMessage = ServerLogMessageResponseBuilder.CreateServerLogMessageResponse( "et=FWUJ3",
                                                                                            "Firmware Upgrade Download Complete", "FirmwareKickPullDownloadComplete", "InProgress", request.DeviceIdentifier);
                    downloadCompleteLogMessage.Elapsed = sw.Elapsed;
                    downloadCompleteLogMessage.AddCustomData("target_version", firmwareInfo.Version);
                    downloadCompleteLogMessage.AddCustomData("image_file_name", Path.GetFileName(firmwareInfo.ImageFileName));
                    PostServerLogByDescriptor(correlationData, downloadCompleteLogMessage);
                }

                // Both paths meet here with a non-null firmwareInfo: built from the request on the
                // kick pull path, returned by the download on the legacy path.
                correlationData = CorrelationDataUpdate(correlationData, "OriginalFWVersion", response.OriginalFWVersion);
                correlationData = CorrelationDataUpdate(correlationData, "TargetFWVersion", firmwareInfo.Version);

                Tracer.InfoMsg("et=FWUJ1.8 CurrentFWVersion:{0}, TargetFWVersion:{1}, cid={2}",
                    response.OriginalFWVersion, firmwareInfo.Version, cid);

                // The staged event is posted on both paths. Its image_file_name is the full value,
                // while the download event above posts only the file name part.
                var upgradeStagedLogMessage = ServerLogMessageResponseBuilder.CreateServerLogMessageResponse("et=FWUJ4",
                                                         "Firmware Upgrade Staged", "FirmwareUpgradeStaged", "InProgress", request.DeviceIdentifier);
                upgradeStagedLogMessage.AddCustomData("target_version", firmwareInfo.Version);
                upgradeStagedLogMessage.AddCustomData("image_file_name", firmwareInfo.ImageFileName);
                upgradeStagedLogMessage.AddCustomData("current_version", response.OriginalFWVersion);
                PostServerLogByDescriptor(correlationData, upgradeStagedLogMessage);

                if (useKickPull)
                {
                    // Device resolution to get data needed for preparation and upload
                    FWUpgradeInfo fwUpgradeResult = await UpgradeFirmwareKickPull(dsdDevice, firmwareInfo, cancelToken, correlationData, response);
                    // StatusOk is true when the device reported the install complete, either
                    // straight after the download or through reboot monitoring.
                    if (fwUpgradeResult.StatusOk)
                    {
                        Tracer.DebugMsg("et=FWUJ1.9 Printer updated, cid={0}", cid);

                        //verify the printer's fw, get the printers final fwversion 
                        FirmwareVersionResult getVersionResult = await firmwareUpgradeUtility.RetrieveCurrentFirmwareVersionAsync(request.DeviceIdentifier, cancelToken);

                        // Success here depends only on being able to read a version back from the
                        // device. The version read is logged next to the target but not compared
                        // with it.
                        if (getVersionResult.Reason != DeviceResultReason.Success)
                        {
                            Tracer.InfoMsg("et=FWUJ1.10 getting fw version post upgrade failed, cid={0}", cid);
                            response.Reason = UpgradeReason.Failed;
                            response.Details = getVersionResult.Reason.ToString();
                            return;
                        }

                        Tracer.InfoMsg("et=FWUJ1.10 printer fw version after upgrade={0}, targetVersion={1}, cid={2}",
                            getVersionResult.Version, request.FirmwareInfo.Version, cid);

                        // FinalFWVersion comes from the device read-back, not from the request.
                        response.FinalFWVersion = getVersionResult.Version;
                        response.Reason = UpgradeReason.Success;
                        response.Details = DeviceResultReason.Success.ToString();
                        var updatedDeviceMessage = ServerLogMessageResponseBuilder.CreateServerLogMessageResponse("et=FWUJ5",
                                                    "Firmware Upgrade Pulled to Device", "FirmwareUpgradeBitsPulled", "InProgress", request.DeviceIdentifier);
                        updatedDeviceMessage.Elapsed = sw.Elapsed;
                        updatedDeviceMessage.AddCustomData("target_version", firmwareInfo.Version);
                        updatedDeviceMessage.AddCustomData("image_file_name", firmwareInfo.ImageFileName);
                        updatedDeviceMessage.AddCustomData("current_version", response.OriginalFWVersion);

                        // Details is replaced with the final step text before the device is
                        // resolved again.
                        response.Details = "Step 10 of 10 - Firmware upgrade complete";
                        // A second resolution after the upgrade. If it fails, the job's Reason
                        // becomes Failed even though the device already reported the install as
                        // complete.
                        DeviceResolutionResult finalDeviceResult = await ResolveDevice(request.DeviceIdentifier, cancelToken);

                        if (finalDeviceResult.DeviceResolutionFailed)
                        {
                            response.Reason = UpgradeReason.Failed;
                            response.Details = finalDeviceResult.DeviceResultReason.ToString();
                            response.Details = "Step 10 of 10 - Firmware upgrade complete"; 
                            Tracer.InfoMsg("et=FWUJ1.11 {0}, cid={1}", response.Reason, cid);
                            return;
                        }
                    }
                    else if (fwUpgradeResult.DeviceResult == UpgradeReason.Canceled.ToString())
                    {
                        Tracer.InfoMsg("et=FWUJ1.9 Firmware upgrade canceled, status={0}, reason={1}, cid={2}", fwUpgradeResult.DeviceResult, fwUpgradeResult.DeviceResultReason, cid);
                        response.Reason = UpgradeReason.Canceled;
                        response.Details = "Firmware upgrade canceled";
                        return;
                    }
                    else
                    {
                        // Any other failure passes the device's reason text, such as
                        // "DownloadTimeout", "FailedInstall" or "RebootTimeout", straight into
                        // Details.
                        Tracer.ErrorMsg("et=FWUJ1.9 Failed to initialize a firmware upgrade on the device, status={0}, reason={1}, cid={2}", fwUpgradeResult.DeviceResult, fwUpgradeResult.DeviceResultReason, cid);
                        response.Reason = UpgradeReason.Failed;
                        response.Details = fwUpgradeResult.DeviceResultReason;
                        return;
                    }
                }
                else
                {
                    // The legacy push addresses the device through an identifier built from the
                    // freshly resolved device.
                    DeviceIdentifier copyToDeviceIdentifier = dsdDevice.ToDeviceIdentifier();

                    //set the port 9100, rfu, deviceMonitor
                    FWUpgradeInfo result = await UpgradeFirmwareLegacy(correlationData, copyToDeviceIdentifier, firmwareInfo,
                          response, cancelToken);

                    // On success the job does not finish here. Reason stays InProgress, and a
                    // device monitor is inserted to watch the reboot.
                    if (result.StatusOk)
                    {
                        var sentBitsDeviceMessage = ServerLogMessageResponseBuilder.CreateServerLogMessageResponse("FWU5",
                                                                "Firmware Upgrade Bits Pushed to Device", "FirmwareUpgradeBitsPushed", "InProgress", copyToDeviceIdentifier);
                        sentBitsDeviceMessage.Elapsed = sw.Elapsed;
                        sentBitsDeviceMessage.AddCustomData("target_version", request.FirmwareInfo.Version);
                        sentBitsDeviceMessage.AddCustomData("image_file_name", request.FirmwareInfo.ImageFileName);
                        sentBitsDeviceMessage.AddCustomData("current_version", response.OriginalFWVersion);
                        PostServerLogByDescriptor(correlationData, sentBitsDeviceMessage);

                        // The inserted monitor takes over watching the device. Publishing
                        // RebootDeviceMonitorEvent prompts it to check promptly, and the posted
                        // result stays InProgress at step 9.
                        if (firmwareUpgradeUtility.InsertDeviceMonitor(copyToDeviceIdentifier, correlationData, WorkType.FirmwareKickPull))
                        {
                            // Could be already HIGH frequency because were where we are, but makes sense to just kick it.
                            ConnectorContext.EventRouter.PublishEvent(new RebootDeviceMonitorEvent());

                            response.Reason = UpgradeReason.InProgress;
                            response.Details = "Step 9 of 10 - Firmware sent, monitoring reboot";
                        }
                        else
                        {
                            // If the monitor cannot be inserted, the device is registered as lost
                            // so it can still be tracked, and the job fails with
                            // FailedToOperateDevice.
                            Tracer.WarningMsg(string.Format("Inserting a watcher since we failed to add a device monitor for deviceId={0}", copyToDeviceIdentifier.DeviceIdentity?.DeviceId));

                            //they will appear as lost devices
                            firmwareUpgradeUtility.SetupLostDevice(copyToDeviceIdentifier);

                            response.Reason = UpgradeReason.Failed;
                            response.Details = DeviceResultReason.FailedToOperateDevice.ToString();
                        }
                    }
                    else
                    {
                        // UpgradeFirmwareLegacy has already set a Failed reason and details on the
                        // response; this branch only resets the device.
                        Tracer.ErrorMsg(string.Format("Failed to initialize a firmware upgrade on deviceId={0}", copyToDeviceIdentifier.DeviceIdentity?.DeviceId));

                        await firmwareUpgradeUtility.ResetDeviceAsync(copyToDeviceIdentifier, cancelToken);
                    }
                }
            }
            catch (Exception e)
            {
                // Catches everything, including OperationCanceledException thrown by awaited calls
                // or delays. The cancel token is checked first so that a cancelled job reports
                // TaskCanceled. Otherwise a non-virtual platform drops the cached image, while a
                // virtual one leaves it in place.
                Tracer.ErrorMsg("et=FWUJ1.12 Exception updating device firmware, cid={0}", e, cid);

                if (cancelToken.IsCancellationRequested)
                {
                    response.Reason = UpgradeReason.Failed;
                    response.Details = DeviceResultReason.TaskCanceled.ToString();
                }
                else if (!platformManager.IsVirtual()) // Do not remove a FeatureModel image, let timeout clean it up.
                {
                    firmwareCache.RemoveImage(request.FirmwareInfo.ImageFileName);
                    Tracer.DebugMsg("Removed imageFile={0}, cid={1}", request.FirmwareInfo.ImageFileName, cid);

                    response.Reason = UpgradeReason.Failed;
                    response.Details = DeviceResultReason.FailedToGetResponseFromDevice.ToString();
                }
                else
                {
                    response.Reason = UpgradeReason.Failed;
                    response.Details = DeviceResultReason.FailedToGetResponseFromDevice.ToString();
                }

                return;
            }
            finally
            {
                // Guarantees a non-blank Details in the final post, e.g. "none" when a path set
                // only a Reason.
                if (String.IsNullOrWhiteSpace(response.Details))
                {
                    response.Details = "none";
                }

                // totalElapsed is added to correlation data before the final post so that it
                // travels with the result.
                string totalElapsed = sw.Elapsed.LogString();
                correlationData = CorrelationDataUpdate(correlationData, "totalElapsed", totalElapsed);

                Tracer.InfoMsg("et=FWUJ1.13, result={0}, details={1}, cid={2}, totalElapsed={3}.", response.Reason, response.Details, cid, totalElapsed);

                // The single final post for every exit from the try block, whether by return,
                // exception or normal completion.
                PostResult("wr.device.op.firmware_upgrade", correlationData, response);

                firmwareCache.UnlockImage(request.FirmwareInfo.ImageFileName);

                // Releases the slot acquired before the try; the semaphore is shared by every job
                // in the process.
                conLock.Release();
            }
        }

        /// <summary>
        /// Inserts or overwrites the key in the given dictionary and returns that same instance, so
        /// callers reassigning the return value still hold the original object. A null value is
        /// stored as is.
        /// </summary>
        private static IDictionary<string, string> CorrelationDataUpdate(IDictionary<string, string> correlationData, string key, string value)
        {
            if (!correlationData.ContainsKey(key))
            {
                correlationData.Add(key, value);
            }
            else
            {
                correlationData[key] = value;
            }

            return correlationData;
        }

        private static string SafeGetCorrelationData(IDictionary<string, string> correlationData, string keyValue)
        {
            // The empty-string start value does not survive a miss: TryGetValue sets the out value
            // to default when the key is absent, so callers get null.
            string value = string.Empty;
            correlationData.TryGetValue(keyValue, out value);
            return value;
        }

        /// <summary>
        /// Runs the four device stages in order: start the pull, wait for the download, give the
        /// install go-ahead, and wait for the reboot to finish. Each stage returns an
        /// FWUpgradeInfo, and the first one with StatusOk false is returned as is. Progress is
        /// written to the shared response and posted between stages.
        /// </summary>
        public async Task<FWUpgradeInfo> UpgradeFirmwareKickPull(DSDevice dsDevice, FirmwareImageInfo firmwareInfo, CancellationToken cancelToken, IDictionary<string, string> correlationData, UpgradeResponse response)
        {
            string cid = SafeGetCorrelationData(correlationData, CID);
            Tracer.InfoMsg("et=FWUJ2.0 UpgradeFirmwareKickPull: Telling device to download file from {0}, cid={1}.", firmwareInfo.SourceUrl, cid);
            string sourceUrl = firmwareInfo.SourceUrl;

            // Get SOAP to printer to 1) transfer file 2) kick off pull 3) do installation
            // Connector instantiates a device, point it to the downloads area, and tells it to open it and start installing
            var kickPullInfo = await SetKickPullFWUpgrade(dsDevice, sourceUrl, cancelToken, cid);

            // The transfer has been initiated, if success device is monitored with SOAP calls
            if (!kickPullInfo.StatusOk)
            {
                // The device did not accept the pull. The result keeps its defaults, "Failed" and
                // "FailedToStartFilePull", unless the device sent its own state.
                return kickPullInfo;
            }

            Tracer.DebugMsg("et=FWUJ2.1 UpgradeFirmwareKickPull: Device accepted command to start file pull, cid={0}", cid);
            response.Details = "Step 6 of 10 - Sending firmware download request to the printer";
            PostResult("wr.device.op.firmware_upgrade", correlationData, response);

            // The operation id the device returned when the pull was started identifies this job
            // in every later status query and install command.
            kickPullInfo = await MonitorPullDownloadStatus(dsDevice, kickPullInfo.OperationId, cancelToken, correlationData, response);
            if (!kickPullInfo.StatusOk)
            {
                Tracer.InfoMsg("et=FWUJ2.2: Device failed file pull, operationId={0}, sourceUrl={1}, cid={2}, cancelledOp={3}",
                    kickPullInfo.OperationId, firmwareInfo.SourceUrl, cid);
                return kickPullInfo;
            }
            // The step text is posted before the install command is sent.
            response.Details = "Step 8 of 10 - Sending firmware install request to the printer";
            PostResult("wr.device.op.firmware_upgrade", correlationData, response);

            // On success, MonitorPullDownloadStatus stores the raw status, e.g. "InstallComplete",
            // which becomes "installcomplete" here. A null reason gives null and falls through to
            // the install step.
            string devRes = kickPullInfo.DeviceResultReason?.ToLowerInvariant();

            // If the printer told us image was already loaded, the printer rebooted and joyride is done
            if (devRes == "installcomplete")
            {
                Tracer.DebugMsg("et=FWUJ2.3 Device reboot complete, cid={0}", cid);
                return kickPullInfo;
            }

            // Device needs to get the OK to install
            bool success = await SetUpdateInstall(dsDevice, kickPullInfo.OperationId, cancelToken, cid);
            // SetUpdateInstall sends InitiateInstall for this operation. The device waits for it
            // because the pull was started with pauseAfterDownload set to true.
            Tracer.InfoMsg("et=FWUJ2.2 Device installing update, status={0}, operationId={1}, cid={2}", success, kickPullInfo.OperationId, cid);

            // Update was OK'.d on device, monitor rebooting
            if (success)
            {
                // Reboot monitoring decides the final status, and its result is returned as is.
                kickPullInfo = await MonitorRebootStatus(dsDevice, kickPullInfo.OperationId, cancelToken, correlationData, response);
                return kickPullInfo;
            }

            // The device said Don't Install, Cancel the transfer and operation
            kickPullInfo.StatusOk = false;
            // An install command the device refused is reported as Failed/FailedInstall. No cancel
            // is sent to the device here.
            kickPullInfo.DeviceResult = "Failed";
            kickPullInfo.DeviceResultReason = "FailedInstall";
            return kickPullInfo;
        }
        
        /// <summary>
        /// Legacy push in four ordered steps: enable port 9100, enable remote firmware upgrade,
        /// enable recovery mode, then stream the image. Each failed step sets a Failed reason and
        /// details on the shared response and returns fwInfo with StatusOk false. Only the final
        /// push changes StatusOk.
        /// </summary>
        private async Task<FWUpgradeInfo> UpgradeFirmwareLegacy(IDictionary<string, string> correlationData, DeviceIdentifier deviceIdentifier,
            FirmwareImageInfo firmwareInfo, UpgradeResponse response, CancellationToken cancelToken)
        {
            FWUpgradeInfo fwInfo = new FWUpgradeInfo()
            {
                StatusOk = false,
                DeviceResult = "",
                DeviceResultReason = "",
                OperationId = ""
            };

            string cid = SafeGetCorrelationData(correlationData, CID);

            Tracer.InfoMsg(string.Format("Enabling port 9100 and RFU on deviceId={0}", deviceIdentifier?.DeviceIdentity?.DeviceId));
            // Posts progress before talking to the device, because the following steps can take a
            // while.
            response.Reason = UpgradeReason.InProgress;
            response.Details = "Step 6 of 10 - Getting printer ready to receive firmware";
            PostResult("wr.device.op.firmware_upgrade", correlationData, response);

            // Port 9100 is the socket that the image is later streamed through by
            // PrinterStreamFactory.
            var port9100Result = await firmwareUpgradeUtility.EnablePrinterPort9100Async(deviceIdentifier, cancelToken);
            if (
                port9100Result != DeviceResultReason.Success)
            {
                Tracer.WarningMsg("Failure to set port 9100 on device, cid={cid}", cid);
                response.Reason = UpgradeReason.Failed;
                response.Details = $"Failed to set port 9100, response={port9100Result.ToString()}";
                return fwInfo;
            }

            var rfuResult = await firmwareUpgradeUtility.EnableRFUAsync(deviceIdentifier, cancelToken);
            if (
                rfuResult != DeviceResultReason.Success)
            {
                Tracer.WarningMsg("Failure to set remote firmware upgrade on device, cid={cid}", cid);
                response.Reason = UpgradeReason.Failed;
                response.Details = $"Failed to set enable remote firmware upgrade, response={rfuResult.ToString()}";
                return fwInfo;
            }

            // Series Initial values / settings
            var rebootProtect = await firmwareUpgradeUtility.EnableDeviceRecoveryModeAsync(deviceIdentifier, cancelToken);

            // A failed recovery-mode setting is treated as the device having dropped off the
            // network, so it is registered as lost before the job fails.
            if (rebootProtect != DeviceResultReason.Success)
            {
                Tracer.WarningMsg("Device is lost on the network after setting device recovery mode. Adding watcher for a week.");

                //they will appear as lost devices
                firmwareUpgradeUtility.SetupLostDevice(deviceIdentifier);

                response.Reason = UpgradeReason.Failed;
                response.Details = $"Failed to enable recovery mode, response={rebootProtect}";
                return fwInfo;
            }

            Stopwatch sw = new Stopwatch();
            sw.Start();

            // Push the FirmwareUpgrade onto the device
            Tracer.InfoMsg(string.Format("Pushing bits to deviceId={0}", deviceIdentifier?.DeviceIdentity?.DeviceId));
            // The step text is posted before the push, which can run up to the stream timeout
            // below.
            response.Details = "Step 7 of 10 - Sending firmware to the printer";
            PostResult("wr.device.op.firmware_upgrade", correlationData, response);

            // send firmware to printer (file send is done via sockets via CommonManagedPrintDevice prefixing)
            //we are doing it this way due to unsolved server proxying issues in certain situations
            string printerAddress = deviceIdentifier.Addressing.Address;
            // The push goes straight to the printer's own address and address type taken from the
            // resolved identifier.
            AddressType addressType = deviceIdentifier.Addressing.AddressType;

            // Create a Job object. This object includes the FW image, timeout parameters and device info 
            FirmwareJob job = new FirmwareJob(firmwareInfo, deviceIdentifier, null, printerAddress, addressType);
            // Socket streams to the printer time out after 15 minutes.
            IPrinterStreamFactory streamProxy = new PrinterStreamFactory(printerAddress, addressType, TimeSpan.FromMinutes(15));

            // The returned flag alone decides StatusOk; the caller then either inserts a device
            // monitor or resets the device.
            bool success = await firmwareUpgrade.SendFirmwareToDeviceAsync(job, streamProxy);
            Tracer.InfoMsg(string.Format("Finished pushing bits to deviceId={0} ret=", deviceIdentifier?.DeviceIdentity?.DeviceId) + success);
            fwInfo.StatusOk = success;
            if (!success)
            {
                response.Reason = UpgradeReason.Failed;
                response.Details = "Failed to send firmware to the printer";
            }

            return fwInfo;
        }
        /// <summary>
        /// Rewrites a firmware URL to go through the proxy location. It finds the first "pub"
        /// anywhere in the text, case-insensitively and even inside a longer word, keeps everything
        /// from there, and prefixes it with RalvidorLocation plus "ftp/". For example, location "L"
        /// with "X/pub/fw/img.bin" gives "L/ftp/pub/fw/img.bin", and location "L/" gives the same
        /// result without a double slash. A null argument throws.
        /// </summary>
        public string ModifySourcePath(string original)
        {
            Guard.ArgumentNotNull(original, "original");
            int ralvidorPubIndex = original.IndexOf("pub", StringComparison.OrdinalIgnoreCase);

            // Without a "pub" segment, only URLs starting with one of four fixed host prefixes are
            // returned unchanged. Anything else returns null, which HandleAsync treats as a
            // failure.
            if (ralvidorPubIndex == -1)
            {
                if (original.StartsWith("https://test2.firmware.dev-cloud.example", StringComparison.OrdinalIgnoreCase)
                    || original.StartsWith("https://test1.firmware.dev-cloud.example", StringComparison.OrdinalIgnoreCase)
                    || original.StartsWith("https://stable.firmware.cloud.example", StringComparison.OrdinalIgnoreCase)
                    || original.StartsWith("https://prod.firmware.cloud.example", StringComparison.OrdinalIgnoreCase)
                    )
                {
                    return original;
                }
                else
                {
                    return null;
                }
            }

            string ftpParh = original.Substring(ralvidorPubIndex);

            string replacePath = cloudProxyData.RalvidorLocation;

            // With no proxy location configured, a URL containing "pub" is returned unchanged.
            if (!string.IsNullOrEmpty(replacePath))
            {
                string separator = replacePath.EndsWith("/", StringComparison.Ordinal) ? "ftp/" : "/ftp/";
                string newSource = replacePath.ToString() + separator + ftpParh;

                return newSource;
            }

            return original;
        }
        /// <summary>
        /// Wraps the cache lookup in a DeviceResolutionResult that the handler checks before each
        /// use of the device.
        /// </summary>
        private async Task<DeviceResolutionResult> ResolveDevice(DeviceIdentifier deviceIdentifier, CancellationToken cancelToken)
        {
            DSDeviceResponseResult dsDeviceResponseResult = await deviceCache.ResolveDeviceAsync(deviceIdentifier, cancelToken);


            DeviceResolutionResult result = new DeviceResolutionResult
            {
                DSDevice = dsDeviceResponseResult.DSDevice,
                DeviceResolutionFailed = false
            };

            // A failed or canceled response, or one without a device, marks resolution as failed.
            if (dsDeviceResponseResult.IsFailedOrCanceledDeviceResponse() || result.DSDevice == null)
            {
                DeviceResultReason drr;
                // The device state's Reason text is parsed into a DeviceResultReason. Absent or
                // unrecognised text becomes UnknownCondition.
                if (Enum.TryParse(dsDeviceResponseResult.InternalDeviceResponse?.Response.State.Reason, out drr))
                {
                    result.DeviceResultReason = drr;
                }
                else
                {
                    Tracer.InfoMsg("Could not parse DeviceResultReason=" + dsDeviceResponseResult?.InternalDeviceResponse?.Response?.State?.Reason);
                    result.DeviceResultReason = DeviceResultReason.UnknownCondition;
                }

                result.DeviceResolutionFailed = true;
            }
            return result;
        }

        /// <summary>
        ///     Calls printer, gets SysUpTime, Kickpull Version, and FWUpgradeUpdate state in one call
        /// </summary>
        private async Task<OverallGetInfo> GetAllKickPullObjects(DSDevice dsDevice, CancellationToken cancelToken)
        {
            // Kick pull is assumed unsupported until the capability item says otherwise. StatusOK
            // is set false only when no device response arrives.
            OverallGetInfo result = new OverallGetInfo()
            {
                StatusOK = true,
                KickPullIsSupported = false
            };

            // All four items go in one request to save round trips to the printer.
            ConfigItem[] configItems = {
                new ConfigItem { Name = SYS_UP_TIME, Operation = DeviceItemOperation.Get },
                new ConfigItem { Name = DEVICE_FIRMWARE_VERSION, Operation = DeviceItemOperation.Get },
                new ConfigItem { Name = FIRMWARE_KICK_PULL_CAPABILITY, Operation = DeviceItemOperation.Get },
                new ConfigItem { Name = FIRMWARE_UPDATE_KICK_PULL, Operation = DeviceItemOperation.Get },
            };

            // Built from the resolution addressing of the resolved device; the same pattern is
            // repeated in every device call below.
            DeviceIdentifier deviceIdentifier = new DeviceIdentifier
            {
                Addressing = dsDevice.ResolutionAddressing,
                DeviceIdentity = dsDevice.DeviceIdentity

                //leaving wpp args null
            };

            DeviceRequest deviceRequest = GetDeviceRequest(deviceIdentifier, configItems);

            var internalResponse = await deviceManager.SubmitAsync(deviceRequest, OcvStatus.NotPresent, dsDevice, cancelToken);

            var deviceResponse = internalResponse.Response;
            // Only a success response is unpacked; otherwise the fields stay null.
            if ((deviceResponse != null) && (deviceResponse.IsSuccessResponse()))
            {
                var responseConfigItems = deviceResponse.ConfigItems;
                // Items are matched by exact name. The first three are read only when their own
                // state is "Success", while the kick pull operation item is read whatever its
                // state.
                foreach (var configItemResponse in responseConfigItems)
                {
                    //up time
                    if (configItemResponse.Name == SYS_UP_TIME && configItemResponse.State.Result == "Success")
                    {
                        result.SysUptime = configItemResponse.Value?.ToString();
                    }
                    else if (configItemResponse.Name == DEVICE_FIRMWARE_VERSION && configItemResponse.State.Result == "Success")
                    {
                        result.FWVersion = configItemResponse.Value.ToString();
                    }
                    else if (configItemResponse.Name == FIRMWARE_KICK_PULL_CAPABILITY && configItemResponse.State.Result == "Success")
                    {
                        // The capability value is JSON-like text. Kick pull is supported only when
                        // its PauseAfterDownloadSupported field parses as true; bool.TryParse
                        // ignores case, so "True" counts.
                        string res = ParseFWUpdateKickPull(configItemResponse.Value, PAUSE_SUPPORTED);
                        bool boolRes;
                        if (bool.TryParse(res, out boolRes) && boolRes)
                        {
                            result.KickPullIsSupported = true;
                        }
                    }
                    else if (configItemResponse.Name == FIRMWARE_UPDATE_KICK_PULL)
                    {
                        // ParseFWUpdateKickPull returns an empty string rather than null for a
                        // missing field. OperationStatus is therefore null only when this item is
                        // absent from the response.
                        result.InProgressOperationId = ParseFWUpdateKickPull(configItemResponse.Value, OPERATION_ID);
                        result.OperationStatus = ParseFWUpdateKickPull(configItemResponse.Value, STATUS);
                    }
                }
            }
            else if (deviceResponse == null)
            {
                result.StatusOK = false;
                result.FailureReason = "NoDeviceResponse";
            }
            else
            {
                // An error response records its reason but leaves StatusOK true, so HandleAsync
                // does not stop on it.
                result.FailureReason = deviceResponse.State.Reason;
            }

            return result;
        }
        /// <summary>
        /// Starts the device pull by setting FirmwareUpdateKickPull with the download URL and
        /// pauseAfterDownload set to "true". The device then stops after downloading and waits for
        /// SetUpdateInstall. The result keeps its Failed defaults unless a success response
        /// contains the matching item.
        /// </summary>
        private async Task<FWUpgradeInfo> SetKickPullFWUpgrade(DSDevice dsDevice, string downloadPath, CancellationToken cancelToken, string cid)
        {
            FWUpgradeInfo result = new FWUpgradeInfo()
            {
                StatusOk = false,
                OperationId = string.Empty,
                DeviceResult = "Failed",
                DeviceResultReason = "FailedToStartFilePull"
            };
            // Configure the kick pull device items

            var kickPullItem = new ConfigItem
            {
                Name = FIRMWARE_UPDATE_KICK_PULL,
                Operation = DeviceItemOperation.Set,
                Value = string.Empty
            };

            // These parameter names are the ones the printer reads for the pull.
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                {"downloadUrl", downloadPath},
                {"pauseAfterDownload", "true"}
            };

            kickPullItem.AddParameters(parameters);

            ConfigItem[] configItems = { kickPullItem };

            DeviceIdentifier deviceIdentifier = new DeviceIdentifier
            {
                Addressing = dsDevice.ResolutionAddressing,
                DeviceIdentity = dsDevice.DeviceIdentity
                //leaving wpp args null
            };

            DeviceRequest deviceRequest = GetDeviceRequest(deviceIdentifier, configItems);

            var result1 = await deviceManager.SubmitAsync(deviceRequest, OcvStatus.NotPresent, dsDevice, cancelToken);

            var fwKickPullResponse = result1.Response;

            Tracer.DebugMsg("et=FWUJ3.0 fwKickPullInitiateResponse =" 
                + fwKickPullResponse?.State?.Result + ", reason=" 
                + fwKickPullResponse?.State?.Reason + ", cid=" + cid);

            if (fwKickPullResponse != null && fwKickPullResponse.IsSuccessResponse())
            {
                // If several items carry the name, the last one wins.
                foreach (var configItem in fwKickPullResponse.ConfigItems)
                {
                    if (configItem.Name == FIRMWARE_UPDATE_KICK_PULL)
                    {
                        Tracer.DebugMsg("et=FWUJ3.1 FirmwareUpdateKickPull Response=" + configItem.Value.ToString() + ", cid=" + cid);
                        // The item value is taken as the device's operation id. The item's own
                        // state supplies DeviceResult and DeviceResultReason, even though StatusOk
                        // reflects the request-level success.
                        result.StatusOk = fwKickPullResponse.IsSuccessResponse();
                        result.OperationId = configItem.Value.ToString();
                        result.DeviceResult = configItem.State.Result;
                        result.DeviceResultReason = configItem.State.Reason;
                    }
                }
            }


            Tracer.InfoMsg(string.Format("et=FWUJ3.2: SetKickPullFWUpgrade, Status={0}, result={1}, reason={2}, deviceOpId={3}, cid={4}",
                result.StatusOk,
                result?.DeviceResult,
                result?.DeviceResultReason,
                result?.OperationId,
                cid));

            return result;
        }
        /// <summary>
        /// Cancels an open device operation by setting the same install item that SetUpdateInstall
        /// uses, but with status "CancelInstall". The result reflects only request-level success;
        /// item-level states are not inspected.
        /// </summary>
        private async Task<bool> CancelKickPullOperationOnDeviceAsync(DSDevice dsDevice, string operationId, CancellationToken cancelToken, string cid)
        {
            bool ret = false;

            var installConfigItem = new ConfigItem
            {
                Name = "FirmwareUpdateKickPullInstall",
                Operation = DeviceItemOperation.Set,
                Value = string.Empty
            };

            Dictionary<string, string> setInstallParameters = new Dictionary<string, string>
            {
                {"status", "CancelInstall"},
                {"operationId", operationId}
            };

            installConfigItem.AddParameters(setInstallParameters);

            ConfigItem[] configItems = { installConfigItem };

            DeviceIdentifier deviceIdentifier = new DeviceIdentifier
            {
                Addressing = dsDevice.ResolutionAddressing,
                DeviceIdentity = dsDevice.DeviceIdentity
                //leaving wpp args null
            };

            DeviceRequest deviceRequest = GetDeviceRequest(deviceIdentifier, configItems);

            var result1 = await deviceManager.SubmitAsync(deviceRequest, OcvStatus.NotPresent, dsDevice, cancelToken);

            var cancelUpdateResponse = result1.Response;

            Tracer.DebugMsg("et=FWUJ5.3 CancelUpdateInstall =" + cancelUpdateResponse?.State?.Result + ", reason=" + cancelUpdateResponse?.State?.Reason + ", cid=" + cid + ", deviceOpId=" + operationId);

            // A null response counts as a failed cancel.
            if (cancelUpdateResponse != null && cancelUpdateResponse.IsSuccessResponse())
            {
                ret = true;
            }
            else
            {
                ret = false;
            }

            Tracer.DebugMsg("et=FWUJ5.4 CancelInstall, setResult={0}, operationId={1}, cid={2}", ret, operationId, cid);
            return ret;
        }

        //Also checks printer error condition and cancel pending state
        public async Task<FWUpgradeInfo> MonitorPullDownloadStatus(DSDevice dsDevice, string operationId,
            CancellationToken cancelToken, IDictionary<string, string> correlationData, UpgradeResponse response)
        {
            // Stop waiting and exit with a stated reason when the printer says its waiting or done
            //Default 45 mins or get and validate what is being sent
            var maxTimeoutWaitMinutes = GetOptionalTimeValues(correlationData, MAX_DOWNLOAD_TIME_MINUTES);

            // The wait limit comes from the MaxDownloadTimeMinutes override in correlation data,
            // or 45 minutes. It is measured from the last change in download percent, not from the
            // start of the download.
            var cid = SafeGetCorrelationData(correlationData, CID);
            Tracer.DebugMsg("et=FWUJ4.0: Entering MonitorPullDownloadStatus for operationId={0}, cid={1}", operationId, cid);
            // Starts optimistic with no DeviceResult. The loop below ends only on a terminal
            // device status, an accepted cancel, a stall timeout, or an exception from
            // cancellation of the token.
            FWUpgradeInfo downloadResult = new FWUpgradeInfo
            {
                OperationId = operationId,
                StatusOk = true,
            };
            // Replaced by each poll's response.
            DeviceResponse fwDownloadResponse = new DeviceResponse();

            // The same request, a status query for this operation id, is reused on every poll.
            var statusRequestParameters = new Dictionary<string, string>
            {
                {"operationId", operationId}
            };

            var fwDeviceStatusItem = new ConfigItem
            {
                Name = FIRMWARE_UPDATE_KICK_PULL_STATUS,
                Operation = DeviceItemOperation.Get
            };

            fwDeviceStatusItem.AddParameters(statusRequestParameters);
            ConfigItem[] configItems = { fwDeviceStatusItem };

            DeviceIdentifier deviceIdentifier = new DeviceIdentifier
            {
                Addressing = dsDevice.ResolutionAddressing,
                DeviceIdentity = dsDevice.DeviceIdentity
                //leaving wpp args null
            };

            DeviceRequest fwDownloadRequest = GetDeviceRequest(deviceIdentifier, configItems);

            // sw is the stall timer, restarted whenever the reported percent changes. totalSW only
            // feeds the elapsed text in progress messages and the exit trace.
            bool downloading = true;
            Stopwatch sw = new Stopwatch();
            sw.Start();
            Stopwatch totalSW = new Stopwatch();
            totalSW.Start();

            // Starts at "0", so a device that reports 0% for the whole limit times out.
            var lastPercentComplete = "0";

            while (downloading)
            {
                // Reset on every poll. An answer for a different operation id leaves it at "0", so
                // if the last value was "40" the mismatch still counts as a change and restarts
                // the stall timer.
                var percentComplete = "0";
                InternalDeviceResponse internalResponse = await deviceManager.SubmitAsync(fwDownloadRequest, OcvStatus.NotPresent, dsDevice, cancelToken);
                fwDownloadResponse = internalResponse.Response;

                // Error or null responses are only logged. The stall timer keeps running, so
                // repeated errors end in DownloadTimeout once the limit passes.
                if (fwDownloadResponse != null && fwDownloadResponse.IsSuccessResponse())
                {
                    var elapsedMin = totalSW.Elapsed.LogString();
                    foreach (var configItem in fwDownloadResponse.ConfigItems)
                    {
                        if (configItem.Name == FIRMWARE_UPDATE_KICK_PULL_STATUS && configItem.Value != null)
                        {
                            Tracer.InfoMsg("et=FWUJ4.1 configItem.Name={0}, configItem.Value={1}, cid={2}", configItem.Name, configItem.Value.ToString(), cid);

                            var opid = ParseFWUpdateKickPull(configItem.Value, OPERATION_ID);
                            var status = ParseFWUpdateKickPull(configItem.Value, STATUS);

                            // Status from a different operation id is ignored, apart from its
                            // effect on the percent described above.
                            if (opid == operationId )
                            {
                                // ParseFWUpdateKickPull never returns null, so lower-casing is
                                // safe. "installready" means downloaded and paused;
                                // "installcomplete" means the device already installed it. Both
                                // end the loop with the raw status stored as the reason.
                                if (status.ToLowerInvariant().Equals("installready") ||
                                    status.ToLowerInvariant().Equals("installcomplete"))
                                {
                                    downloading = false;
                                    downloadResult.StatusOk = true;
                                    downloadResult.DeviceResult = "Success";
                                    downloadResult.DeviceResultReason = status;
                                }
                                else if (status.ToLowerInvariant() == "failed")
                                {
                                    // "failed" ends the loop, and the device's FailureReason field
                                    // becomes the reason text.
                                    downloading = false;
                                    downloadResult.StatusOk = false;
                                    downloadResult.DeviceResult = "Failed";
                                    downloadResult.DeviceResultReason = ParseFWUpdateKickPull(configItem.Value, FAILURE_REASON);
                                    Tracer.InfoMsg("FWUJ4.2 Status=Failed, deviceResultReason={0}, cid={1}", downloadResult.DeviceResultReason, cid);
                                }

                                // The percent is read even on a terminal status, so the final
                                // progress text shows the last value.
                                percentComplete = ParseFWUpdateKickPull(configItem.Value, DOWNLOAD_PROGRESS_PERCENT);
                            }
                            else
                            {
                                Tracer.InfoMsg("et=FWUJ4.1 Ignoring operationId={0}, expecting operationId={1}, for cid={2}", opid, operationId, cid);
                            }

                            // A missing DownloadProgressPercent field becomes "0".
                            if (percentComplete == string.Empty)
                            {
                                percentComplete = "0";
                            }
                            // Example: last "40", now "55", so the stall timer restarts. Another
                            // "55" on the next poll lets it keep running, and 45 unchanged minutes
                            // end the wait.
                            if (percentComplete != lastPercentComplete)
                            {
                                lastPercentComplete = percentComplete;
                                sw.Restart();
                            }
                        }
                    }

                    // Checked after every successful poll with CancelState.Needed, so a pending
                    // server cancel sends CancelInstall for this operation. When the device
                    // accepts, the loop ends with DeviceResult "Canceled", which HandleAsync maps
                    // to UpgradeReason.Canceled; this also happens when the same poll had just
                    // seen a terminal status. When the device rejects it, monitoring continues.
                    if (await CheckForCancelPendingAndCancelAsync(cid,
                        operationId, dsDevice,
                        correlationData,
                        cancelToken,
                        CancelState.Needed))
                    {
                        downloading = false;
                        downloadResult.StatusOk = false;
                        downloadResult.DeviceResult = UpgradeReason.Canceled.ToString();
                        downloadResult.DeviceResultReason = "Firmware upgrade canceled";
                        break;
                    }

                    // Example text: "Step 7 of 10 - Firmware download 55% complete, elapsed "
                    // followed by the total elapsed time.
                    response.Details = "Step 7 of 10 - Firmware download " + percentComplete + "% complete, elapsed " + elapsedMin;
                    PostResult("wr.device.op.firmware_upgrade", correlationData, response);
                }
                else
                {
                    Tracer.InfoMsg("et=FWUJ4.1 Error response monitoring printer pull operationId={0}, cid={1}", operationId.ToString(), cid);
                }

                // Evaluated after every poll, including one that already saw a terminal status. A
                // stall longer than the limit therefore reports DownloadTimeout.
                if (sw.Elapsed > maxTimeoutWaitMinutes)
                {
                    downloadResult.StatusOk = false;
                    downloading = false;
                    downloadResult.DeviceResult = "Failed";
                    downloadResult.DeviceResultReason = "DownloadTimeout";
                }

                // The 30-second wait goes through the virtual CreateDelayTask, and cancelling the
                // token ends it with an exception.
                if (downloading)
                {
                    await CreateDelayTask(TimeSpan.FromSeconds(30), cancelToken);
                }
            }

            Tracer.InfoMsg("et=FWUJ4.2: Exiting MonitorPullDownloadStatus, Response status={0}, result={1}, reason={2}, elapsed={3}, cid={4}", downloadResult.StatusOk, downloadResult.DeviceResult, downloadResult.DeviceResultReason, totalSW.Elapsed.LogString(), cid);
            return downloadResult;
        }

        /// <summary>
        ///     Parses the printer response to a monitor request. 
        ///     Example: "{\"OperationId\":\"2345\",\"Status\":\"IdleDownload\",\"DownloadProgressPercent\":\"0\"}".
        /// </summary>
        /// <param name="deviceResponse"></param>
        /// <param name="valueTitle">The index of that should follow the printer's value for the [index 0] value.</param>
        /// <returns></returns>
        public string ParseFWUpdateKickPull(object deviceResponse, string valueTitle)
        {
			// Returns an empty string when the input or the title is missing or the field is not
			// found.
			string ret = string.Empty;
			if (deviceResponse != null && deviceResponse.ToString() != null && !string.IsNullOrEmpty(valueTitle))
			{
                // A lightweight parse rather than a JSON parser. The text is split on commas,
                // braces and quotes, the first token starting with the title (ignoring case) is
                // found, and the token two places later is returned. For the example in the
                // summary, the tokens are "", "", "OperationId", ":", "2345", ..., so
                // "OperationId" at index 2 yields index 4, "2345". Tokens are not trimmed, so a
                // key with leading whitespace is not found, and a value containing a comma is cut
                // short.
                string[] withoutComma = deviceResponse.ToString().Split(new Char[] { ',', '{', '}', '"' });

                int index = 0;
                foreach (string word in withoutComma)
                {
                    if (word.StartsWith(valueTitle.ToUpperInvariant(), StringComparison.CurrentCultureIgnoreCase) && index + 2 < withoutComma.Length)
                    {
                        ret = withoutComma[index + 2];
                        break;
                    }
                    index++;
                }
            }
            return ret;
        }
		
        /// <summary>
        /// Reads a whole-minute override from correlation data, falling back to 45 minutes. For
        /// example, "60" gives one hour and "abc" gives 45 minutes. "0" gives zero, so the first
        /// elapsed check after a poll already exceeds it and the wait ends after one poll.
        /// </summary>
        public TimeSpan GetOptionalTimeValues(IDictionary<string, string> correlationData, string keyValue)
        {
            //Default is 45 minutes
            TimeSpan downloadWaitTime = TimeSpan.FromMinutes(DEFAULT_MAX_DELAY_MINUTES);

            int iRes;
            if (correlationData != null && correlationData.ContainsKey(keyValue) && int.TryParse(correlationData[keyValue], out iRes))
            {
                downloadWaitTime = TimeSpan.FromMinutes(iRes);
            }

            return downloadWaitTime;
        }

        /// <summary>
        /// Expects lower-case input, which its caller supplies. Exactly four statuses count as
        /// terminal failures: notsupported, cancelled, failed and unknown.
        /// </summary>
        private static bool IsFailedValue(string statusValue)
        {
            bool failedResult = false;

            if (statusValue == "notsupported")
            {
                failedResult = true;
            }
            if (statusValue == "cancelled")
            {
                failedResult = true;
            }
            if (statusValue == "failed")
            {
                failedResult = true;
            }
            if (statusValue == "unknown")
            {
                failedResult = true;
            }

            Tracer.VerboseMsg("et=FWUJ13 statusValue={0}, failedResult={1}", statusValue, failedResult);
            return failedResult;
        }

        /// <summary>
        /// Gives the paused device the go-ahead to install by setting the install item with status
        /// "InitiateInstall" for this operation. It returns true on request-level success, and only
        /// then does reboot monitoring begin.
        /// </summary>
        private async Task<bool> SetUpdateInstall(DSDevice dsDevice, string operationId, CancellationToken cancelToken, string cid)
        {
            bool ret = false;

            var installConfigItem = new ConfigItem
            {
                Name = "FirmwareUpdateKickPullInstall",
                Operation = DeviceItemOperation.Set,
                Value = string.Empty
            };

            Dictionary<string, string> setInstallParameters = new Dictionary<string, string>
            {
                {"status", "InitiateInstall"},
                {"operationId", operationId}
            };

            installConfigItem.AddParameters(setInstallParameters);

            ConfigItem[] configItems = { installConfigItem };

            DeviceIdentifier deviceIdentifier = new DeviceIdentifier
            {
                Addressing = dsDevice.ResolutionAddressing,
                DeviceIdentity = dsDevice.DeviceIdentity
                // leaving wpp args null
            };

            DeviceRequest deviceRequest = GetDeviceRequest(deviceIdentifier, configItems);

            var deviceResult = await deviceManager.SubmitAsync(deviceRequest, OcvStatus.NotPresent, dsDevice, cancelToken);

            var updateResponse = deviceResult.Response;

            Tracer.InfoMsg("et=FWUJ5.1 SetUpdateInstall =" + updateResponse?.State?.Result + ", reason=" + updateResponse?.State?.Reason + ", cid=" + cid);

            if (updateResponse != null && updateResponse.IsSuccessResponse())
            {
                ret = true;
            }
            else
            {
                ret = false;
            }

            Tracer.DebugMsg("et=FWUJ5.2 SetUpdateInstall, setResult={0}, operationId={1}, cid={2}", ret, operationId, cid);
            return ret;
        }

        /// <summary>
        /// Virtual so that a subclass can replace the real delay. A cancelled token raises
        /// TaskCanceledException, which reaches HandleAsync's catch block.
        /// </summary>
        protected virtual Task CreateDelayTask(TimeSpan delay, CancellationToken token)
        {
            return Task.Delay(delay, token);
        }

        //Monitors reboot in LC (monitoring final response) but JAM.L until Reboot Reason is available
        public async Task<FWUpgradeInfo> MonitorRebootStatus(DSDevice dsDevice, string operationId, CancellationToken cancelToken, IDictionary<string, string> correlationData, UpgradeResponse response)
        {
            var cid = SafeGetCorrelationData(correlationData, CID);

            // Unlike the download stall timer, this limit is measured from the start of reboot
            // monitoring, using the MaxRebootTimeMinutes override or 45 minutes.
            TimeSpan rebootWaitTime = GetOptionalTimeValues(correlationData, MAX_REBOOT_TIME_MINUTES);

            Tracer.InfoMsg("et=FWUJ6.0: MonitorRebootStatus (LC) for operationId={0}, waitTimeMin={1}, cid={2}", operationId, rebootWaitTime.ToString(), cid);

            FWUpgradeInfo rebootResult = new FWUpgradeInfo
            {
                OperationId = operationId,
                StatusOk = true,
            };
            // Replaced by each non-null poll response.
            DeviceResponse fwRebootResponse = new DeviceResponse();

            var statusRequestParameters = new Dictionary<string, string>
            {
                {"operationId", rebootResult.OperationId}
            };

            var fwDeviceStatusItem = new ConfigItem
            {
                Name = FIRMWARE_UPDATE_KICK_PULL_STATUS,
                Operation = DeviceItemOperation.Get
            };

            fwDeviceStatusItem.AddParameters(statusRequestParameters);

            ConfigItem[] configItems = { fwDeviceStatusItem };

            DeviceIdentifier deviceIdentifier = new DeviceIdentifier
            {
                Addressing = dsDevice?.ResolutionAddressing,
                DeviceIdentity = dsDevice?.DeviceIdentity
                // leaving wpp args null
            };

            DeviceRequest fwRebootStatusRequest = GetDeviceRequest(deviceIdentifier, configItems);

            // Posts InProgress before the first poll, because the device may stay silent while it
            // reboots.
            response.Reason = UpgradeReason.InProgress;
            PostResult("wr.device.op.firmware_upgrade", correlationData, response);

            // Despite its name, the flag is true while polling should continue. Success, failure
            // or timeout clear it; the IWAIT case returns directly instead.
            bool hasFinalRebootStatus = true;

            Stopwatch sw = new Stopwatch();
            sw.Start();

            while (hasFinalRebootStatus)
            {
                var elapsedMin = sw.Elapsed.LogString();

                // For devices whose addressing IsWppConnectedDevice reports true, the host name
                // can change across the reboot. It is refreshed from the device cache before each
                // poll so that the next SubmitAsync reaches the device, and the shared dsDevice is
                // changed in place.
                if (dsDevice.Addressing.IsWppConnectedDevice())
                {
                    CacheDevice cacheDevice = deviceCache.GetDevice(dsDevice.DeviceIdentity.DeviceId.Value);
                    if (cacheDevice.Addressing.HostName != dsDevice.Addressing.HostName)
                    {
                        Tracer.InfoMsg("et=FWUJ6.4 CloudId changed, cid={0}, originalCloudId={1} newCloudId={2}", cid, dsDevice.Addressing.CloudId(), cacheDevice.Addressing.CloudId());
                        dsDevice.Addressing.HostName = cacheDevice.Addressing.HostName;
                    }
                }

                InternalDeviceResponse result = await deviceManager.SubmitAsync(fwRebootStatusRequest, OcvStatus.NotPresent, dsDevice, cancelToken);

                // Null responses fall through to the timeout and cancel checks, so a rebooting
                // device simply uses up wait time.
                if (result != null && result.Response != null)
                {
                    fwRebootResponse = result.Response;

                    if (fwRebootResponse != null && fwRebootResponse.ConfigItems != null)
                    {
                        foreach (var configItem in fwRebootResponse.ConfigItems)
                        {
                            if (configItem.Name == FIRMWARE_UPDATE_KICK_PULL_STATUS)
                            {
                                Tracer.InfoMsg("et=FWUJ6.1: MonitorRebootStatus, operationId={0}, value={1}, cid={2}, elapsed={3}", operationId, configItem.Value, cid, elapsedMin);

                                // The raw status, e.g. "Installing", becomes the reason and stays
                                // there if the loop later times out without a final status.
                                rebootResult.DeviceResultReason = ParseFWUpdateKickPull(configItem.Value, STATUS);

                                // The parse never returns null, so lower-casing is safe.
                                // "installcomplete" is the only success exit.
                                if (configItem.Value != null && rebootResult.DeviceResultReason.ToLowerInvariant() == "installcomplete")
                                {
                                    // Stop monitoring, Success
                                    hasFinalRebootStatus = false;
                                    rebootResult.StatusOk = true;
                                    rebootResult.DeviceResult = "Success";
                                    rebootResult.DeviceResultReason = "InstallComplete";
                                }
                                else if (configItem.Value != null && IsFailedValue(rebootResult.DeviceResultReason.ToLowerInvariant()))
                                {
                                    // Stop monitoring, Failed
                                    rebootResult.DeviceResult = "Failed";
                                    // On a failure status, the device's FailureReason field
                                    // replaces the raw status as the reason.
                                    rebootResult.DeviceResultReason = ParseFWUpdateKickPull(configItem.Value, FAILURE_REASON);

                                    hasFinalRebootStatus = false;
                                    rebootResult.StatusOk = false;
                                }
                                else if (configItem.State?.Result.ToLowerInvariant() == "failed" &&
                                    configItem.State?.ReasonAsEnum() == DeviceResultReason.IWAIT)
                                {
                                    //        <State Reason="IWAIT" Result="Failed">
                                    //         <ResultDetails>
                                    //             <FailureDetails>Device has restarted or installation status query is lost</FailureDetails>
                                    //             <FailureReason>PrinterDeviceRestartedDuringInstall</FailureReason>
                                    //         </ResultDetails>
                                    //       </State>

                                    rebootResult.DeviceResult = "Failed";
                                    // Item-level Failed with reason IWAIT means the device
                                    // restarted or lost the install status query. The method
                                    // returns at once, skipping the timeout check, the cancel
                                    // check and the exit trace.
                                    rebootResult.DeviceResultReason = "ErrorDuringReboot";
                                    hasFinalRebootStatus = false;
                                    rebootResult.StatusOk = false;
                                    // If FailureDetails is absent, actual stays null and the
                                    // details are logged as empty.
                                    configItem.State.ResultDetails.TryGetValue(FAILURE_DETAILS, out List<string> actual);
                                    // The FailureDetails list is joined for the log, e.g. two
                                    // entries become "a, b".
                                    string actualDetails = actual == null ? string.Empty : string.Join(", ", actual);
                                    Tracer.ErrorMsg("et=FWUJ6.2 Device response suggests device errored or was manually restarted during install process, operationId={0}, value={1}, cid={2}, elapsed={3}, details={4}", operationId, configItem.Value, cid, elapsedMin, "[ " + actualDetails + " ]");

                                    return rebootResult;
                                }
                            }
                        }
                    }
                    else
                    {
                        Tracer.InfoMsg("et=FWUJ6.2 Either fwKickPullResponse is null or fwKickPullResponse.ConfigItems is null, cid={0}, elapsed={1}", cid, elapsedMin);
                    }
                }

                // Checked after every poll, so the wait can run one poll plus one 30-second delay
                // past the limit.
                if (sw.Elapsed > rebootWaitTime)
                {
                    // Failed, timeout
                    rebootResult.StatusOk = false;
                    hasFinalRebootStatus = false;
                    rebootResult.DeviceResult = "Failed";
                    rebootResult.DeviceResultReason = "RebootTimeout";
                }

                //check for cancel requests even as the printer is installing
                if (await CheckForCancelPendingAndCancelAsync(cid,
                    operationId,
                    dsDevice,
                    correlationData,
                    cancelToken,
                    CancelState.TooLate))
                {
                    // With CancelState.TooLate, a pending cancel is not sent to the device. It
                    // only records the "cannot be canceled after installation has started" message
                    // in correlation data and posts a heartbeat, and monitoring continues.
                    response.Reason = UpgradeReason.InProgress;
                    response.Details = "Step 9 of 10 - Monitoring the install process, elapsed " + elapsedMin;
                    PostResult("wr.device.op.firmware_upgrade", correlationData, response);
                }
                else if (hasFinalRebootStatus)
                {
                    // After a final status the delay is skipped and the loop ends; otherwise
                    // progress is posted and the next poll waits 30 seconds.
                    response.Details = "Step 9 of 10 - Monitoring the install process, elapsed " + elapsedMin;
                    PostResult("wr.device.op.firmware_upgrade", correlationData, response);
                    await CreateDelayTask(TimeSpan.FromSeconds(30), cancelToken);
                }
            }

            // Timeout, failure and success all pass through this trace; only the IWAIT case skips
            // it.
            Tracer.InfoMsg("et=FWUJ6.3: MonitorRebootStatus result={0}, reason={1}, cid={2}, elapsed={3}", rebootResult.DeviceResult, rebootResult.DeviceResultReason, cid, sw.Elapsed.LogString());
            return rebootResult;
        }

        /// <summary>
        /// Every device request built by this class is labelled with the FirmwareKickPull operation
        /// name.
        /// </summary>
        internal static DeviceRequest GetDeviceRequest(DeviceIdentifier deviceIdentifier, IEnumerable<ConfigItem> configItems)
        {
            return new DeviceRequest
            {
                ConfigItems = configItems,
                DeviceIdentifier = deviceIdentifier,
                Operation = WorkType.FirmwareKickPull.ToString()
            };
        }

        /// <summary>
        /// Read once, when the shared semaphore is first created. For example, "4" allows four
        /// simultaneous upgrades, while a null or non-numeric setting allows 10.
        /// </summary>
        private int MaxConcurrentFirmwareUpgrades
        {
            get
            {
                int result = 0;
                var maxConcurrentStr = cloudProxyData.FirmwareUpgradeMaxConcurrent;

                if (!int.TryParse(maxConcurrentStr, out result))
                {
                    result = MAX_FIRMWARE_UPGRADES_DEFAULT;
                }

                return result;
            }
        }

        /// <summary>
        /// Determines whether there is a cancel pending operation outstanding and cancels the device operation.
        /// This works in parallel with normal firmware upgrade and should not interfere with the
        /// normal operation. If there is a failure here, which could be network related, we just ignore it and
        /// let the upgrade finish, then the vJAM server will cancel the operation after the upgrade appears
        /// to complete.
        /// </summary>
        /// <param name="cid"></param>
        /// <param name="printerOperationId"></param>
        /// <param name="dsDevice"></param>
        /// <param name="correlationData"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="cancelState"></param>
        /// <returns>Whether the cancel action was done.</returns>
        private async Task<bool> CheckForCancelPendingAndCancelAsync(string cid,
            string printerOperationId,
            DSDevice dsDevice,
            IDictionary<string, string> correlationData,
            CancellationToken cancellationToken, 
            CancelState cancelState)
        {
            // Only virtual platforms consult the server for cancels; anywhere else this returns
            // false straight away.
            if (!platformManager.IsVirtual())
            {
                return false; // only virtual cancel
            }

            // if FW Service reports that the ops has been cancelled, then do that on the printer
            // generate a cancel work request to the FWService Address
            try
            {
                // The indexers throw when CustomerId, DeviceId or DeviceOperationId is missing.
                // The outer catch turns that into false, so such a job cannot be cancelled this
                // way.
                var customerId = correlationData["CustomerId"];
                var deviceId = correlationData["DeviceId"];
                var deviceOperationId = correlationData["DeviceOperationId"];
                // A relative path resolved by directServicesClient, identifying this job's
                // firmware upgrade operation on the server.
                var subPath = "InternalAPI/v2/Customers/" + customerId + "/Devices/" + deviceId + "/Operations/FWUpgrade/" + deviceOperationId;

                DeviceOperationsResult result;
                try
                {
                    // A failed server call is logged with its path and treated as "no cancel
                    // pending".
                    result = await directServicesClient.GetAsync<DeviceOperationsResult>(subPath);
                }
                catch (Exception ex)
                {
                    Tracer.ErrorMsg("Exception getting device operation status. url={0}", ex, subPath);
                    return false;
                }

                if (IsDeviceOperationCancelPending(result))
                {
                    bool cancelRes;
                    // Needed sends CancelInstall to the device and reports success only if the
                    // device accepts. TooLate records why a cancel cannot happen and reports no
                    // cancel. Any other state, NotNeeded here, counts as cancelled without a
                    // device call.
                    if (cancelState == CancelState.Needed)
                    {
                        cancelRes = await CancelKickPullOperationOnDeviceAsync(dsDevice, printerOperationId, cancellationToken, cid);
                        if (!cancelRes)
                        {
                            // The rejection message is recorded in correlation data, which later
                            // PostResult calls receive.
                            correlationData.Upsert(CANCEL_RESULT_KEY, "Firmware upgrade cancel operation failed, request was rejected by the printer");
                        }
                    }
                    else if (cancelState == CancelState.TooLate)
                    {
                        correlationData.Upsert(CANCEL_RESULT_KEY, "Firmware upgrade cancel operation failed, cannot be canceled after installation has started");
                        cancelRes = false; // too late
                    }
                    else
                    {
                        cancelRes = true;
                    }

                    // Only a completed cancel returns true. Every other path either posts a
                    // heartbeat or does nothing, then returns false.
                    if(cancelRes)
                    {
                        return true;
                    }

                    // continue moving forward

                    //make sure we heart beat
                    var pingResult = new UpgradeResponse { Reason = UpgradeReason.InProgress };
                    // The heartbeat is a new InProgress response with no Details, separate from
                    // the job's own response object.
                    PostResult("wr.device.op.firmware_upgrade", correlationData, pingResult);
                }
            }
            catch (Exception ex)
            {
                // we should not fail the update job, best effort
                Tracer.ErrorMsg("Exception getting operation status.", ex);
            }

            // Reached when there is no pending cancel, when the cancel was rejected or too late,
            // or when an exception was caught.
            return false;
        }

        /// <summary>
        /// A cancel is pending when the top-level Result equals "CancelPending", or when
        /// ResultDetails has a CancelResult entry holding exactly one token whose string value is
        /// "CancelPending". A list with zero or several tokens counts as not pending.
        /// </summary>
        private static bool IsDeviceOperationCancelPending(DeviceOperationsResult result)
        {
            if (result == null)
            {
                return false;
            }
            if (result.Result == UpgradeReason.CancelPending.ToString())
            {
                return true;
            }
            if (result.ResultDetails != null && result.ResultDetails.ContainsKey(CANCEL_RESULT_KEY))
            {
                var res = result.ResultDetails[CANCEL_RESULT_KEY].ToList();
                if (res.Count == 1)
                {
                    return res[0]?.Value<string>() == UpgradeReason.CancelPending.ToString();
                }
            }

            return false;
        }
    }
}
