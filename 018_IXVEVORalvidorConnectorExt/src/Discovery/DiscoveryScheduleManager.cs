using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;
using IXVEVO.Ralvidor.Connector.Ext.Persist;
using IXVEVO.Ralvidor.Connector.Ext.Web;

namespace IXVEVO.Ralvidor.Connector.Ext.Discovery
{
    /// <summary>
    /// Persists discovery schedules, starts their runs, and records the found-device count and
    /// elapsed time that come back through the discovery callback.
    /// </summary>
    public class DiscoveryScheduleManager : IDiscoveryScheduleManager
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(DiscoveryScheduleManager));

        /// <summary>
        /// Shared across instances so that callbacks from concurrent runs serialize their
        /// read-modify-write of schedule info.
        /// </summary>
        public static readonly object DbUpdateLock = new object();

        private readonly IScheduledDiscoveryDS scheduledDiscoveryDS;
        private readonly IDiscoveryManager discoveryManager;

        public const string ScheduleIdKey = "ScheduleID";
        private readonly ICloudProxyData cloudProxyData;
        private readonly IWorkResultResponder responder;
        private readonly IDeviceDS deviceDS;

        public DiscoveryScheduleManager(IDiscoveryManager discoveryManager, IScheduledDiscoveryDS scheduledDiscoveryDS,
                    ICloudProxyData cloudProxyData, IWorkResultResponder responder, IDeviceDS deviceDS)
        {
            Guard.ArgumentNotNull(scheduledDiscoveryDS, nameof(scheduledDiscoveryDS));
            Guard.ArgumentNotNull(discoveryManager, nameof(discoveryManager));
            Guard.ArgumentNotNull(cloudProxyData, nameof(cloudProxyData));
            Guard.ArgumentNotNull(responder, nameof(responder));
            Guard.ArgumentNotNull(deviceDS, nameof(deviceDS));

            this.scheduledDiscoveryDS = scheduledDiscoveryDS;
            this.discoveryManager = discoveryManager;
            this.cloudProxyData = cloudProxyData;
            this.responder = responder;
            this.deviceDS = deviceDS;
        }

        /// <summary>
        /// Returns null on a store error rather than throwing, so callers must handle null as well
        /// as an empty result.
        /// </summary>
        public IEnumerable<ScheduledDiscovery> GetSchedules()
        {
            try
            {
                return scheduledDiscoveryDS.RetrieveDiscoveries();
            }
            catch (Exception ex)
            {
                Tracer.DebugMsg("Caught exception in GetSchedules", ex);
            }

            return null;
        }

        public bool DeleteSchedule(int scheduleId)
        {
            try
            {
                return scheduledDiscoveryDS.Delete(scheduleId);
            }
            catch (Exception ex)
            {
                Tracer.DebugMsg("Caught exception in DeleteSchedule", ex);
            }

            return false;
        }

        /// <summary>
        /// Returns null if creating the schedule fails. If only the NextRun update fails, it still
        /// returns the created schedule.
        /// </summary>
        public ScheduledDiscovery CreateSchedule(DeviceDiscoverySettings deviceDiscoverySettings)
        {
            Guard.ArgumentNotNull(deviceDiscoverySettings, "settings");

            ScheduledDiscovery scheduledDiscovery = null;
            try
            {
                scheduledDiscovery = scheduledDiscoveryDS.Create(deviceDiscoverySettings);
                // set the scheduledDiscovery to run immediately
                scheduledDiscovery.Info.NextRun = DateTime.Now;
                this.scheduledDiscoveryDS.UpdateInfo(scheduledDiscovery.ScheduleId, scheduledDiscovery.Info);
            }
            catch (Exception ex)
            {
                Tracer.DebugMsg("Caught exception in CreateSchedule", ex);
            }

            return scheduledDiscovery;
        }

        /// <summary>
        /// Info is saved before the scan starts, so if the start throws, the schedule has already
        /// moved to its next slot.
        /// </summary>
        public void StartScheduledDiscoveryAndUpdate(ScheduledDiscovery scheduledDiscovery)
        {
            Guard.ArgumentNotNull(scheduledDiscovery, nameof(scheduledDiscovery));

            var updatedInfo = scheduledDiscovery.Info;
            var settings = scheduledDiscovery.Settings;

            // Clears the previous run's totals, because callbacks add to DeviceFound and set
            // ElapsedTime from the saved info.
            updatedInfo.DeviceFound = 0;
            updatedInfo.ElapsedTime = null;

            if (updatedInfo.LastRun == null || updatedInfo.NextRun == null)
            {
                // we've just added a new schedule. Start it ASAP
                updatedInfo.LastRun = DateTime.Now;
            }
            else
            {
                // LastRun takes the planned start instead of now, so ElapsedTime measures from the
                // scheduled time.
                updatedInfo.LastRun = updatedInfo.NextRun;
            }

            // Measured from now rather than the planned time. A run that starts late pushes later
            // runs back, and missed slots are never run to catch up.
            updatedInfo.NextRun = CalculateNextRunTime(DateTime.Now, settings.Recurrence);
            scheduledDiscoveryDS.UpdateInfo(scheduledDiscovery.ScheduleId, updatedInfo);

            var discoveryRequest = discoveryManager.InitializeLocalDiscoveryRequest();
            if (settings.DiscoveryType == DiscoveryType.Specified)
            {
                // In list mode, stale devices are deleted before the scan starts, based on the
                // validated ranges.
                discoveryRequest.Ranges = DiscoverySettingsValidator.ValidateIPRanges(settings.AddressRanges);
                if (cloudProxyData.IsDeviceListUriMode)
                {
                    DeleteExistingDevicesNotInList(discoveryRequest.Ranges);
                }
            }

            IDictionary<string, string> correlationData = new Dictionary<string, string>();
            correlationData.Add(ScheduleIdKey, scheduledDiscovery.ScheduleId.ToString(CultureInfo.InvariantCulture));

            discoveryManager.StartScheduled(correlationData, discoveryRequest, SafeScheduleDiscoveryCallback);
        }

        /// <summary>
        /// Returns null for one-off or unrecognized recurrence, meaning no further run. AddMonths
        /// clamps to the end of the month, so a run on Jan 31 gives Feb 28 or Feb 29.
        /// </summary>
        internal static DateTime? CalculateNextRunTime(DateTime lastRun, DiscoveryRecurrence recurrence)
        {
            switch (recurrence)
            {
                case DiscoveryRecurrence.Unknown:
                case DiscoveryRecurrence.Once:
                    return null;
                case DiscoveryRecurrence.FiveMinutes:
                    return lastRun.AddMinutes(5);
                case DiscoveryRecurrence.EveryTwelveHours:
                    return lastRun.AddHours(12);
                case DiscoveryRecurrence.Daily:
                    return lastRun.AddDays(1);
                case DiscoveryRecurrence.EveryThreeDays:
                    return lastRun.AddDays(3);
                case DiscoveryRecurrence.Weekly:
                    return lastRun.AddDays(7);
                case DiscoveryRecurrence.Monthly:
                    return lastRun.AddMonths(1);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Runs on the discovery side, so every exception is logged and swallowed here rather than
        /// escaping back into the scan.
        /// </summary>
        internal void SafeScheduleDiscoveryCallback(IDictionary<string, string> correlationData,
                                                DiscoveryResponse discoveryResponse)
        {
            try
            {
                ScheduleDiscoveryCallback(correlationData, discoveryResponse);
            }
            catch (Exception ex)
            {
                Tracer.ErrorMsg("Exception in ScheduleDiscoveryCallback", ex);
            }
        }

        private void ScheduleDiscoveryCallback(IDictionary<string, string> correlationData,
            DiscoveryResponse discoveryResponse)
        {
            Guard.ArgumentNotNull(correlationData, nameof(correlationData));
            Guard.ArgumentNotNull(discoveryResponse, nameof(discoveryResponse));

            Tracer.DebugMsg("ScheduleDiscoveryCallback: status={0}, percent={1}", null, discoveryResponse.Status, discoveryResponse.PercentComplete);

            if (correlationData.Keys.Contains(ScheduleIdKey))
            {
                int scheduleId;
                string scheduleIdString = correlationData[ScheduleIdKey];
                if (int.TryParse(scheduleIdString, out scheduleId))
                {
                    lock (DbUpdateLock)
                    {
                        // The schedule is re-read under the lock so that each batch adds to the
                        // latest stored count instead of a stale copy.
                        var scheduledDiscovery =
                            scheduledDiscoveryDS.RetrieveDiscoveries().FirstOrDefault(d => d.ScheduleId == scheduleId);
                        if (scheduledDiscovery != null)
                        {
                            // Cumulative count: two batches of 3 and 4 devices give DeviceFound =
                            // 7.
                            if (discoveryResponse.Devices != null &&
                                discoveryResponse.StatusAsEnum() == DiscoveryResponseStatus.Active)
                            {
                                scheduledDiscovery.Info.DeviceFound += discoveryResponse.Devices.Count();
                                Tracer.DebugMsg("ScheduleDiscoveryCallback update count: scheduleId={0}, count={1}", null, scheduleId, discoveryResponse.Devices.Count());
                                scheduledDiscoveryDS.UpdateInfo(scheduleId, scheduledDiscovery.Info);
                            }

                            // Both conditions are needed, because Active batches never reach 100
                            // and Failed responses report 0.
                            if (discoveryResponse.PercentComplete == 100 &&
                                discoveryResponse.StatusAsEnum() == DiscoveryResponseStatus.Done)
                            {
                                // If LastRun is missing, this falls back to now, giving an elapsed
                                // time of roughly zero instead of throwing.
                                scheduledDiscovery.Info.ElapsedTime = DateTime.Now - (scheduledDiscovery.Info.LastRun ?? DateTime.Now);
                                Tracer.DebugMsg("ScheduleDiscoveryCallback update elapsed: scheduleId={0}, elapsed={1}", null, scheduleId, scheduledDiscovery.Info.ElapsedTime);
                                scheduledDiscoveryDS.UpdateInfo(scheduleId, scheduledDiscovery.Info);
                            }
                        }
                        else
                        {
                            Tracer.WarningMsg("ScheduleDiscoveryCallback Missing ScheduleId: scheduleId={0}", null, scheduleId);
                        }
                    }
                }
                else
                {
                    Tracer.ErrorMsg("ScheduleDiscoveryCallback Error parsing {0} to int: scheduleId={1}", null, ScheduleIdKey, scheduleIdString);
                }

                return;
            }

            Tracer.ErrorMsg("ScheduleDiscoveryCallback Missing {0} in discovery correlation data", null, ScheduleIdKey);
        }

        /// <summary>
        /// Only StartIP of each range is compared, so this assumes list mode gives single-address
        /// ranges. A device is kept if either its IPv4 or its IPv6 address is listed.
        /// </summary>
        internal void DeleteExistingDevicesNotInList(IEnumerable<DiscoveryRange> fileAddresses)
        {
            var deviceIdsToDelete = new List<long>();
            List<string> addresses = fileAddresses.Select(range => range.StartIP).ToList();

            // Retrieve all devices in the local DB and delete any devices that do not belong to the list
            var devices = deviceDS.RetrieveDevices();
            if (devices != null)
            {
                foreach (var device in devices)
                {
                    // A device with no addressing fails both tests and is marked for deletion.
                    if ((device.Addressing?.IPAddress == null || !addresses.Contains(device.Addressing.IPAddress))
                        && (device.Addressing?.IPv6Address == null || !addresses.Contains(device.Addressing.IPv6Address)))
                    {
                        if (device.DeviceIdentity?.DeviceId != null)
                        {
                            Tracer.InfoMsg("Removing device from JAM: address={0}, deviceId={1}", null, device.Addressing?.Address, device.DeviceIdentity.DeviceId.Value);
                            deviceIdsToDelete.Add(device.DeviceIdentity.DeviceId.Value);
                        }
                        else
                        {
                            Tracer.ErrorMsg("Device to remove from JAM does not have a deviceId: address={0}", null, device.Addressing?.Address);
                        }
                    }
                }
            }

            // All deletions are posted as one work result, and nothing is posted when the list is
            // empty.
            if (deviceIdsToDelete.Count > 0)
            {
                Tracer.InfoMsg("Number of devices to be deleted in JAM: " + deviceIdsToDelete.Count);
                var deleteDeviceResponse = new DeleteDeviceResponse
                {
                    DeviceIdsToDelete = deviceIdsToDelete
                };
                responder.PostResult(new WorkResult(WorkType.DeleteFleetDevice)
                {
                    Response = deleteDeviceResponse
                });
            }
            else
            {
                Tracer.InfoMsg("Number of devices to be deleted in JAM: 0");
            }
        }
    }
}
