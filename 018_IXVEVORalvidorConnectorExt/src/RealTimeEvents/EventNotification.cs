using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;
using IXVEVO.Ralvidor.Connector.Ext.DeviceComm;

namespace IXVEVO.Ralvidor.Connector.Ext.RealTimeEvents
{
    /// <summary>
    /// Handles communication from the service to CloudFleetMonitoring.
    /// </summary>
    public class EventNotification : IEventNotification, IDisposable
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("EventNotification", typeof(EventNotification));
        private readonly ICloudProxyData cloudProxyData;
        private HttpClient client;

        /// <summary>
        /// Initializes a new instance of the <see cref="EventNotification"/> class.
        /// </summary>
        /// <param name="cloudProxyData"> Provides access to the proxy data object that provides configuration item access.</param>
        public EventNotification(ICloudProxyData cloudProxyData) : this(cloudProxyData, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EventNotification"/> class.
        /// </summary>
        /// <param name="cloudProxyData"> Provides access to the proxy data object that provides configuration item access.</param>
        /// <param name="handler">Provides a mocking object for testability.</param>
        protected EventNotification(ICloudProxyData cloudProxyData, HttpMessageHandler handler)
        {
            this.cloudProxyData = cloudProxyData;
            // A null handler uses the default HttpClient pipeline; tests pass their own handler to
            // intercept requests.
            this.client = handler == null ? new HttpClient() : new HttpClient(handler);
        }

        /// <summary>
        /// Sends the device change notification.
        /// </summary>
        /// <param name="eventInfo">Device Event notification object</param>
        public void SendDeviceChangeNotification(DeviceEventInfo eventInfo)
        {
            Guard.ArgumentNotNull(eventInfo, nameof(eventInfo));
            var customerUri = this.cloudProxyData.DeviceChangeCallbackUri;
            // A missing callback address means the customer has not registered one, so nothing is
            // sent and nothing is logged.
            if (customerUri == null)
            {
                return;
            }

            // Checked before the headers are touched, so a blank key leaves any earlier header
            // unchanged.
            if (string.IsNullOrWhiteSpace(this.cloudProxyData.IsvApiKey))
            {
                EventNotification.Tracer.WarningMsg("EventNotification.SendDeviceChangeNotification() cloudProxyData.IsvApiKey Null or whitespace");
                return;
            }

            // The client is shared across calls, so its default headers persist; removing first
            // keeps a single X-API-KEY value that matches the current key rather than appending
            // another value.
            this.client.DefaultRequestHeaders.Remove("X-API-KEY");
            this.client.DefaultRequestHeaders.Add("X-API-KEY", this.cloudProxyData.IsvApiKey);

            // Event types other than these two send nothing, though the key header has already
            // been set.
            switch (eventInfo.EventType)
            {
                case "DeviceChanged": // Send Device Changed Notification to current client
                    this.SendDeviceChangedNotification(customerUri, eventInfo.DevicesToNotify);
                    break;

                case "InvalidSerialNumber": // Send list of Invalid serial Number notification to current client
                    this.SendInvalidSerialNumberNotification(customerUri, eventInfo.InvalidDevices);
                    break;
            }
        }

        private void SendDeviceChangedNotification(Uri customerUri, IEnumerable<DeviceChangeNotificationData> devicesToSend)
        {
            // An empty or null list is not posted, so the customer never gets an empty JSON array.
            if (devicesToSend == null || !devicesToSend.Any())
            {
                return;
            }

            try
            {
                this.client.PostAsJsonAsync(customerUri, devicesToSend).GetAwaiter().GetResult().EnsureSuccessStatusCode();
                EventNotification.Tracer.InfoMsg("EventNotification.SendDeviceChangedNotification() Successful POST to {0}.", null, customerUri);
            }
            catch (Exception ex)
            {
                EventNotification.Tracer.ErrorMsg("Error in EventNotification.SendDeviceChangedNotification() during Device Change Callback.", ex);
            }
        }

        private void SendInvalidSerialNumberNotification(Uri customerUri, IEnumerable<ProxyInvalidDevice> invalidDevices)
        {
            // Same rule as for device changes: nothing is posted for an empty or null list.
            if (invalidDevices == null || !invalidDevices.Any())
            {
                return;
            }

            try
            {
                this.client.PostAsJsonAsync(customerUri, invalidDevices).GetAwaiter().GetResult().EnsureSuccessStatusCode();
                EventNotification.Tracer.InfoMsg("EventNotification.SendInvalidSerialNumberNotification() Successful POST to {0}.", null, customerUri);
            }
            catch (Exception ex)
            {
                EventNotification.Tracer.ErrorMsg("Error in EventNotification.SendInvalidSerialNumberNotification() during Device Change Callback.", ex);
            }
        }

        /// <summary>
        /// Cleans this instance.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the managed client is released, so a call from a finalizer path does nothing.
            if (!disposing)
            {
                return;
            }

            // Clearing the field lets Dispose be called more than once.
            if (this.client != null)
            {
                this.client.Dispose();
                this.client = null;
            }
        }
    }
}
