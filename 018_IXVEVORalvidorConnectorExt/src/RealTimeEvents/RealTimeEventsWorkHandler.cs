/*
 * Fetches real-time event details from devices. For each event in a subscription, it asks the
 * device through the work executor to retrieve that event by sequence number and category.
 * Successful results are collected and posted together as one polling result with fresh
 * correlation data. A static set of (device id, category) keys lets overlapping calls skip fetches
 * already in flight, and a static semaphore, sized from proxy configuration by the first instance,
 * is shared by every handler. Device addresses come from the device cache, and errors are logged
 * rather than rethrown.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Plugins;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;
using IXVEVO.Ralvidor.Connector.Ext.DeviceComm;
using IXVEVO.Ralvidor.Connector.Ext.Firmware;
using ConfigItem = IXVEVO.Ralvidor.Common.Api.Proxy.ConfigItem;
using Event = IXVEVO.Ralvidor.Common.Api.Proxy.Event;
using DeviceItemOperation = IXVEVO.Ralvidor.Common.Api.Proxy.DeviceItemOperation;

/* 
 * This class will handle a deviceSubscription work item, specifically for polling of device real time events.
 */
namespace IXVEVO.Ralvidor.Connector.Ext.RealTimeEvents
{
    /// <summary>
    /// This class will handle GetRealTimeEvents work item.
    /// </summary>
    public class RealTimeEventsWorkHandler : WorkHandler<DeviceSubscriptionDetails, DeviceResponse>
    {
        private static readonly ITracer tracer =
            InstrumentationFactory.CreateTracer("RealTimeEventsWorkHandler", typeof(RealTimeEventsWorkHandler));

        /// <summary>
        /// Shared by every handler instance and used as a set: a (device id, event category) key is
        /// present while some call is fetching that category from that device; the bool value is
        /// never read.
        /// </summary>
        private static volatile ConcurrentDictionary<Tuple<long, string>, bool> inProgressDeviceEventRequests =
            new ConcurrentDictionary<Tuple<long, string>, bool>();

        /// <summary>
        /// Created by the first constructed handler; volatile so the double-checked lock in the
        /// constructor reads a fully built instance.
        /// </summary>
        private static volatile SemaphoreSlim semaphore;
        private readonly IDeviceWorkExecutor deviceWorkExecutor;
        private readonly IDeviceCache deviceCache;
        private readonly ICloudProxyData cloudProxyData;

        /// <summary>
        /// Config item name and parameter keys sent to the device when retrieving an event.
        /// </summary>
        private const string RetrieveRealTimeEvent = "RetrieveRealTimeEvent";
        private const string SequenceNumber = "sequenceNumber";
        private const string InputValue = "inputValue";
        private const int MAX_REAL_TIME_EVENTS_PROCESSING_DEFAULT = 10;
        private static readonly object lockObj = new object();


        public RealTimeEventsWorkHandler(IWorkResultResponder responder, IDeviceWorkExecutor deviceWorkExecutor, ICloudProxyData cloudProxyData, IDeviceCache deviceCache)
            : base(responder)
        {
            this.deviceWorkExecutor = deviceWorkExecutor;
            this.cloudProxyData = cloudProxyData;
            this.deviceCache = deviceCache;
            // Double-checked lock: only the first instance sizes the semaphore, and later
            // instances never resize it even if the configured limit changes.
            if (semaphore == null)
            {
                lock (lockObj)
                {
                    if (semaphore == null)
                    {
                        // Initial and maximum counts are equal, so every slot starts free; a
                        // configured value of 0 or less makes the SemaphoreSlim constructor throw,
                        // failing construction.
                        semaphore = new SemaphoreSlim(MaxConcurrentRealTimeEventProcessess, MaxConcurrentRealTimeEventProcessess);
                    }
                }
            }
        }
        
