/*
 * Reconciles a polled device's real-time event subscriptions with the JAMc host derived from the
 * device's addressing. ProcessPollingWorkAsync fetches the device and reads its current
 * subscriptions through a device request. The static helpers then split those subscriptions per
 * category into ones to keep, stale ones to delete and categories still to subscribe. The
 * processor deletes and creates subscriptions on the device, posts the kept and created ones to a
 * proxy API, and reports the latest device response. One request object is reused across the
 * submits with its ConfigItems swapped, and a status/result pair set along each path is traced in
 * the finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.Caching;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Ext.DeviceAnnouncementListener;
using IXVEVO.Ralvidor.Connector.Ext.Persist;
using IXVEVO.Ralvidor.Connector.Ext.RealTimeEvents;
using IXVEVO.Ralvidor.Connector.Base;
using Newtonsoft.Json;

namespace IXVEVO.Ralvidor.Connector.Ext.Poller
{
    /// <summary>
    /// Polling work processor that accepts only one work type, checked in CanHandle, and turns it
    /// into a read, delete, create and publish cycle for event subscriptions.
    /// </summary>
    public class RealTimeEventingPollingWorkProcessor : IPollingWorkProcessor
    {
        #region Fields and Constants

        private static readonly ITracer Tracer =
            InstrumentationFactory.CreateTracer(nameof(RealTimeEventingPollingWorkProcessor),
                typeof(RealTimeEventingPollingWorkProcessor));
        private readonly IPollingWorkProcessorUtility pollingWorkProcessorUtility;
        private readonly IDeviceAnnouncementUtility deviceUtility;
        /// <summary>
        /// Used only to post the collected subscription details to the proxy endpoint below.
        /// </summary>
        private readonly IRalvidorJsonClient ralvidorJsonClient;
        /// <summary>
        /// Relative path given to the JSON client's PostAsync together with a
        /// SubscriptionDetailsRequest.
        /// </summary>
        private const string proxyApiUrlUpdateDeviceSubscription = "/ProxyAPI/v1/subscriptiondetails";

        /// <summary>
        /// Config item name used three ways: picking categories out of the work item, reading the
        /// device's subscription list, and creating new subscriptions.
        /// </summary>
        private const string RealTimeEventSubscription = "RealTimeEventSubscription";
        private const string CallbackUri = "callbackUri";
        private const string EventCategory = "eventCategory";
        private const string AuthenticationMethod = "authenticationMethod";
        private const string ConnectionTimeout = "connectionTimeout";
        private const string RequestTimeout = "requestTimeout";
        /// <summary>
        /// Config item name whose Value carries a JSON array of subscription IDs to remove from the
        /// device.
        /// </summary>
        private const string DeleteSubscription = "DeleteSubscription";
        private const string JamcCallbackUrlTemplate = "jamc/api/eventsink";
        private const string JamcCallbackUrlFormat = "{0}://{1}:12351/{2}";
        private const string Token = "token";
        private const string MaximumConsecutiveRetries = "maximumConsecutiveRetries";
        private const string RetryInterval = "retryInterval";
        /// <summary>
        /// Sent as both connectionTimeout and requestTimeout in the subscription parameters.
        /// </summary>
        private const string TimeOut = "200";
        private const string Retry = "4";
        /// <summary>
        /// Combined with the device ID as "JAMSubscription:" + id, so device 42 gives
        /// "JAMSubscription:42" and a null ID gives "JAMSubscription:".
        /// </summary>
        private const string TokenPrefix = "JAMSubscription";
        private const string RetryIntervalPeriod = "60";
        private const string AuthenticationMethodType = "None";
        #endregion

        /// <summary>
        /// Guard calls reject any null dependency before the fields are assigned.
        /// </summary>
        public RealTimeEventingPollingWorkProcessor(IPollingWorkProcessorUtility pollingWorkProcessorUtility,
            IDeviceAnnouncementUtility deviceUtility, IRalvidorJsonClient ralvidorJsonClient)
        {
            Guard.ArgumentNotNull(pollingWorkProcessorUtility, nameof(pollingWorkProcessorUtility));
            Guard.ArgumentNotNull(deviceUtility, nameof(deviceUtility));
            Guard.ArgumentNotNull(ralvidorJsonClient, nameof(ralvidorJsonClient));

            this.pollingWorkProcessorUtility = pollingWorkProcessorUtility;
            this.deviceUtility = deviceUtility;
            this.ralvidorJsonClient = ralvidorJsonClient;
        }

        /// <summary>
        /// Runs the whole reconciliation for one overdue work item; early returns before the try
        /// skip the finally block, so ProcessDeviceResponse is not called on those paths.
        /// </summary>
        public virtual async Task ProcessPollingWorkAsync(OverdueDevicePollingWork overdueWork,
            CancellationToken cancelToken)
        {
            Guard.ArgumentNotNull(overdueWork, "item");

            // Entry messages.
            Tracer.InfoMsg(
                "Process polling workitem device={0} devicePollingWorkId={1}",
                overdueWork.DeviceId, overdueWork.DevicePollingWorkId);

            var correlationData = overdueWork.CorrelationData;
            // These two values are overwritten by the exit branches and only read by the trace in
            // the finally block; paths that never set the result leave it null.
            string subscriptionReconciliationStatus = "SubscriptionRetrieval";
            string subscriptionReconciliationResult = null;

            // Make Get, and if successful, process response.
            DSDeviceResponseResult dsDeviceResponseResult =
                await this.pollingWorkProcessorUtility.GetDeviceAsync(
                    overdueWork, cancelToken);
            // No device means nothing to reconcile and nothing is reported.
            if (dsDeviceResponseResult?.DSDevice == null)
            {
                return;
            }
            // A failed or canceled GET is reported with its own internal response instead of a
            // subscription response.
            if (dsDeviceResponseResult.IsFailedOrCanceledDeviceResponse())
            {
                await this.pollingWorkProcessorUtility.ProcessDeviceResponse(
                    overdueWork,
                    dsDeviceResponseResult.InternalDeviceResponse.Response);
                return;
            }

            var dsDevice = dsDeviceResponseResult.DSDevice;

            // ToList copies the current items before ConfigItems is replaced below, so this
            // deferred query still yields every category name other than the subscription item
            // when it is enumerated later.
            var categories = overdueWork.ConfigItems.ToList().Where(x => x.Name != RealTimeEventSubscription).Select(x => x.Name);

            // Since we are going to use the ConfigItems to store the subscription info, we need to     remove it and add it back in after we are done, else the info would get set in the device    table as ConfigItems
            var configItem = overdueWork.ConfigItems.ToList().FirstOrDefault(x => x.Name == RealTimeEventSubscription);
            // If the work item had no subscription item, this list holds a single null entry.
            overdueWork.ConfigItems = new List<ConfigItem>() { configItem };

            // The request built here is reused for the delete and create submits; only its
            // ConfigItems are replaced each time.
            PollingDeviceRequest request = this.pollingWorkProcessorUtility.CreateDeviceRequest(
                overdueWork, dsDevice);

            DeviceResponse response = await this.pollingWorkProcessorUtility.SubmitAsync(
                request, dsDevice, overdueWork.CorrelationData, cancelToken);
            // A null submit result returns before the try, so the finally block does not run.
            if (response == null)
            {
                return;
            }
            try
            {
                var subscriptionsOnDevice = response?.ConfigItems?
                    .FirstOrDefault(x => x.Name == RealTimeEventSubscription);
                // A missing item or any result other than "Success" (case-insensitive) ends
                // processing here.
                if (subscriptionsOnDevice == null || !string.Equals(subscriptionsOnDevice.State.Result, "Success",
                        StringComparison.OrdinalIgnoreCase))
                {
                    // Trace and terminate processing expected responses on the error.
                    Tracer.WarningMsg(
                        "Error retrieving Subscriptions. Result={2} Reason={3} for device={0} devicePollingWorkId={1}",
                        overdueWork.DeviceId, overdueWork.DevicePollingWorkId,
                        subscriptionsOnDevice?.State?.Result, subscriptionsOnDevice?.State?.Reason);
                    subscriptionReconciliationStatus =
                        subscriptionsOnDevice?.State.Reason ?? "SubscriptionRetrievalFailed";
                    // A device reason of "NotSupported" counts as a successful reconciliation; any
                    // other reason, or none (status "SubscriptionRetrievalFailed"), gives
                    // "Failed".
                    subscriptionReconciliationResult =
                        string.Equals(subscriptionReconciliationStatus, "NotSupported",
                            StringComparison.OrdinalIgnoreCase)
                            ? "Success"
                            : "Failed";
                    // Returning inside the try still runs the trace and ProcessDeviceResponse
                    // in the finally block below the catch blocks.
                    return;
                }

                // Leaves the result unset, so the final trace shows only the status.
                if (subscriptionsOnDevice.Value == null)
                {
                    Tracer.WarningMsg(
                        "Subscription value is nullfor device={0} devicePollingWorkId={1}",
                        overdueWork.DeviceId, overdueWork.DevicePollingWorkId);
                    subscriptionReconciliationStatus = "NullSubscriptions";
                    return;
                }
                // A value beginning with "<" is treated as non-JSON content and rejected before
                // deserialization is tried.
                if (subscriptionsOnDevice.Value.ToString().StartsWith("<"))
                {
                    Tracer.WarningMsg(
                        "Subscription value is invalidfor device={0} devicePollingWorkId={1}",
                        overdueWork.DeviceId, overdueWork.DevicePollingWorkId);
                    subscriptionReconciliationStatus = "InvalidSubscriptionValue";
                    subscriptionReconciliationResult = "Failed";
                    return;
                }

                var responseValue = subscriptionsOnDevice.Value?.ToString();
                // Malformed JSON throws here and is caught by the outer Json catches, which put
                // the exception message in the status.
                DeviceSubscription deviceSubscriptions =
                    JsonConvert.DeserializeObject<DeviceSubscription>(responseValue);

                // Both lists are filled by DeleteSubscriptions: categories that need a new
                // subscription, and subscriptions already pointing at the current JAMc; the second
                // list is later extended with the newly created ones.
                List<string> categoriesToBeSubscribed = new List<string>();
                List<Subscription> subscriptionsOnDevice1 = new List<Subscription>();

                // An empty or whitespace IP goes to the else branch near the end, which reports
                // "SubscriptionsAlreadyPresent" without looking at any category.
                var jamcIp = await deviceUtility.GetJamcIPAsync(dsDevice.Addressing);
                if (!string.IsNullOrWhiteSpace(jamcIp))
                {
                    // Resolved on each call from a file check, so switching protocols needs no
                    // restart.
                    var protocol = GetProtocol();
                    var callBackUrl = string.Format(
                        JamcCallbackUrlFormat,
                        protocol,
                        jamcIp,
                        JamcCallbackUrlTemplate);

                    // Besides returning the stale subscriptions, this call fills the two lists
                    // declared above.
                    var deleteFromDeviceAndCache = DeleteSubscriptions(deviceSubscriptions, categories.ToList(), jamcIp,
                        subscriptionsOnDevice1, categoriesToBeSubscribed);

                    if (deleteFromDeviceAndCache.Count > 0)
                    {
                        // A single delete item carries every stale subscription ID as one JSON
                        // array.
                        request.ConfigItems = new List<ConfigItem>()
                        {
                            BuildDeleteConfigItems(deleteFromDeviceAndCache.Select(x => x.SubscriptionId.ToString()))
                        };
                        // The delete response replaces the retrieval response, so the finally
                        // block reports it unless a create submit follows; its outcome is only
                        // logged and does not stop the flow.
                        response = await this.pollingWorkProcessorUtility.SubmitAsync(
                            request, dsDevice, overdueWork.CorrelationData, cancelToken);
                        this.TraceResponse(response, dsDevice);
                    }
                    else
                    {
                        Tracer.InfoMsg(
                            "No subscriptions to delete for device={0} devicePollingWorkId={1}",
                            overdueWork.DeviceId, overdueWork.DevicePollingWorkId);
                    }

                    // When every category already has a current subscription, nothing is created
                    // or posted, and the status keeps its initial "SubscriptionRetrieval" value.
                    if (categoriesToBeSubscribed.Count > 0)
                    {
                        // All missing categories are requested in one config item, with the
                        // category names serialized as a JSON array.
                        request.ConfigItems = BuildSubscriptionConfigItems(
                            categoriesToBeSubscribed,
                            callBackUrl,
                            dsDevice.DeviceIdentity.DeviceId);

                        response = await this.pollingWorkProcessorUtility.SubmitAsync(
                            request, dsDevice, overdueWork.CorrelationData, cancelToken);

                        // On success each response item whose Value is a string dictionary maps an
                        // event category to the JSON of a CreatedSubscription.
                        if (string.Equals(response.State.Result, "Success", StringComparison.OrdinalIgnoreCase))
                        {
                            // There are subscriptions to build, but are any of them present on the device already?
                            foreach (var configItemResponse in response.ConfigItems)
                            {
                                try
                                {
                                    // Values of any other type are skipped.
                                    if (!(configItemResponse.Value is Dictionary<string, string> createdSubscription))
                                    {
                                        continue;
                                    }

                                    foreach (var cate in createdSubscription)
                                    {
                                        // Adds each created subscription to the list of
                                        // subscriptions already pointing at the current JAMc.
                                        CheckSubscription(cate, subscriptionsOnDevice1, dsDevice);
                                    }
                                }
                                catch (Exception)
                                {
                                    // Catches failures outside the JSON exceptions
                                    // CheckSubscription handles itself, so one bad item does not
                                    // stop the rest.
                                    Tracer.ErrorMsg("Error reading ConfigItem Value=" + configItemResponse.Value +
                                                    " for device={0} devicePollingWorkId={1}", overdueWork.DeviceId,
                                        overdueWork.DevicePollingWorkId);
                                }
                            }
                        }
                        // Covers both the kept and the newly created subscriptions; the helper
                        // returns null for an empty list, which the null-conditional count below
                        // treats as "nothing to post".
                        List<SubscriptionDetails> deviceSubscriptionDetails =
                            BuildDeviceSubscriptionDetails(dsDevice.DeviceIdentity.DeviceId, subscriptionsOnDevice1)?
                                .ToList();

                        if (deviceSubscriptionDetails?.Count > 0)
                        {
                            try
                            {
                                var subscriptionDetailsRequest = new
                                    SubscriptionDetailsRequest();
                                foreach (var subscription in deviceSubscriptionDetails)
                                {
                                    subscriptionDetailsRequest.SubscriptionDetails.Add(subscription);
                                }

                                // Status and result are set before the post, and the catches below
                                // only log, so a failed post still leaves them as
                                // "SuccessfullySubscribed"/"Success".
                                subscriptionReconciliationStatus = "SuccessfullySubscribed";
                                subscriptionReconciliationResult = "Success";
                                await this.ralvidorJsonClient.PostAsync<SubscriptionDetailsRequest,
                                        HttpResponseMessage>(proxyApiUrlUpdateDeviceSubscription,
                                    subscriptionDetailsRequest);
                                Tracer.InfoMsg(
                                    "Successfully Posted Subscriptions to JAM Response for device={0} devicePollingWorkId={1}",
                                    overdueWork.DeviceId, overdueWork.DevicePollingWorkId);
                            }
                            catch (TaskCanceledException e)
                            {
                                // HttpClient reports its own timeout as a TaskCanceledException
                                // whose token was not cancelled, which is how the two cases are
                                // told apart here.
                                var reason = e.CancellationToken.IsCancellationRequested ? "TaskCanceled" : "HTTPTimeOut";
                                Tracer.WarningMsg(
                                    "{0} in RealTimeWork Polling processor while posting the subscriptions to JAM",
                                    reason);
                            }
                            catch (Exception exp)
                            {
                                Tracer.ErrorMsg(
                                    "Exception in RealTimeWork Polling processor while posting the subscriptions to JAM",
                                    exp);
                            }
                        }
                        else
                        {
                            // Reached when no subscription was kept and none was created, even
                            // though some were requested.
                            subscriptionReconciliationStatus = "NoSubscriptions";
                            subscriptionReconciliationResult = "Success";
                            Tracer.InfoMsg("No Subscriptions to Post to JAM for device={0} devicePollingWorkId={1}",
                                overdueWork.DeviceId, overdueWork.DevicePollingWorkId);
                        }
                    }
                    else
                    {
                        // Only reached when the JAMc IP lookup returned nothing usable.
                        subscriptionReconciliationStatus = "SubscriptionsAlreadyPresent";
                        subscriptionReconciliationResult = "Success";
                        Tracer.InfoMsg("JAMc already Subscribed for device={0} devicePollingWorkId={1}",
                            overdueWork.DeviceId, overdueWork.DevicePollingWorkId);
                    }
                }
            }
            catch (JsonReaderException ex)
            {
                Tracer.ErrorMsg("JsonReaderException while reading subscriptions from device", ex);
                subscriptionReconciliationStatus = ex.Message;
                subscriptionReconciliationResult = "Failed";
            }
            catch (JsonSerializationException ex)
            {
                Tracer.ErrorMsg("JsonSerializationException while reading subscriptions from device", ex);
                subscriptionReconciliationStatus = ex.Message;
                subscriptionReconciliationResult = "Failed";
            }
            catch (Exception ex)
            {
                Tracer.ErrorMsg("Exception while reading subscriptions from device", ex);
                subscriptionReconciliationStatus = ex.Message;
                subscriptionReconciliationResult = "Failed";
            }
            finally
            {
                Tracer.InfoMsg(
                    $"et=RTE1, Subscription Reconciliation, status={subscriptionReconciliationStatus}, result={subscriptionReconciliationResult}");
                // This runs on every path out of the try, including caught exceptions. It passes
                // the latest response, which may be the delete or create response rather than the
                // retrieval.
                await this.pollingWorkProcessorUtility.ProcessDeviceResponse(overdueWork, response);
            }
        }

        /// <summary>
        /// Returns "http" when "Local.txt" exists in the dynamic config directory, otherwise
        /// "https".
        /// </summary>
        private static string GetProtocol()
        {
            string filePath = DirectoryFinder.GetDynamicConfigDirectory("Local.txt");
            return System.IO.File.Exists(filePath) ? "http" : "https";
        }

        /// <summary>
        /// Logs whether the delete submit succeeded, as judged by the device utility's
        /// CheckDeviceResponse.
        /// </summary>
        private void TraceResponse(DeviceResponse response, DSDevice dsDevice)
        {
            if (deviceUtility.CheckDeviceResponse(response))
            {
                Tracer.InfoMsg("Subscriptions successfully deleted for device={0} ",
                    dsDevice.DeviceIdentity.DeviceId);
            }
            else
            {
                Tracer.WarningMsg("Error while creating subscription status=" + response.State.Reason +
                                  " for device=" + dsDevice.DeviceIdentity.DeviceId);
            }
        }

        /// <summary>
        /// Deserializes one category's creation result and appends the subscription only when one
        /// was returned; a null Subscription is skipped silently. JSON errors are logged here, and
        /// other exceptions propagate to the per-item catch in the caller.
        /// </summary>
        private static void CheckSubscription(KeyValuePair<string, string> createdSubscription,
            List<Subscription> subscriptionsOnDevice,
            DSDevice dsDevice)
        {
            var eventCategory = createdSubscription.Key;
            try
            {
                var subscriptionResult =
                    JsonConvert.DeserializeObject<CreatedSubscription>(
                        createdSubscription.Value);
                if (subscriptionResult.Subscription != null)
                {
                    subscriptionsOnDevice.Add(subscriptionResult.Subscription);
                    Tracer.InfoMsg(
                        "Created Subscription Successfully for Event Category " +
                        eventCategory +
                        " for device=" + dsDevice.DeviceIdentity.DeviceId);
                }
            }
            catch (JsonReaderException)
            {
                Tracer.ErrorMsg(
                    "Error while creating subscription for Event Category =" +
                    eventCategory + " Reason = " + createdSubscription.Value + " for device=" +
                    dsDevice.DeviceIdentity.DeviceId);
            }
            catch (JsonSerializationException)
            {
                Tracer.ErrorMsg(
                    "Error while creating subscription for Event Category =" +
                    eventCategory + " Reason = " + createdSubscription.Value + " for device=" +
                    dsDevice.DeviceIdentity.DeviceId);
            }
        }

        /// <summary>
        /// Example: category A has one JAMc subscription to jamcIP on :12351 and one to another
        /// host, so the first is kept and the second is returned for deletion. Category B has none
        /// and is added to categoriesToBeSubscribed. A category with only non-matching
        /// subscriptions is both re-subscribed and has its old ones deleted. A null subscription
        /// list sends every category to be subscribed and deletes nothing.
        /// </summary>
        private static List<Subscription> DeleteSubscriptions(DeviceSubscription deviceSubscriptions,
            List<string> categories,
            string jamcIP, List<Subscription> subscriptionsOnDevice, List<string> categoriesToBeSubscribed)
        {
            // Only subscriptions whose callback contains "jamc/api/" are considered, so
            // subscriptions to other receivers are never deleted.
            var jamSubscriptions = deviceSubscriptions?.Subscriptions?.Where(x =>
                x.CallbackUri.ToString().Contains("jamc/api/"));
            var deleteFromDeviceAndCache = new List<Subscription>();

            foreach (var category in categories)
            {
                //Find all the subscriptions from JAMc to this device
                var subscriptionsToJamForCategory = jamSubscriptions?.Where(x => x.EventCategory == category);
                if (subscriptionsToJamForCategory != null && subscriptionsToJamForCategory.Any())
                {
                    //Find subscriptions from JAMc pointing to the current ip and port jamc/api in the callback url, this is the preferred port.
                    //make this a dictionary so it is easy to find.
                    var subscriptionsToCurrentJamc = subscriptionsToJamForCategory.GroupBy(x =>
                        x.CallbackUri.Host == jamcIP && x.CallbackUri.ToString().Contains(":12351"))
                        .ToDictionary(x => x.Key, x => x.ToList());
                    if (subscriptionsToCurrentJamc.ContainsKey(true))
                    {
                        // There should only be one of these, but add them all.  The extra will be cleaned up below.
                        subscriptionsOnDevice.AddRange(subscriptionsToCurrentJamc[true]);
                    }
                    else
                    {
                        // No subscriptions found pointing at the current ip and port with jamc/api.
                        categoriesToBeSubscribed.Add(category);
                    }

                    if (subscriptionsToCurrentJamc.ContainsKey(false)) // stale subscriptions
                    {
                        deleteFromDeviceAndCache.AddRange(subscriptionsToCurrentJamc[false]);
                    }
                }
                else
                {
                    // No subscriptions found pointing at the current ip and port with jamc/api.
                    categoriesToBeSubscribed.Add(category);
                }
            }

            return deleteFromDeviceAndCache;
        }

        /// <summary>
        /// Returns null for a null or empty list, otherwise one detail per subscription tagged with
        /// the given device ID.
        /// </summary>
        private static IEnumerable<SubscriptionDetails> BuildDeviceSubscriptionDetails(long? deviceId,
            List<Subscription> deviceCacheSubscriptions)
        {
            return deviceCacheSubscriptions == null || !deviceCacheSubscriptions.Any()
                ? null
                : deviceCacheSubscriptions.Select(x => new SubscriptionDetails()
                    {
                        CategoryName = x.EventCategory,
                        SubscriptionGuid = x.SubscriptionId,
                        DeviceId = deviceId
                    })
                    .ToList();
        }

        /// <summary>
        /// The item's Value stays empty; the parameters carry the request. For example, categories
        /// ["A","B"] become the eventCategory value "[\"A\",\"B\"]" alongside the callback URL,
        /// token, timeouts and retry settings.
        /// </summary>
        private static IEnumerable<ConfigItem> BuildSubscriptionConfigItems(List<string> categoriesToAdd,
            string callBackUrl,
            long? deviceId)
        {
            var subscriptionConfigItem = new ConfigItem()
            {
                Name = RealTimeEventSubscription,
                Operation = DeviceItemOperation.Set,
                Value = string.Empty
            };

            var eventSubscriptionParameters = new Dictionary<string, string>()
            {
                {CallbackUri, callBackUrl},
                {EventCategory, JsonConvert.SerializeObject(categoriesToAdd) },
                {AuthenticationMethod, AuthenticationMethodType},
                {Token, TokenPrefix + ":" + deviceId},
                {ConnectionTimeout, TimeOut},
                {RequestTimeout, TimeOut},
                {MaximumConsecutiveRetries, Retry },
                {RetryInterval, RetryIntervalPeriod }
            };

            subscriptionConfigItem.AddParameters(eventSubscriptionParameters);

            List<ConfigItem> configItemList = new List<ConfigItem> {subscriptionConfigItem};

            return configItemList;
        }

        /// <summary>
        /// Two IDs, for example, serialize to a JSON array of two strings in the item's Value.
        /// </summary>
        private static ConfigItem BuildDeleteConfigItems(IEnumerable<string> deleteFromDeviceAndCache)
        {
            var deleteConfigItem = new ConfigItem()
            {
                Name = DeleteSubscription,
                Operation = DeviceItemOperation.Set,
                Value = JsonConvert.SerializeObject(deleteFromDeviceAndCache)
            };
            return deleteConfigItem;
        }
        #region IPollingWorkProcessor Members

        /// <summary>
        /// Only work type 19 is routed to this processor.
        /// </summary>
        public bool CanHandle(long workType)
        {
            return workType == 19;
        }

        #endregion
    }
}
