using System.Diagnostics.CodeAnalysis;
using System;
using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Connector.Ext.RealTimeEvents
{
    /// <summary>
    /// DTO used to for representing a device subscription response
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class DeviceSubscription
    {
        /// <summary>
        /// The version of the resource
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// The list of subscriptions associated with the device
        /// </summary>
        public IEnumerable<Subscription> Subscriptions { get; set; }
    }

    /// <summary>
    /// Represents a subscription for the given device
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class Subscription
    {
        /// <summary>
        /// A unique Id for the subscription (will be the same throughout the life of the subscription)
        /// </summary>
        public Guid SubscriptionId { get; set; }

        /// <summary>
        /// A Url in which the client will be updated with events relating to the subscription
        /// </summary>
        public Uri CallbackUri { get; set; }

        /// <summary>
        /// The category of the event, example: DeviceStatus
        /// </summary>
        public string EventCategory { get; set; }

        /// <summary>
        /// The timeout (milliseconds)for the connection to be established with the callback Uri
        /// </summary>
        public int ConnectionTimeout { get; set; }

        /// <summary>
        /// The timeout (milliseconds)for an individual web request
        /// </summary>
        public int RequestTimeout { get; set; }

        /// <summary>
        /// For additional resiliency, the maximum number of times a request will be retired after discovering a failure with the web request
        /// </summary>
        public int MaximumConsecutiveRetries { get; set; }

        /// <summary>
        /// The interval (milliseconds)at which the web requests will be retried
        /// </summary>
        public int RetryInterval { get; set; }

        /// <summary>
        /// A set of contextual (Href,Relationship) data bound to a subscription
        /// </summary>
        public IEnumerable<Link> Links { get; set; }


    }

    /// <summary>
    /// A physical link within a restful infrastructure
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class Link
    {
        /// <summary>
        /// Indicates the relationship of the routed request (contextual)
        /// </summary>
        public string Rel { get; set; }

        /// <summary>
        /// The relative (or absolute) hypertext reference for the request
        /// </summary>
        public string Href { get; set; }
    }

    /// <summary>
    /// DTO used to for representing a successful subscription response
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class CreatedSubscription
    {
        /// <summary>
        /// The version of the resource
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// The subscription that has been created
        /// </summary>
        public Subscription Subscription { get; set; }
    }
}