        protected override async Task HandleAsync(IDictionary<string, string> correlationData, DeviceSubscriptionDetails request,
            CancellationToken cancelToken)
        {
            Guard.ArgumentNotNull(request, "request");

            // The lock wraps the static semaphore, so its Acquire and Release calls draw on a
            // count shared with every other handler.
            var semaphoreExecutor = new ConcurrentLock(semaphore);
            var validEvents = new List<ConfigItemResponse>();
            DeviceRequest deviceRequest = new DeviceRequest();
            DeviceResponse deviceResponse = new DeviceResponse();
            // Reset per event, so only the last event decides: if it was a duplicate and no
            // events were fetched, the method returns without posting.
            var hasNoEvents = false;
            try
            {
                foreach (var eventItem in request.Events)
                {
                    hasNoEvents = false;
                    var tuple = Tuple.Create(request.DeviceId, eventItem.EventCategory);
                    // Skips a category that another call is already fetching for this device; the
                    // skipped event is not retried by this call.
                    if (inProgressDeviceEventRequests.ContainsKey(tuple))
                    {
                        tracer.InfoMsg("Event already being processed for eventCategory=" + eventItem.EventCategory +
                                       " and deviceId="+ request.DeviceId+", skipping for sequence number = "+eventItem.SequenceNumber);
                        hasNoEvents = true;
                        continue;
                    }
                    // Added before the inner try so that its finally removes the key even when
                    // building the request or waiting on the lock throws.
                    inProgressDeviceEventRequests.TryAdd(tuple, true);

                    try
                    {
                        deviceRequest = BuildDeviceRequest(eventItem, request.DeviceId);
                        await semaphoreExecutor.AcquireAsync(cancelToken);
                        // A device missing from the cache yields a request with no identifier,
                        // which fails this check; the continue still runs the finally, freeing the
                        // key and the lock.
                        if (HasEmptyAddressing(deviceRequest))
                        {
                            tracer.ErrorMsg("Failed to query device for sequence number="+eventItem.SequenceNumber + ", eventCategory=" +
                                            eventItem.EventCategory + " and deviceId="+ request.DeviceId);
                            continue;
                        }

                        deviceResponse = await deviceWorkExecutor.PerformDeviceWorkAsync(deviceRequest,
                            cancelToken);

                        // The result is compared as a string against the enum name. Only the first
                        // config item of a success is kept; an empty item list makes First throw,
                        // and the outer catch then logs it, abandoning the remaining events and
                        // the post.
                        if (deviceResponse.State.Result == DeviceResultStatus.Success.ToString())
                        {
                            validEvents.Add(deviceResponse.ConfigItems.First());
                            tracer.InfoMsg("Successfully retrieved real time event for sequence number="+eventItem.SequenceNumber + ", eventCategory=" +
                                           eventItem.EventCategory + " and deviceId="+ request.DeviceId);
                        }
                        else
                        {
                            tracer.ErrorMsg("Failed to get response from device for sequence number="+eventItem.SequenceNumber + ", eventCategory=" +
                                            eventItem.EventCategory + " and deviceId="+ request.DeviceId);
                        }
                    }
                    finally
                    {
                        // Runs for every event that passed the in-progress check, so the key is
                        // removed even on failure and a later call can fetch that category again.
                        inProgressDeviceEventRequests.TryRemove(tuple, out bool _);
                        semaphoreExecutor.Release();
                        tracer.DebugMsg("Device event processed and released semaphor lock for sequence number="+ eventItem.SequenceNumber + ", eventCategory=" +
                                        eventItem.EventCategory + " and deviceId="+ request.DeviceId );
                    }
                }
                // For events [A failed, B duplicate] the method returns here without logging; for
                // [B duplicate, A failed] it reaches the else branch and logs that nothing was
                // found. A success anywhere still posts.
                if (hasNoEvents && !validEvents.Any())
                {
                    return;
                }
                if (validEvents.Any())
                {
                    // This object is the response from the most recent device call, or the initial
                    // empty one if none ran; its items and state are replaced so one success
                    // result carries every collected event.
                    deviceResponse.ConfigItems = validEvents;
                    deviceResponse.State = new State()
                    {
                        Result = DeviceResultStatus.Success.ToString(),
                        Reason = DeviceResultReason.None.ToString()
                    };
                    var deviceId = string.Empty;
                    // The id comes from the last request built, so if that event's device was not
                    // in the cache it stays empty even when earlier events succeeded.
                    if (deviceRequest.DeviceIdentifier?.DeviceIdentity != null &&
                        deviceRequest.DeviceIdentifier.DeviceIdentity.DeviceId != null)
                    {
                        deviceId = deviceRequest.DeviceIdentifier.DeviceIdentity.DeviceId.ToString();
                    }
                    tracer.InfoMsg("PostResult for device=" + deviceId + " with DeviceResultCode=" +
                                   deviceResponse.State.Result +
                                   " DeviceResultReason=" + deviceResponse.State.Reason);
                    var correlationId = Guid.NewGuid();
                    // Replaces the caller's correlation data: the post is tagged as a listener
                    // polling result of the RealTimeEvents template, with work item id -1 and a
                    // new correlation id each time.
                    correlationData = new Dictionary<string, string>()
                    {
                        { Constants.CorrelationIdConstantKey.WorkItemId, "-1" },
                        { Constants.CorrelationIdConstantKey.DeviceId, deviceId },
                        { Constants.CorrelationIdConstantKey.BuiltInTemplateName, "RealTimeEvents" },
                        { Constants.CorrelationIdConstantKey.JobType, Constants.WorkItemTypes.Polling },
                        { Constants.CorrelationIdConstantKey.IsListener, "true" },
                        { Constants.CorrelationIdConstantKey.CorrelationId, correlationId.ToString() }
                    };
                    // Posts the copy returned by CreateIPAddressSuppressedResponse, given the
                    // proxy's IPAddressIsNotExposed setting.
                    PostResult(correlationData, deviceResponse.CreateIPAddressSuppressedResponse(cloudProxyData.IPAddressIsNotExposed));
                    tracer.DebugMsg("Finish Post from RealTimeEventsWorkHandler!");
                }
                else
                {
                    tracer.DebugMsg("No valid events found to be Posted to JAM from RealTimeEventsWorkHandler for deviceId=" +request.DeviceId );
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, including any raised on cancellation, so
                // the task completes normally; an AggregateException is unpacked so each non-null
                // inner message is logged.
                if (ex is AggregateException)
                {
                    var aggregateEx = ex as AggregateException;
                    foreach (var innerException in aggregateEx.InnerExceptions)
                    {
                        if (innerException != null)
                        {
                            tracer.ErrorMsg($"Error in RealTimeEventsWorkHandler {innerException.Message}");
                        }
                    }
                }
                else
                {
                    tracer.ErrorMsg($"Error in RealTimeEventsWorkHandler {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Build device request for the given device and pass the eventCategory to get event details
        /// </summary>
        /// <param name="eventItem"></param>
        /// <param name="deviceId"></param>
        private DeviceRequest BuildDeviceRequest(Event eventItem, long deviceId)
        {
            var deviceRequest = new DeviceRequest();
            // Looks the device up by id in the cache; with several matches the first wins, and
            // with none the returned request has no identifier or config items.
            var device = deviceCache.GetDevices().FirstOrDefault(x=> x.DeviceIdentity.DeviceId == deviceId);
            if (device != null)
            {
                deviceRequest.DeviceIdentifier = device.ToDeviceIdentifier();
                deviceRequest.ConfigItems = new List<ConfigItem>()
                {
                    BuildGetEventDetailsConfigItems(eventItem.SequenceNumber, eventItem.EventCategory)
                };
            }
            else
            {
                tracer.WarningMsg("Could not find the device in cache from given device id=" + deviceId);
            }
            return deviceRequest;
        }

        private static ConfigItem BuildGetEventDetailsConfigItems(int sequenceNumber, string eventCategory)
        {
            var item = new ConfigItem()
            {
                Name = RetrieveRealTimeEvent,
                Operation = DeviceItemOperation.Get,
            };

            var parameters = new Dictionary<string, string>()
            {
                { SequenceNumber, sequenceNumber.ToString(CultureInfo.CurrentCulture) },
                { InputValue, eventCategory }
            };
            item.AddParameters(parameters);
            return item;
        }

        public override WorkType WorkType => WorkType.RealTimeEventNotification;
       
        private int MaxConcurrentRealTimeEventProcessess
        {
            get
            {
                // Parsed on each read: "4" gives 4, while null, "" or "abc" fall back to 10. In
                // practice it is read only when the first handler creates the semaphore.
                if (int.TryParse(cloudProxyData.RealTimeEventsMaxConcurrent, out int maxConcurrent))
                {
                    return maxConcurrent;
                }
                return MAX_REAL_TIME_EVENTS_PROCESSING_DEFAULT;
            }
        }

        /// <summary>
        /// Check if the request has no host name or address for the device.
        /// </summary>
        /// <param name="request"></param>
        private static bool HasEmptyAddressing(DeviceRequest request)
        {
            // Each address field is checked only for null; a cached device that has just an IPv6
            // address, for example, returns false.
            if (request?.DeviceIdentifier?.Addressing == null ||
                (request.DeviceIdentifier.Addressing.HostName == null &&
                 request.DeviceIdentifier.Addressing.IPv6Address == null &&
                 request.DeviceIdentifier.Addressing.IPAddress == null))
            {
                return true;
            }

            return false;
        }
    }

}
