using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Net;
using EapNetworkLib;

namespace MelteRo.Pipes
{
    /// <summary>
    /// Keeps one event subscription per device. A WS event from a subscribed device runs the subscription's
    /// notify pipeline with the event's values as its event parameters (a FireEvent step then raises
    /// EapDeviceManager.DeviceIndication).
    /// </summary>
    internal sealed class SubscriptionManager
    {
        private static readonly IEapLogger Log = EapLog.EapWsEventingLog;
        private readonly ConcurrentDictionary<IPAddress, Subscription> subscriptions = new ConcurrentDictionary<IPAddress, Subscription>();

        private SubscriptionManager()
        {
        }

        public static SubscriptionManager Instance { get; } = new SubscriptionManager();

        /// <summary>
        /// The device's subscription, or null when it has none.
        /// </summary>
        public Subscription GetSubscription(IPAddress device)
        {
            Subscription subscription;
            subscriptions.TryGetValue(device, out subscription);
            return subscription;
        }

        /// <summary>
        /// Subscribes the pipeline's device: its WS events, received at the sink URI, run the notify pipeline.
        /// </summary>
        /// <param name="pipeline">The pipeline of the device.</param>
        /// <param name="notifyPipeline">The transform run for each event.</param>
        /// <param name="refreshConfigItem">The configuration item that refreshes the subscription.</param>
        /// <param name="sinkUri">The URI the event sink listens on.</param>
        /// <param name="packageId">The package item whose document the event pipeline creates.</param>
        public void WsRegisterEventCallback(IPipeline pipeline, string notifyPipeline, string refreshConfigItem, string sinkUri, string packageId)
        {
            IPAddress device = pipeline.Access.ParseAsIpAddress();
            subscriptions[device] = new Subscription(pipeline, notifyPipeline, refreshConfigItem, packageId);
            WsEventTrapper.Instance.Register(device, OnDeviceEvent, sinkUri);
        }

        public void WsUnRegisterEventCallback(IPipeline pipeline)
        {
            IPAddress device = Remove(pipeline);
            WsEventTrapper.Instance.Unregister(device);
        }

        public void SnmpUnRegisterEventCallback(IPipeline pipeline)
        {
            IPAddress device = Remove(pipeline);
            SnmpTrapper.Instance.Unregister(device);
        }

        private IPAddress Remove(IPipeline pipeline)
        {
            IPAddress device = pipeline.Access.ParseAsIpAddress();
            Subscription removed;
            subscriptions.TryRemove(device, out removed);
            return device;
        }

        private void OnDeviceEvent(EventInfo info)
        {
            Subscription subscription = info?.Source == null ? null : GetSubscription(info.Source);
            if (subscription == null)
            {
                Log.Warn("SubscriptionManager: event from a device without subscription: " + info?.Source);
                return;
            }

            subscription.Touch();
            try
            {
                IPipeline notify = PipelineFactory.Instance.BuildInternalPipeline(subscription.NotifyPipeline, subscription.Access, subscription.Options);
                foreach (DictionaryEntry value in info.List ?? new OrderedDictionary())
                {
                    notify.EventParameters.Add(value.Key, value.Value);
                }

                notify.Execute();
            }
            catch (Exception e)
            {
                Log.Error("SubscriptionManager: notify pipeline " + subscription.NotifyPipeline + " failed for " + info.Source + ": exceptionType=" + e.GetType().Name + ", exceptionMessage=" + e.Message);
            }
        }
    }
}
