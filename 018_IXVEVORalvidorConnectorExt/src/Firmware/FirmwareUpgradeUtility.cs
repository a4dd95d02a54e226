/*
 * Prepares a printer for a firmware upgrade and restores its settings afterward. It reads and
 * writes named config items through the device work executor and keeps per-device values in the
 * device data source. Each device call is a one-item request built by CreateGetRequest or
 * CreateSetRequest, and the answer is found by matching that item name in the response's
 * ConfigItems. The enable methods read an item, treat missing or unsupported reasons as success,
 * store the original value if it is not already on, and then switch it on. The reset methods write
 * False back only when the stored value says False.
 */
namespace IXVEVO.Ralvidor.Connector.Ext.Firmware
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using IXVEVO.Ralvidor.Common.Api.Proxy;
    using IXVEVO.Ralvidor.Common.Diagnostic;
    using IXVEVO.Ralvidor.Common.Plugins;
    using IXVEVO.Ralvidor.Common.Utility;
    using IXVEVO.Ralvidor.Connector.Base;
    using IXVEVO.Ralvidor.Connector.Ext.DeviceComm;
    using IXVEVO.Ralvidor.Connector.Ext.Persist;
    using DeviceItemOperation = IXVEVO.Ralvidor.Common.Api.Proxy.DeviceItemOperation;
    
    /// <summary>
    /// Each public method takes a DeviceIdentifier. Its DeviceIdentity supplies ModelName and
    /// SerialNumber for data-source lookups and DeviceId for log lines. Log lines use
    /// null-conditional access, but the reset methods read DeviceIdentity directly, so a null
    /// identifier throws there.
    /// </summary>
    public class FirmwareUpgradeUtility : IFirmwareUpgradeUtility
    {
        /// <summary>
        /// Injected collaborators, checked for null in the constructor and never reassigned.
        /// deviceDS holds device records and stored setting values, deviceWorkExecutor carries
        /// config requests to the printer, and cloudProxyData supplies the upgrade timeout in
        /// hours.
        /// </summary>
        private readonly IDeviceDS deviceDS;
        private readonly IDeviceWorkExecutor deviceWorkExecutor;
        private readonly ICloudProxyData cloudProxyData;

        // ReSharper disable once InconsistentNaming
        private const string PORT_9100_ENABLED = "P9100Enabled";
        /// <summary>
        /// Config item names. Each one is sent in a request and then used to pick the matching
        /// entry out of the response. If no entry carries the name, the method falls through to the
        /// code after its loop.
        /// </summary>
        private const string REMOTE_FIRMWARE_UPGRADE = "RfuEnabled";
        private const string DEVICE_FIRMWARE_VERSION = "DeviceFirmwareVersion";
        private const string DEVICE_RECOVERY_MODE = "RebootMode";

        /// <summary>
        /// One tracer is shared by every instance; it is created once when the type is first used.
        /// </summary>
        private static readonly ITracer Tracer =
            InstrumentationFactory.CreateTracer("FirmwareUpgradeUtility" , typeof(FirmwareUpgradeUtility));

        /// <summary>
        /// Constructor for a Firmware Upgrade Utiltiy
        /// </summary>
        /// <param name="deviceDS">Access to device data source</param>
        /// <param name="deviceWorkExecutor">Device work</param>
        /// <param name="cloudProxyData">Cloud Proxy data</param>
        public FirmwareUpgradeUtility(IDeviceDS deviceDS ,IDeviceWorkExecutor deviceWorkExecutor ,ICloudProxyData cloudProxyData)
        {
            // A null collaborator fails here, at construction, rather than later inside an async
            // device call.
            Guard.ArgumentNotNull(deviceDS , "deviceDS");
            Guard.ArgumentNotNull(deviceWorkExecutor , "deviceWorkExecutor");
            Guard.ArgumentNotNull(cloudProxyData , "cloudProxyData");

            this.deviceDS = deviceDS;
            this.deviceWorkExecutor = deviceWorkExecutor;
            this.cloudProxyData = cloudProxyData;
        }

        /// <summary>
        /// Resets the settings back to the expected P9100Enabled state.
        /// </summary>
        /// <param name="deviceIdentifier">The device identifier.</param>
        /// <param name="cancelToken">A cancellation token.</param>
        public async Task<bool> ResetPrinterPort9100Async(DeviceIdentifier deviceIdentifier , CancellationToken cancelToken)
        {
            Tracer.DebugMsg("Entering FirmwareUpgradeUtility - ResetPrinterPort9100...");
            // The stored record is found by model name and serial number, not by DeviceId.
            var dsDevice = deviceDS.GetDevice(
                deviceIdentifier.DeviceIdentity.ModelName ,
                deviceIdentifier.DeviceIdentity.SerialNumber);
            // Only a stored value of False, ignoring case, triggers a write to the printer. A
            // missing record, a null value or any other value skips straight to returning true.
            if(dsDevice?.P9100Enabled != null
               && String.Equals(dsDevice.P9100Enabled , Boolean.FalseString , StringComparison.InvariantCultureIgnoreCase))
            {
                ////this will have made the device entry in the DB, but the printer itself is turned off, so reset it back to False
                var deviceRequest = CreateSetRequest(deviceIdentifier , PORT_9100_ENABLED , "False");
                // If the response has no P9100Enabled entry, nothing is stored and the method
                // still returns true.
                var response = await deviceWorkExecutor.PerformDeviceWorkAsync(deviceRequest , cancelToken);
                foreach(var r in response.ConfigItems)
                {
                    if(r.Name == PORT_9100_ENABLED)
                    {
                        // A null reason counts as failure too. Anything other than Applied returns
                        // false and leaves the stored record unchanged, so it still reads False
                        // and a later call sends the set again.
                        if(r.State?.Reason == null || r.State.Reason != DeviceResultReason.Applied.ToString())
                        {
                            Tracer.WarningMsg("Setting the P9100Enabled value back to its original value for device with ModelName: " +
                                deviceIdentifier.DeviceIdentity.ModelName +
                                " and IntrinsicId: " +
                                deviceIdentifier.DeviceIdentity.SerialNumber +
                                " failed with reason: " +
                                r?.State?.Reason);
                            return false;
                        }

                        // Once the printer applies False, the stored value becomes True and is
                        // upserted. The False check above then no longer matches, so a repeat call
                        // sends nothing.
                        dsDevice.P9100Enabled = Boolean.TrueString;
                        deviceDS.UpsertDevice(dsDevice);
                        break;
                    }
                }
            }

            Tracer.InfoMsg(
                $"Exiting FirmwareUpgradeUtility - ResetPrinterPort9100, deviceId={deviceIdentifier?.DeviceIdentity?.DeviceId}");
            // This method has no try/catch, so an exception from the lookup or the device call
            // reaches the caller instead of a false result.
            return true;
        }

        /// <summary>
        /// Sets the P9100Enabled flag on devices that have it turned off.
        /// </summary>
        /// <param name="deviceIdentifier">The device identifier.</param>
        /// <param name="cancelToken">A cancellation token.</param>
        /// <returns></returns>
        public async Task<DeviceResultReason> EnablePrinterPort9100Async(DeviceIdentifier deviceIdentifier , CancellationToken cancelToken)
        {
            Tracer.InfoMsg($"Enabling port 9100 for use during the upgrade, deviceId={deviceIdentifier?.DeviceIdentity?.DeviceId}");
            // The current setting is read first so that its original value can be stored before
            // anything is changed.
            var getRequest = CreateGetRequest(deviceIdentifier , PORT_9100_ENABLED);
            try
            {
                // Any exception in the read, store or set steps is caught below and reported as
                // DeviceGetFailed. A response with no P9100Enabled entry gets the same result.
                var result = await deviceWorkExecutor.PerformDeviceWorkAsync(getRequest , cancelToken);
                foreach(var r in result.ConfigItems)
                {
                    if(r.Name == PORT_9100_ENABLED)
                    {
                        // A null reason, NotSupportedByModel or NotSupported is reported as
                        // Success, with nothing stored and nothing changed on the printer.
                        if(r.State?.Reason == null || r.State.Reason == "NotSupportedByModel" || r.State.Reason == "NotSupported")
                        {
                            Tracer.InfoMsg(
                                $"Exiting EnablePrinterPort9100 - Port9100 is not supported on deviceId={deviceIdentifier?.DeviceIdentity?.DeviceId}");
                            return DeviceResultReason.Success;
                        }

                        // The reason is non-null by this point, so any read outcome other than
                        // Applied is returned as its enum value.
                        if(r.State?.Reason != null && r.State.Reason != DeviceResultReason.Applied.ToString())
                        {
                            Tracer.DebugMsg("Exiting EnablePrinterPort9100 - DeviceResultReason != Applied: " + r.State.Reason);
                            return r.State?.ReasonAsEnum() ?? DeviceResultReason.DeviceGetFailed;
                        }

                        var initialValue = r.Value as string;
                        // The value is compared with "True" ignoring case, and a null or
                        // non-string value counts as off. For example, "false" or "FALSE" goes on
                        // to be stored and switched on, while "true" skips straight to Success
                        // with no write.
                        if(!String.Equals(initialValue , Boolean.TrueString , StringComparison.InvariantCultureIgnoreCase))
                        {
                            // The original value is written to the data source before the set
                            // request. If that write fails, the method returns
                            // DeviceDBUpsertFailed and the printer is never touched.
                            var insertedValue = deviceDS.InsertP9100EnabledValue(deviceIdentifier , initialValue);
                            if(!insertedValue)
                            {
                                Tracer.DebugMsg("Exiting EnablePrinterPort9100 - Could not find inserted value: " + false);
                                return DeviceResultReason.DeviceDBUpsertFailed;
                            }

                            //this will have made the device entry in the DB, but the printer itself is turned off so turn it back on
                            var deviceRequest = CreateSetRequest(deviceIdentifier , PORT_9100_ENABLED , Boolean.TrueString);
                            // Only the P9100Enabled entry of the set response is checked. Any
                            // result other than Applied returns the device's reason, and a
                            // response with no matching entry still ends in Success.
                            var response = await deviceWorkExecutor.PerformDeviceWorkAsync(deviceRequest , cancelToken);
                            foreach(var res in response.ConfigItems)
                            {
                                if(res.Name == PORT_9100_ENABLED)
                                {
                                    if(res.State?.Reason == null || res.State.Reason != DeviceResultReason.Applied.ToString())
                                    {
                                        Tracer.WarningMsg("Setting the P9100Enabled value to true for device with ModelName: " +
                                            deviceIdentifier.DeviceIdentity.ModelName +
                                            " and IntrinsicId: " +
                                            deviceIdentifier.DeviceIdentity.SerialNumber +
                                            " failed with reason: " +
                                            res?.State?.Reason);
                                        return res.State.ReasonAsEnum();
                                    }

                                    break;
                                }
                            }
                        }

                        // This line is reached when the port was already True or was just set
                        // successfully.
                        Tracer.InfoMsg($"Exiting EnablePrinterPort9100, deviceId={deviceIdentifier?.DeviceIdentity?.DeviceId}, true");
                        return DeviceResultReason.Success;
                    }
                }
            }
            catch(Exception exception)
            {
                Tracer.ErrorMsg("Unexpected exception found in when trying to enable port 9100." , exception);
            }

            Tracer.DebugMsg($"Exiting EnablePrinterPort9100, deviceId={deviceIdentifier?.DeviceIdentity?.DeviceId}, false");
            return DeviceResultReason.DeviceGetFailed;
        }

        /// <summary>
        /// Determines and sets the printer Remote Firmware Upgrade status
        /// </summary>
        /// <param name="deviceIdentifier">The device identifier.</param>
        /// <param name="cancelToken">A cancellation token.</param>
        /// <returns></returns>
        public async Task<DeviceResultReason> EnableRFUAsync(DeviceIdentifier deviceIdentifier , CancellationToken cancelToken)
        {
            Tracer.InfoMsg($"Enabling remote firmware upgrade for upgrade deviceId={deviceIdentifier?.DeviceIdentity?.DeviceId}");
            // Follows the same read, store and set sequence as the port 9100 method. The fallback
            // result here is DeviceSetFailed instead of DeviceGetFailed.
            var getRequest = CreateGetRequest(deviceIdentifier , REMOTE_FIRMWARE_UPGRADE);
            try
            {
                var result = await deviceWorkExecutor.PerformDeviceWorkAsync(getRequest , cancelToken);
                foreach(var r in result.ConfigItems)
                {
                    if(r.Name == REMOTE_FIRMWARE_UPGRADE)
                    {
                        // A null reason, NotSupportedByModel or NotSupported is reported as
                        // Success with no change made.
                        if(r.State?.Reason == null || r.State.Reason == "NotSupportedByModel" || r.State.Reason == "NotSupported")
                        {
                            Tracer.InfoMsg(
                                $"Exiting EnableRFU - Remote Firmware Upgrade is not supported on deviceId={deviceIdentifier?.DeviceIdentity?.DeviceId}");
                            return DeviceResultReason.Success;
                        }

                        if(r.State?.Reason != null && r.State.Reason != DeviceResultReason.Applied.ToString())
                        {
                            Tracer.InfoMsg(
                                $"Exiting EnableRFU - DeviceResultReason != Applied+{r?.State?.Reason}, deviceId={deviceIdentifier?.DeviceIdentity?.DeviceId}");
                            // An unexpected read reason is returned as its enum value. The
                            // DeviceSetFailed fallback only applies if State is null.
                            return r.State?.ReasonAsEnum() ?? DeviceResultReason.DeviceSetFailed;
                        }

                        var rfuShouldBeTurnedOnAfterwards = r.Value as string;
                        // For example, a stored "False" or a null value leads to the original
                        // being recorded and RFU being switched on, while "TRUE" returns Success
                        // without any write.
                        if(!String.Equals(rfuShouldBeTurnedOnAfterwards , Boolean.TrueString , StringComparison.InvariantCultureIgnoreCase))
                        {
                            // The original RFU value is recorded before the printer is changed. A
                            // failed write returns DeviceDBUpsertFailed without sending the set
                            // request.
                            var success = deviceDS.InsertRFUEnabledValue(deviceIdentifier , rfuShouldBeTurnedOnAfterwards);
                            if(!success)
                            {
                                Tracer.InfoMsg($"Exiting EnableRFU - deviceId={deviceIdentifier?.DeviceIdentity?.DeviceId}, could not find inserted value: false");
                                return DeviceResultReason.DeviceDBUpsertFailed;
                            }

                            //this will have made the device entry in the DB, but the printer itself is turned off so turn it on
                            var deviceRequest = CreateSetRequest(deviceIdentifier , REMOTE_FIRMWARE_UPGRADE , Boolean.TrueString);
                            // Only the RfuEnabled entry of the set response is inspected. If it is
                            // missing, the method returns Success.
                            var response = await deviceWorkExecutor.PerformDeviceWorkAsync(deviceRequest , cancelToken);
                            foreach(var res in response.ConfigItems)
                            {
                                if(res.Name == REMOTE_FIRMWARE_UPGRADE)
                                {
                                    if(res.State?.Reason == null || res.State.Reason != DeviceResultReason.Applied.ToString())
                                    {
                                        Tracer.WarningMsg("Setting the EnableRFU value to true for device with ModelName: " +
                                            deviceIdentifier.DeviceIdentity.ModelName +
                                            " and IntrinsicId: " +
                                            deviceIdentifier.DeviceIdentity.SerialNumber +
                                            " and deviceId: " +
                                            deviceIdentifier?.DeviceIdentity?.DeviceId +
                                            " failed with reason: " +
                                            res?.State?.Reason);
                                        return res.State.ReasonAsEnum();
                                    }

                                    break;
                                }
                            }
                        }

                        Tracer.InfoMsg($"Exiting EnableRFU, deviceId={deviceIdentifier?.DeviceIdentity?.DeviceId}, : true");
                        return DeviceResultReason.Success;
                    }
                }
            }
            catch(Exception exception)
            {
                Tracer.ErrorMsg($"Unexpected exception found when trying to enable RFU, deviceId={deviceIdentifier?.DeviceIdentity?.DeviceId}" , exception);
            }

            Tracer.InfoMsg($"Exiting EnableRFU, deviceId={deviceIdentifier?.DeviceIdentity?.DeviceId}, : false");
            // This is reached on a caught exception or when the read response lacks an RfuEnabled
            // entry.
            return DeviceResultReason.DeviceSetFailed;
        }

        /// <summary>
        /// Resets the settings back to the expected Remote Firmware Upgrade state.
        /// </summary>
        /// <param name="deviceIdentifier">The device identifier.</param>
        /// <param name="cancelToken">A cancellation token.</param>
        public async Task<bool> ResetRFUAsync(DeviceIdentifier deviceIdentifier , CancellationToken cancelToken)
        {
            Tracer.DebugMsg("Entering FirmwareUpgradeUtility - ResetRFU...");
            var dsDevice = deviceDS.GetDevice(
                deviceIdentifier.DeviceIdentity.ModelName ,
                deviceIdentifier.DeviceIdentity.SerialNumber);
            // This mirrors the port 9100 reset. Only a stored RFUEnabled of False, ignoring case,
            // sends False to the printer.
            if(dsDevice?.RFUEnabled != null
               && String.Equals(dsDevice.RFUEnabled , Boolean.FalseString , StringComparison.InvariantCultureIgnoreCase))
            {
                //this will have made the device entry in the DB, but the printer itself is turned off, so reset it back to False
                var deviceRequest = CreateSetRequest(deviceIdentifier , REMOTE_FIRMWARE_UPGRADE , "False");
                var response = await deviceWorkExecutor.PerformDeviceWorkAsync(deviceRequest , cancelToken);
                foreach(var r in response.ConfigItems)
                {
                    if(r.Name == REMOTE_FIRMWARE_UPGRADE)
                    {
                        if(r.State?.Reason == null || r.State.Reason != DeviceResultReason.Applied.ToString())
                        {
                            Tracer.WarningMsg("Setting the Remote Firmware Upgrade value back to its original value for device with ModelName: " +
                                deviceIdentifier.DeviceIdentity.ModelName +
                                " and IntrinsicId: " +
                                deviceIdentifier.DeviceIdentity.SerialNumber +
                                " and deviceId: " +
                                deviceIdentifier.DeviceIdentity?.DeviceId +
                                " failed with reason: " +
                                r?.State?.Reason);
                            return false;
                        }

                        // After the printer applies False, the stored value flips to True, so the
                        // check above stops matching on later calls.
                        dsDevice.RFUEnabled = Boolean.TrueString;
                        deviceDS.UpsertDevice(dsDevice);
                        break;
                    }
                }
            }

            Tracer.InfoMsg($"Exiting FirmwareUpgradeUtility - ResetRFU for deviceId={deviceIdentifier?.DeviceIdentity?.DeviceId}");
            // This returns true when no reset was needed, when the response lacked the entry, or
            // when the reset was applied. Exceptions are not caught.
            return true;
        }

        /// <summary>
        ///     Set up the device for quicker identification for lost device scenarios.
        /// </summary>
        public bool SetupLostDevice(DeviceIdentifier deviceIdentifier)
        {
            Tracer.DebugMsg("Entering FirmwareUpgradeUtility - SetupLostDevice...");
            // This is a pass-through to the data source; its boolean is returned unchanged.
            var setUpSuccessful = deviceDS.SetupLostDevice(deviceIdentifier);
            Tracer.InfoMsg($"Exiting FirmwareUpgradeUtility - {nameof(this.SetupLostDevice)} for deviceId={deviceIdentifier?.DeviceIdentity?.DeviceId}");
            return setUpSuccessful;
        }

        /// <summary>
        /// Removes the device monitor.
        /// </summary>
        public bool RemoveDeviceMonitor(DeviceIdentifier deviceIdentifier)
        {
            Tracer.DebugMsg("Entering FirmwareUpgradeUtility - RemoveDeviceMonitor...");
            // This is a pass-through to the data source; its result is returned unchanged.
            var isDeviceMonitorRemoved = deviceDS.RemoveDeviceMonitor(deviceIdentifier);
            Tracer.InfoMsg($"Exiting FirmwareUpgradeUtility - RemovedDeviceMonitor for deviceId={deviceIdentifier?.DeviceIdentity?.DeviceId}");
            return isDeviceMonitorRemoved;
        }

        /// <summary>
        /// Gets the current firmware version installed on the device.
        /// 
        /// Note: this method will never throw an exception.
        /// </summary>
        /// <param name="deviceIdentifier">The device identifier.</param>
        /// <param name="cancelToken">A cancellation token.</param>
        public async Task<FirmwareVersionResult> RetrieveCurrentFirmwareVersionAsync(
            DeviceIdentifier deviceIdentifier , CancellationToken cancelToken)
        {
            Tracer.InfoMsg($"Retrieving the current firmware version, deviceId={deviceIdentifier?.DeviceIdentity?.DeviceId}");
            // These defaults are returned unchanged when the response has no DeviceFirmwareVersion
            // entry or an exception is caught: reason DeviceFWUpgradeFailed with an empty version.
            var reason = DeviceResultReason.DeviceFWUpgradeFailed;
            var result = new FirmwareVersionResult
            {
               Reason = reason,
                Version = ""
            };

            var getRequest = CreateGetRequest(deviceIdentifier , DEVICE_FIRMWARE_VERSION);
            try
            {
                var response = await deviceWorkExecutor.PerformDeviceWorkAsync(getRequest , cancelToken);
                foreach(var deviceResponse in response.ConfigItems)
                {
                    if(deviceResponse.Name == DEVICE_FIRMWARE_VERSION)
                    {
                        // A read that is not Applied reports the version as "Unknown" and keeps
                        // the device's reason. It falls back to DeviceFWUpgradeFailed when State
                        // is null.
                        if(deviceResponse.State?.Reason == null || deviceResponse.State.Reason != DeviceResultReason.Applied.ToString())
                        {
                            result.Version = "Unknown";
                            result.Reason = deviceResponse.State?.ReasonAsEnum() ?? reason;
                        }
                        else
                        {
                            // The value is taken with an as-cast, so a non-string value gives a
                            // null Version even though the reason is Success.
                            result.Version = deviceResponse.Value as string;
                            result.Reason = DeviceResultReason.Success;
                        }

                        break;
                    }
                }
            }
            catch(Exception exception)
            {
                Tracer.ErrorMsg(
                    $"Unexpected exception found when trying to retrieve current firmware version for deviceId={deviceIdentifier?.DeviceIdentity?.DeviceId}, Exiting FirmwareUpgradeUtility" ,
                    exception);
            }
            finally
            {
                // The finally block logs the outcome on every path, including after a caught
                // exception.
                Tracer.InfoMsg("Existing FirmwareUpgradeUtility - RetrieveCurrentFirmwareVersion for deviceId= {0} with reason={1} and version={2}" ,
                    null ,
                    deviceIdentifier?.DeviceIdentity?.DeviceId ,
                    result.Reason.ToString() ,
                    result.Version);
            }

            // Exceptions are logged and swallowed above, so callers always get a result object and
            // must check its Reason.
            return result;
        }

        /// <summary>
        /// Sets the device into recovery mode if the device is able to.
        /// The printer will then need to be manually put into recovery mode, if this is successful.
        /// </summary>
        /// <param name="deviceIdentifier">The device identifier.</param>
        /// <param name="cancelToken">A cancellation token.</param>
        public async Task<DeviceResultReason> EnableDeviceRecoveryModeAsync(DeviceIdentifier deviceIdentifier , CancellationToken cancelToken)
        {
            Tracer.InfoMsg($"Attempting to set deviceId={deviceIdentifier?.DeviceIdentity?.DeviceId} into recovery mode to do the firmware upgrade.");
            Tracer.DebugMsg("Entering FirmwareUpgradeUtility - EnableDeviceRecoveryMode...");

            // Reads RebootMode first. Unlike the port and RFU methods, the original value is never
            // stored, and nothing in this file restores it later.
            var getRequest = CreateGetRequest(deviceIdentifier , DEVICE_RECOVERY_MODE);
            try
            {
                var result = await deviceWorkExecutor.PerformDeviceWorkAsync(getRequest , cancelToken);
                foreach(var r in result.ConfigItems)
                {
                    if(r.Name == DEVICE_RECOVERY_MODE)
                    {
                        // The not-supported set here is NotSupportedByModel or
                        // NotSupportedByFirmware, together with a null reason. NotSupported is not
                        // in the set, so that reason is returned through the branch below.
                        if(r.State?.Reason == null || r.State.Reason == "NotSupportedByModel" || r.State.Reason == "NotSupportedByFirmware")
                        {
                            Tracer.InfoMsg(
                                $"Exiting EnableDeviceRecoveryMode - Device Recovery Mode is not supported on deviceId={deviceIdentifier?.DeviceIdentity?.DeviceId}");
                            return DeviceResultReason.Success;
                        }

                        if(r.State?.Reason != null && r.State.Reason != DeviceResultReason.Applied.ToString())
                        {
                            Tracer.InfoMsg(
                                $"Exiting EnableDeviceRecoveryMode - DeviceId={deviceIdentifier?.DeviceIdentity?.DeviceId}, DeviceResultReason != Applied: " +
                                r.State.Reason);
                            // An unexpected read reason is returned as its enum value, with
                            // PrinterSetFailed as the fallback if State is null.
                            return r.State?.ReasonAsEnum() ?? DeviceResultReason.PrinterSetFailed;
                        }

                        var initialValue = r.Value as string;
                        // A device already reporting "Recovery", ignoring case, returns Success
                        // immediately without the set or the wait.
                        if(!String.Equals(initialValue , "Recovery" , StringComparison.InvariantCultureIgnoreCase))
                        {
                            var request = CreateSetRequest(deviceIdentifier , DEVICE_RECOVERY_MODE , "Recovery");
                            var response = await deviceWorkExecutor.PerformDeviceWorkAsync(request , cancelToken);
                            foreach(var resp in response.ConfigItems)
                            {
                                if(resp.Name == DEVICE_RECOVERY_MODE)
                                {
                                    // Both Applied and AppliedRebootOnce count as success for this
                                    // set.
                                    if(SetRecoveryModeFailed(resp))
                                    {
                                        Tracer.WarningMsg("Setting the EnableDeviceRecoveryMode value to true for device with ModelName: " +
                                            deviceIdentifier.DeviceIdentity.ModelName +
                                            " and IntrinsicId: " +
                                            deviceIdentifier.DeviceIdentity.SerialNumber +
                                            "and deviceId: " +
                                            deviceIdentifier.DeviceIdentity?.DeviceId +
                                            " failed with reason: " +
                                            resp?.State?.Reason);
                                        if(resp.State != null)
                                        {
                                            return resp.State.ReasonAsEnum();
                                        }
                                    }

                                    break;
                                }
                            }

                            // The two-minute wait follows every set attempt that is not returned
                            // early. If the token is cancelled, Task.Delay throws, the catch below
                            // logs it, and the result is PrinterSetFailed.
                            await CreateDelayTask(TimeSpan.FromMinutes(2) , cancelToken);
                        }

                        Tracer.DebugMsg($"Exiting EnableDeviceRecoveryMode for deviceId={deviceIdentifier?.DeviceIdentity?.DeviceId}: true");
                        return DeviceResultReason.Success;
                    }
                }
            }
            catch(Exception exception)
            {
                Tracer.ErrorMsg(
                    $"Unexpected exception found when trying to enable device recovery mode, deviceId={deviceIdentifier?.DeviceIdentity?.DeviceId}." ,
                    exception);
            }

            Tracer.DebugMsg($"Exiting EnableDeviceRecoveryMode for deviceId={deviceIdentifier?.DeviceIdentity?.DeviceId}: " + false);
            // This is reached on a caught exception or when the read response has no RebootMode
            // entry.
            return DeviceResultReason.PrinterSetFailed;
        }

        /// <summary>
        /// Determines if the set of the Recovery Mode on the printer failed or not.
        /// </summary>
        /// <param name="response"> The response.</param>
        private static bool SetRecoveryModeFailed(ConfigItemResponse response)
        {
            // A null response, State or Reason counts as failed. Otherwise any reason other than
            // Applied or AppliedRebootOnce fails.
            return response?.State?.Reason == null || (response.State.Reason != DeviceResultReason.Applied.ToString()
                                                      && response.State.Reason != DeviceResultReason.AppliedRebootOnce.ToString());
        }

        /// <summary>
        /// Insert a device monitor record into the database to monitor a device reboot rejoin
        /// </summary>
        /// <param name="device">The device identifier</param>
        /// <param name="correlationData">Key value information identifying a job</param>
        /// <param name="monitorType">Type of monitor to insert</param>
        public bool InsertDeviceMonitor(DeviceIdentifier device, IDictionary<string, string> correlationData, WorkType monitorType)
        {
            // This is a retry loop of up to ten insert attempts, run back to back with no pause
            // between them.
            var isInsertSuccessful = false;
            var count = 0;
            Tracer.InfoMsg($"Monitoring firmwareupgrade, deviceId={device?.DeviceIdentity?.DeviceId}, timeout=" + cloudProxyData.FirmwareUpgradeTimeout);
            do
            {
                var upgradeTimeout = cloudProxyData.FirmwareUpgradeTimeout;
                // The timeout is read again on every attempt and treated as hours, alongside a
                // fixed 30-second span. For example, FirmwareUpgradeTimeout 2 passes
                // TimeSpan.FromHours(2).
                isInsertSuccessful = deviceDS.InsertRebootMonitor(device, correlationData, TimeSpan.FromSeconds(30), TimeSpan.FromHours(upgradeTimeout), monitorType);
                count++;
            } while (!isInsertSuccessful && count < 10);

            // For example, if the first three inserts return false and the fourth returns true,
            // count ends at 4 and true is returned. Ten straight failures return false.
            Tracer.InfoMsg($"Inserted Device Monitor for deviceId={device?.DeviceIdentity?.DeviceId} " + (isInsertSuccessful ? "successfully." : "failed."));

            return isInsertSuccessful;
        }

        /// <summary>
        /// Reset device Port 9100 and RFU config items to their original values, if needed.
        /// This is for when a FW upgrade and/or Kick Pull fails or has already completed,
        /// and there is nothing to monitor to try to reverse over.
        /// </summary>
        /// <param name="deviceIdentifier">The device Identifier.</param>
        /// <param name="cancelToken">A cancellation token.</param>
        public async Task ResetDeviceAsync(DeviceIdentifier deviceIdentifier, CancellationToken cancelToken)
        {
            Tracer.InfoMsg($"Resetting port 9100 for deviceId={deviceIdentifier?.DeviceIdentity?.DeviceId} if it was set.");
            // Both reset results are ignored. The port reset runs first, and because neither reset
            // catches exceptions, a throw from it means the RFU reset never runs.
            await ResetPrinterPort9100Async(deviceIdentifier, cancelToken);

            Tracer.InfoMsg($"Resetting remote firmware upgrade for deviceId={deviceIdentifier?.DeviceIdentity?.DeviceId} if it was set.");
            await ResetRFUAsync(deviceIdentifier, cancelToken);
        }

        /// <summary>
        /// Builds a request naming a single config item with a Get operation. Callers then look for
        /// that same name in the response.
        /// </summary>
        internal static DeviceRequest CreateGetRequest(DeviceIdentifier deviceIdentifier , string item)
        {
            return new DeviceRequest
            { 
                DeviceIdentifier = deviceIdentifier ,
                Operation = WorkType.GetStateConfig.ToString() ,
                ConfigItems =
                                    new List<ConfigItem>
                                    {
                                        new ConfigItem { Name = item , Operation = DeviceItemOperation.Get}
                                    }
            };
        }

        /// <summary>
        /// Has the same shape as the get request, with one Set item carrying the new value as a
        /// string. The request-level Operation string is the same in both, so only the item's
        /// operation tells them apart.
        /// </summary>
        internal static DeviceRequest CreateSetRequest(DeviceIdentifier deviceIdentifier , string item , string value)
        {
            return new DeviceRequest
            {
                DeviceIdentifier = deviceIdentifier ,
                Operation = WorkType.GetStateConfig.ToString() ,
                ConfigItems =
                    new List<ConfigItem>
                    {
                        new ConfigItem { Name = item , Operation = DeviceItemOperation.Set , Value = value }
                    }
            };
        }

        /// <summary>
        /// This is protected and virtual, so a subclass can replace the two-minute recovery wait.
        /// The base version honors cancellation by throwing, which EnableDeviceRecoveryModeAsync
        /// turns into PrinterSetFailed.
        /// </summary>
        protected virtual Task CreateDelayTask(TimeSpan delay , CancellationToken token)
        {
            return Task.Delay(delay , token);
        }
    }
}
