/*
 * Listens for RemoteEwsEvent events through the connector's event router and, for each device,
 * opens a SignalR connection to the web service location named in the event. Each request that
 * arrives over that connection is deserialized, pointed at the device's address, and sent either
 * through the WPP client or directly with HttpClient. The serialized response goes back over the
 * same connection. Two concurrent dictionaries hold the shared state: one work task per
 * DeviceIdentifier and one connection per numeric device id. StartAsync must run before Stop,
 * because Stop uses the subscription, cancellation source and completion source that StartAsync
 * creates. Until cancellation, a background loop removes disconnected connections every ten
 * minutes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Code.EventRouter;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;
using JetBrains.Annotations;
using Microsoft.AspNet.SignalR.Client;
using Newtonsoft.Json;


namespace IXVEVO.Ralvidor.Connector.Ext.RemoteEws
{
    using JamServices = IXVEVO.JamServices.Libraries.Wpp;

    /// <summary>
    /// Acts as a connector module with a start/stop lifecycle, as an event listener whose OnEvent
    /// receives routed events, and as a disposable owner of the cancellation source and live
    /// connections.
    /// </summary>
    public class RemoteEwsModule : IConnectorModule, IDisposable, IEventListener
    {
        /// <summary>
        /// Holds the last lifecycle stage. It is reported only while the completion source exists
        /// and has not completed.
        /// </summary>
        private ConnectorModuleStatus status;

        private static readonly ITracer tracer = InstrumentationFactory.CreateTracer(typeof(RemoteEwsModule));

        private readonly ILocalEventRouter eventRouter;
        /// <summary>
        /// Completed by Stop, with 0 on success or with the caught exception. Status treats a
        /// completed task as NotRunning.
        /// </summary>
        private TaskCompletionSource<int> taskCompletionSource;
        /// <summary>
        /// Cancels the delay inside StartCheckingConnections so the ten-minute loop can end. It is
        /// created in StartAsync and disposed in Dispose.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        private IEventSubscription remoteEwsSubscription;

        private readonly ICloudProxyData cloudProxyData;
        private readonly IRemoteEwsSerializableTypeConverter remoteEwsSerializableTypeConverter;

        /// <summary>
        /// Keyed by DeviceIdentifier so DoWork can refuse a second unfinished task for the same
        /// device. Stop waits on every value here.
        /// </summary>
        protected ConcurrentDictionary<DeviceIdentifier, Task> remoteEwsTasks;
        /// <summary>
        /// Keyed by the numeric device id. ConnectionWork stores or overwrites the entry, and
        /// StopConnection removes it.
        /// </summary>
        protected ConcurrentDictionary<long, Connection> signalRConnections;

        private readonly IWorkResultResponder responder;
        private readonly JamServices.IWppAuthSettings wppAuthSettings;

        private readonly JamServices.IWppClient wppClient;

        /// <summary>
        /// The event router comes from the static ConnectorContext rather than from a parameter.
        /// Both dictionaries are created here only when still null.
        /// </summary>
        public RemoteEwsModule(IWorkResultResponder responder, ICloudProxyData cloudProxyData, JamServices.IWppClient wppClient, JamServices.IWppAuthSettings wppAuthSettings, IRemoteEwsSerializableTypeConverter remoteEwsSerializableTypeConverter)
        {
            this.eventRouter = ConnectorContext.EventRouter;
            this.wppClient = wppClient;
            this.responder = responder;
            this.cloudProxyData = cloudProxyData;
            this.wppAuthSettings = wppAuthSettings;
            this.remoteEwsSerializableTypeConverter = remoteEwsSerializableTypeConverter;

            if (this.remoteEwsTasks == null)
            {
                this.remoteEwsTasks = new ConcurrentDictionary<DeviceIdentifier, Task>();
            }

            if (this.signalRConnections == null)
            {
                this.signalRConnections = new ConcurrentDictionary<long, Connection>();
            }
        }

        public ConnectorModuleStatus Status
        {
            get
            {
                // Before StartAsync the completion source is null, so this returns NotRunning.
                // After Stop completes the source, it also returns NotRunning, whatever the status
                // field holds.
                return ((this.taskCompletionSource != null) && (!this.taskCompletionSource.Task.IsCompleted)) ? this.status : ConnectorModuleStatus.NotRunning;
            }
        }

        /// <summary>
        /// Virtual, so a derived class can supply another handler. Each read returns a new
        /// instance, and SendHttpRequestWithHttpClient disposes every one it takes.
        /// </summary>
        [ExcludeFromCodeCoverage]
        [UsedImplicitly]
        public virtual WebRequestHandler WebRequestHandler => new WebRequestHandler();

        public Task StartAsync()
        {
            // Starting is replaced by Started two lines later, before the method returns.
            this.status = ConnectorModuleStatus.Starting;
            tracer.InfoMsg("Starting RemoteEwsModule");

            this.status = ConnectorModuleStatus.Started;
            this.taskCompletionSource = new TaskCompletionSource<int>();
            this.cancellationTokenSource = new CancellationTokenSource();
            // The subscription is kept so that Stop can unsubscribe the same registration.
            this.remoteEwsSubscription = eventRouter.SubscribeEvent(this, typeof(RemoteEwsEvent));

            // The returned task completes only when the check loop ends after cancellation. The
            // continuation sets NotRunning whether the loop ended normally or faulted.
            return StartCheckingConnections().ContinueWith(t =>
            {
                this.status = ConnectorModuleStatus.NotRunning;
                tracer.InfoMsg("RemoteEwsModule Stopped.");
            });
        }

        /// <summary>
        /// The order matters. Unsubscribing first stops new events from arriving. Every connection
        /// is then stopped, the check loop is cancelled, and only then does the caller block until
        /// all stored device tasks finish. A failure anywhere goes into the completion source
        /// instead of the result.
        /// </summary>
        public void Stop()
        {
            tracer.InfoMsg("Stopping RemoteEwsModule.");

            try
            {
                this.status = ConnectorModuleStatus.Stopping;
                eventRouter.UnsubscribeEvent(this.remoteEwsSubscription);
                // With stopping set to true, every connection is stopped and removed, regardless
                // of its state.
                CheckConnections(stopping: true);
                this.cancellationTokenSource.Cancel();
                // Blocks the calling thread until each device task recorded by DoWork has
                // completed.
                Task.WaitAll(this.remoteEwsTasks.Values.ToArray());
            }
            catch (Exception e)
            {
                tracer.WarningMsg("RemoteEwsModule experienced an error. We may not stop correctly.", e);
                this.taskCompletionSource.SetException(e);
                return;
            }

            // Completing the source makes Status report NotRunning from now on.
            this.taskCompletionSource.SetResult(0);
        }

        /// <summary>
        /// Events of any other type are ignored. For a RemoteEwsEvent, a log work result is posted
        /// first, and then DoWork decides whether to start work for the device.
        /// </summary>
        public void OnEvent(RalvidorEvent ralvidorEvent)
        {

            Guard.ArgumentNotNull(ralvidorEvent, nameof(ralvidorEvent));

            var remoteEwsEvent = ralvidorEvent as RemoteEwsEvent;
            if (remoteEwsEvent != null)
            {
                tracer.InfoMsg(
                    $"RemoteEwsEvent received. DeviceId = {remoteEwsEvent.DeviceIdentifier.DeviceIdentity.DeviceId}");

                var serverLogMessageResponse = ServerLogMessageResponseBuilder.CreateServerLogMessageResponse("REWS1", "OnEvent()", "Success",
                    $"RemoteEwsEvent received: DeviceId = {remoteEwsEvent.DeviceIdentifier.DeviceIdentity.DeviceId}",
                    remoteEwsEvent.DeviceIdentifier);
                // A fresh correlation id is generated for each posted log message, so messages are
                // not linked to one another.
                var correlationId = Guid.NewGuid();
                var props = new Dictionary<string, string>
                {
                    {"CorrelationId", correlationId.ToString()}
                };
                this.responder.PostResult(new WorkResult("wr.server_log_msg.default", props, serverLogMessageResponse));

                this.DoWork(remoteEwsEvent);
            }
        }

        /// <summary>
        /// Keeps at most one unfinished task per DeviceIdentifier. Suppose an event for device A
        /// arrives while A's task is still running: it is dropped with a warning. If A's task has
        /// completed, the old entry is removed and a new task is started. If there is no entry, a
        /// task is started straight away.
        /// </summary>
        private void DoWork(RemoteEwsEvent remoteEwsEvent)
        {
            Task task;
            if (this.remoteEwsTasks.TryGetValue(remoteEwsEvent.DeviceIdentifier, out task))
            {
                if (task.IsCompleted)
                {
                    tracer.InfoMsg(
                        $"DoWork() Task for DeviceIdentifier {remoteEwsEvent.DeviceIdentifier.DeviceIdentity.DeviceId} Completed TaskStatus={task.Status}. Removing Task.");

                    Task removedTask;
                    if (this.remoteEwsTasks.TryRemove(remoteEwsEvent.DeviceIdentifier, out removedTask))
                    {
                        tracer.InfoMsg(
                            $"DoWork() Task for DeviceIdentifier {remoteEwsEvent.DeviceIdentifier.DeviceIdentity.DeviceId} Successfully removed.");
                    }
                    else
                    {
                        //  Whoa, this was unexpected, so we don't want to add a new task since this
                        //  may be our only control over launching multiple REWS for the same device.
                        tracer.ErrorMsg(
                            $"DoWork() Task for DeviceIdentifier {remoteEwsEvent.DeviceIdentifier.DeviceIdentity.DeviceId} Could not be removed!");
                        return;
                    }
                }
                else
                {
                    tracer.WarningMsg(
                        $"DoWork() Task for DeviceIdentifier {remoteEwsEvent.DeviceIdentifier.DeviceIdentity.DeviceId} already exists TaskStatus={task.Status}. Task Not Yet Completed. New Task Not Added.");
                    return;
                }
            }

            // Task.Run starts the work before it is stored. TryAdd fails only if another entry for
            // the same DeviceIdentifier was added since the lookup above.
            var newTask = Task.Run(() => this.PerformRemoteEwsWork(remoteEwsEvent));
            if (this.remoteEwsTasks.TryAdd(remoteEwsEvent.DeviceIdentifier, newTask))
            {
                tracer.InfoMsg("DoWork() Successfully added the remote ews task.");
            }
            else
            {
                tracer.CriticalMsg("DoWork() Failed to add the remote ews task.");
            }

        }


        /// <summary>
        /// Records the host of the web service location, sweeps out disconnected connections,
        /// builds the query string, and awaits ConnectionWork. Any exception is logged and posted
        /// as a server log message rather than rethrown, so the stored task completes normally.
        /// That includes a malformed location rejected by the Uri constructor.
        /// </summary>
        protected async Task PerformRemoteEwsWork(RemoteEwsEvent remoteEwsEvent )
        {
            Guard.ArgumentNotNull(remoteEwsEvent, nameof(remoteEwsEvent));

            tracer.InfoMsg("Perform Remote Ews Work - Enter");

            try
            {
                var uri = new Uri(remoteEwsEvent.RemoteEwsWebServiceLocation);
                string remoteEwsRequestUriHost = uri.Host;
                // The Contains check stops this code from adding the same host again on repeated
                // events.
                if (!MemoryCache.RemoteEwsRequestUriHost.Contains(remoteEwsRequestUriHost))
                {
                    MemoryCache.RemoteEwsRequestUriHost.Add(remoteEwsRequestUriHost);
                }  
                
                // Clears connections that are already disconnected before a new one is made for
                // this device.
                CheckConnections(stopping: false);            
                
                // This long value is the key into signalRConnections and the deviceId value in the
                // query string.
                var deviceId = remoteEwsEvent.DeviceIdentifier.DeviceIdentity.DeviceId.Value;
                var queryStringData = GetQueryStringByAddressType(deviceId, remoteEwsEvent.DeviceIdentifier.Addressing);
                await ConnectionWork(remoteEwsEvent, queryStringData, deviceId);
                

            }
            catch (Exception ex)
            {
                await PostServerLogMessage(ex);
            }

            tracer.InfoMsg("Perform Remote Ews Work - Exit");
        }

        /// <summary>
        /// Creates the connection and wires its Received handler. It then replaces any existing
        /// connection for the device and starts the new one, posting a success or failure log
        /// message depending on how Start ended.
        /// </summary>
        private async Task ConnectionWork([NotNull] RemoteEwsEvent remoteEwsEvent, [NotNull] Dictionary<string, string> queryStringData, long deviceId)
        {
            tracer.InfoMsg("Perform Remote Ews Work Attempting SignalR connection: {0}", null, remoteEwsEvent.RemoteEwsWebServiceLocation);
            Connection connection = CreateConnection(remoteEwsEvent.RemoteEwsWebServiceLocation, queryStringData);

            // This order, HostName, then IPv6, then IPv4, is the order in which HandleReceivedData
            // tries addresses. The same array is captured by the handler for every message.
            var addressTypes = new [] {AddressType.HostName, AddressType.IPv6, AddressType.IPv4};
            // Every message received on this connection is forwarded to the device. Exceptions are
            // caught inside HandleReceivedData.
            connection.Received += async data => { await HandleReceivedData(data, remoteEwsEvent, deviceId, connection, addressTypes); };

            Connection oldConnection;
            if (this.signalRConnections.TryGetValue(deviceId, out oldConnection))
            {
                tracer.InfoMsg("SignalR connection for DeviceID: {0} already exists! Stopping old connection", null, deviceId);
                // StopConnection also removes the old entry, so the assignment below adds the new
                // connection under the same device id.
                StopConnection(oldConnection, deviceId);
            }


            //Add/overwrite connection
            this.signalRConnections[deviceId] = connection;
            // The continuation runs for both outcomes, and awaiting it means a failed Start does
            // not throw out of ConnectionWork. On failure, the sweep removes this connection if
            // its state is Disconnected.
            await connection.Start().ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    tracer.ErrorMsg("SignalR Failed to Connect", task.Exception?.GetBaseException());


                    var serverLogMessageResponse =
                        ServerLogMessageResponseBuilder.CreateServerLogMessageResponse("REWS1", "PerformRemoteEwsWork()",
                            "Failure",
                            string.Format(CultureInfo.CurrentCulture, "SignalR Failed to Connect: {0}",
                                task.Exception?.GetBaseException().Message));
                    var correlationId = Guid.NewGuid();
                    var props = new Dictionary<string, string>
                    {
                        {"CorrelationId", correlationId.ToString()}
                    };
                    this.responder.PostResult(new WorkResult("wr.server_log_msg.default", props,
                        serverLogMessageResponse));


                    //Stop connection if connection failed to instaniate
                    CheckConnections(stopping: false);
                    return;
                }

                // ConnectionId is read here, after Start has completed without fault.
                tracer.InfoMsg(
                    string.Format(CultureInfo.CurrentCulture, "SignalR Connection Succeeded. ConnectionId = {0}",
                        connection.ConnectionId));


                var serverLogMessageResponseSuccess =
                    ServerLogMessageResponseBuilder.CreateServerLogMessageResponse("REWS1", "PerformRemoteEwsWork()",
                        "Success",
                        string.Format(CultureInfo.CurrentCulture, "ConnectionId = {0}",
                            connection.ConnectionId));
                var correlationIdSuccess = Guid.NewGuid();
                var props2 = new Dictionary<string, string>
                {
                    {"CorrelationId", correlationIdSuccess.ToString()}
                };
                this.responder.PostResult(new WorkResult("wr.server_log_msg.default", props2,
                    serverLogMessageResponseSuccess));

            });
        }

#region HandleReceivedData


        /// <summary>
        /// Tries each address type in order and stops at the first one whose request succeeds. When
        /// an attempt fails on a non-WPP device, the next type is tried. The connection is stopped
        /// once IPv4, the last type, fails. For a WPP device, GetAddress always yields localhost,
        /// so any failed attempt leads straight to StopConnection.
        /// </summary>
        [ExcludeFromCodeCoverage]
        protected async Task HandleReceivedData(
            string data,
            RemoteEwsEvent remoteEwsEvent,
            long deviceId,
            Connection connection,
            AddressType[] addressTypes)
        {
            tracer.InfoMsg("Remote Ews data sent: " + data);

            try
            {
                // The loop walks a clone, so it is unaffected when addressTypes is reassigned
                // inside it.
                AddressType[] currentAddressTypes = (AddressType[])addressTypes.Clone();

                foreach (var addressType in currentAddressTypes)
                {
                    bool success = await SendHttpRequest(connection, data, remoteEwsEvent, deviceId, addressType);
                    if (success)
                    {
                        break;
                    }

                    // True only when the failed type is not IPv4 and the device is not WPP
                    // connected. For example, a failed HostName attempt on a direct device gives
                    // true, while a failed IPv4 attempt gives false.
                    bool continueCheckingOtherAddresses = addressType != AddressType.IPv4 && !remoteEwsEvent.DeviceIdentifier.Addressing.IsWppConnectedDevice();
                    if (continueCheckingOtherAddresses)
                    {
                        tracer.InfoMsg($"ConnectionWork - Removing address type {addressType.ToString()} since it is either null or unreachable for deviceId {deviceId}.");
                        addressTypes = addressTypes.Where(i => !i.Equals(addressType)).ToArray();
                    }
                    else
                    {
                        tracer.InfoMsg($"ConnectionWork - Stopping connection, all available address types are unreachable for deviceId {deviceId}.");
                        StopConnection(connection, deviceId);
                        
                    }
                }
            }
            catch (Exception e)
            {
                tracer.ErrorMsg("ConnectionWork - Exception while attempting to send http request.", e);
            }
        }

        /// <summary>
        /// Builds a Basic Authorization header from the connector guid and the Base64 form of the
        /// authorization key. For guid g and encoded key k, the string "g:k" is UTF-8 encoded,
        /// Base64 encoded again, and prefixed with "Basic ". A null key leaves "g:", because
        /// concatenating null adds nothing.
        /// </summary>
        private Connection CreateConnection(string remoteEwsWebServiceLocation, Dictionary<string, string> queryStringData)
        {
            tracer.InfoMsg("CreateConnection() - Enter");
            var connection = new Connection(remoteEwsWebServiceLocation, queryStringData);
            // The proxy and its trace are applied only when cloud proxy data supplies one.
            if (cloudProxyData.WebProxy != null)
            {
                TraceWebProxyInformation(cloudProxyData.WebProxyInformation);
                connection.Proxy = cloudProxyData.WebProxy;
            }

            string connectorGuid = cloudProxyData.ConnectorGuid.ToString();
            string authKey = cloudProxyData.AuthorizationKey == null ? null : Convert.ToBase64String(cloudProxyData.AuthorizationKey);

            string headerString = connectorGuid + ":" + authKey;

            Byte[] bytes = Encoding.UTF8.GetBytes(headerString);
            headerString = Convert.ToBase64String(bytes);
            headerString = "Basic " + headerString;

            connection.Headers.Add("Authorization", headerString);

            tracer.InfoMsg("CreateConnection() - Return");
            return connection;
        }

        /// <summary>
        /// Returns false when the device has no address of this type or when an
        /// HttpRequestException occurs, so the caller can try the next type. Returns true once a
        /// response has been sent back. Other exceptions propagate to HandleReceivedData, which
        /// logs them and ends the loop for that message.
        /// </summary>
        protected async Task<bool> SendHttpRequest(IConnection connection,
                                       string remoteEwsRequestData,
                                       RemoteEwsEvent remoteEwsEvent,
                                       long deviceId, 
                                       AddressType deviceAddressType)
        {
            bool isWppDevice = remoteEwsEvent.DeviceIdentifier.Addressing.IsWppConnectedDevice();
            string deviceAddress = GetAddress(remoteEwsEvent, deviceAddressType, isWppDevice);

            if (string.IsNullOrWhiteSpace(deviceAddress))
            {
                return false;
            }

            try
            {
                var request = JsonConvert.DeserializeObject<RemoteEwsSignalRRequest>(remoteEwsRequestData);

                request.BaseAddress = "https://" + deviceAddress;

                tracer.DebugMsg("Deserialized request baseAddress={0}", null, request.BaseAddress);

                using (var httpRequest = remoteEwsSerializableTypeConverter.ToHttpRequestMessage(request, isWppDevice: isWppDevice))
                {

                    string CsrfNotSupportedMessage = "CSRF Not Supported: " + remoteEwsEvent.WriteOperationsReason;
                    // This 401 response, carrying the reason from the event, is what gets sent
                    // back if the write check below fails. It is replaced only when the request is
                    // actually forwarded.
                    var response = httpRequest.CreateResponse(System.Net.HttpStatusCode.Unauthorized, CsrfNotSupportedMessage);
                    var serializableResponse = remoteEwsSerializableTypeConverter.ToRemoteEwsSerializableResponse(response, request.CorrelationId, deviceId);

                    if (IsGetMethodOrCSRFSupportedOrNotRequired(httpRequest.Method, remoteEwsEvent.WriteOperationsAllowed))
                    {
                        if (isWppDevice)
                        {
                            var cloudId = remoteEwsEvent.DeviceIdentifier.Addressing.CloudId(); 
                            tracer.InfoMsg($"Device {deviceId} is a WPP Connected device. CloudId {cloudId} Attempting HTTP request over WPP");
                            // The WPP path never throws. On error it returns null, and JsonConvert
                            // serializes that as the text null before it is sent.
                            serializableResponse = await SendHttpRequestWithWPPClient(httpRequest, request.CorrelationId, deviceId, cloudId);                         
                        }
                        else
                        {
                            tracer.InfoMsg($"Device {deviceId} is not a WPP device. HttpClient will be used for direct communication with the device from the connector");
                            // The HttpClient path rethrows. An HttpRequestException therefore
                            // lands in the catch below and produces false.
                            serializableResponse = await SendHttpRequestWithHttpClient(httpRequest, request.CorrelationId, deviceId); 
                                
                        }
                    }

                     

                    //Serialize result and send back to EWS Proxy Connector
                    string serializedResponse = JsonConvert.SerializeObject(serializableResponse);

                    // The reply goes back over the same connection that delivered the request.
                    await connection.Send(serializedResponse);
                }
            }
            catch (HttpRequestException e)
            {
                tracer.ErrorMsg($"ConnectionWork - HttpRequestException while attempting to send http request to {deviceAddress} for deviceId {deviceId}", e);
                return false;
            }

            return true;
        }
        /// <summary>
        /// Throws ArgumentNullException when the event, its DeviceIdentifier or its Addressing is
        /// missing. HostName and IPv4 values are returned as stored, and SendHttpRequest treats a
        /// null or blank result as "no address".
        /// </summary>
        protected static string GetAddress(RemoteEwsEvent remoteEwsEvent, AddressType deviceAddressType, bool isWppDevice)
        {
            if (remoteEwsEvent == null)
            {
                throw new ArgumentNullException("GetAddress - RemoteEwsEvent is null");
            }

            if (remoteEwsEvent.DeviceIdentifier == null)
            {
                throw new ArgumentNullException("GetAddress - DeviceIdentifier is null");
            }
            if (remoteEwsEvent.DeviceIdentifier.Addressing == null)
            {
                throw new ArgumentNullException("GetAddress - Addressing is null");
            }

            if (isWppDevice)
            {
                return "localhost"; //when making a call over WPP, use localhost as the EWS base address
            }
                      
                // An IPv6 address is wrapped in brackets so it can sit in the URL. A blank IPv6
                // value gives null.
                switch (deviceAddressType)
                {
                    case AddressType.HostName:
                        return remoteEwsEvent.DeviceIdentifier.Addressing.HostName;
                    case AddressType.IPv4:
                        return remoteEwsEvent.DeviceIdentifier.Addressing.IPAddress;
                    case AddressType.IPv6:
                    {
                        if (!string.IsNullOrWhiteSpace(remoteEwsEvent.DeviceIdentifier.Addressing.IPv6Address))
                        {
                            return "[" + remoteEwsEvent.DeviceIdentifier.Addressing.IPv6Address + "]";
                        }

                        return null;
                    }
                    default:
                        // Any AddressType other than the three handled above throws.
                        throw new NotImplementedException(deviceAddressType + " has not been implemented");

                }
            

        }

        /// <summary>
        /// A POST, for instance, passes only if the event allows write operations or the cloud
        /// setting does not require protection. With WriteOperationsAllowed false and
        /// RequireRemoteEWSCSRFProtection true, it fails and the 401 is sent. The isCSRFSupported
        /// parameter receives the event's WriteOperationsAllowed value.
        /// </summary>
        private bool IsGetMethodOrCSRFSupportedOrNotRequired(HttpMethod method, bool isCSRFSupported)
        {
            return (method == HttpMethod.Get
                || isCSRFSupported == true
                || cloudProxyData.RequireRemoteEWSCSRFProtection == false);
        }

        /// <summary>
        /// Every response is converted, whatever its status. A status other than OK is only logged,
        /// together with its body. Any exception is logged at info level, and the method then
        /// returns null.
        /// </summary>
        private async Task<RemoteEwsSerializableResponse> SendHttpRequestWithWPPClient(HttpRequestMessage httpRequest, string corrId, long deviceId, string cloudId)
        {
            RemoteEwsSerializableResponse response = null;
            
            try
            {
                var httpResponse = await wppClient.SendHttpAsync(cloudId, httpRequest, wppAuthSettings);
                response = remoteEwsSerializableTypeConverter.ToRemoteEwsSerializableResponse(httpResponse, corrId, deviceId);
                if (httpResponse.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    tracer.InfoMsg($"WPP http response code {httpResponse.StatusCode}");
                    var returnedContent = await httpResponse.Content.ReadAsStringAsync();
                    tracer.InfoMsg("WPP http response body " + returnedContent);
                }
            }
            catch (Exception e)
            {
                tracer.InfoMsg($"Something went wrong making a HTTP request over WPP with device {deviceId}, cloudId {cloudId}, {e.Message}");
            }

            return response;
        }
        /// <summary>
        /// Each call builds a new handler and client, with redirects and cookies turned off. A
        /// status of 400 or above also posts a server log message without correlation properties.
        /// Exceptions are logged and rethrown, so SendHttpRequest can react to an
        /// HttpRequestException.
        /// </summary>
        private async Task<RemoteEwsSerializableResponse> SendHttpRequestWithHttpClient(HttpRequestMessage httpRequest, string corrId, long deviceId)
        {
            RemoteEwsSerializableResponse serializableResponse = null;
            try
            {
                using (WebRequestHandler webRequestHandler = WebRequestHandler)
                {
                    // With redirects off, a 3xx reply from the device is passed back as is rather
                    // than followed.
                    webRequestHandler.AllowAutoRedirect = false;
                    webRequestHandler.UseCookies = false;
                    webRequestHandler.ServerCertificateValidationCallback += (sender, cert, chain, sslPolicyErrors) => { return true; };
                    
                    using (var httpClient = new HttpClient(webRequestHandler))
                    {
                        HttpResponseMessage httpResponse = await httpClient.SendAsync(httpRequest);

                        // A 404, for example, has a value of at least 400, so it is logged and
                        // posted. The response is still converted and returned.
                        if ((int)httpResponse.StatusCode >= 400)
                        {
                            tracer.ErrorMsg($"Device response status code: {httpResponse.StatusCode}");

                            var serverLogMessageResponse =
                                ServerLogMessageResponseBuilder.CreateServerLogMessageResponse("REWS1", "ExecuteHttpRequest()", "Failure",
                                    $"Device {deviceId} Status Code Failure: {httpResponse.StatusCode}");

                            await this.responder.PostResult(new WorkResult("wr.server_log_msg.default", null, serverLogMessageResponse));

                        }
                        else
                        {
                            tracer.DebugMsg($"Device response status code: {httpResponse.StatusCode}");
                        }

                        
                        serializableResponse = remoteEwsSerializableTypeConverter.ToRemoteEwsSerializableResponse(httpResponse, corrId, deviceId);
                    }
                }

            }
            catch (Exception e)
            {
                tracer.ErrorMsg("ExecuteHttpRequest() Exception: ", e);
                throw;
            }
            return serializableResponse;
        }


        /// <summary>
        /// Does nothing when no proxy information exists. A null bypass list is written as empty
        /// text.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private static void TraceWebProxyInformation(WebProxyInformation webProxyInformation)
        {
            if(webProxyInformation == null)
            {
                return;
            }
            StringBuilder builder = new StringBuilder();
            builder.Append("Using web proxy for REWS connection:");
            builder.Append(" AutoConfigServer=" + webProxyInformation.AutoConfigServer);
            builder.Append(", ByPassList=" + (webProxyInformation.BypassList != null ? string.Join(",", webProxyInformation.BypassList) : ""));
            builder.Append(string.Format(", IsUserStored={0}", webProxyInformation.IsUserStored));
            builder.Append(string.Format(", UseCredentials={0}", webProxyInformation.UseCredentials));
            builder.Append(string.Format(", UserDefinedPort={0}", webProxyInformation.UserDefinedPort));
            builder.Append(", UserDefinedServer=" + webProxyInformation.UserDefinedServer);
            builder.Append(string.Format(", WebProxySelection={0}", webProxyInformation.WebProxySelection));
            tracer.InfoMsg(builder.ToString());

            
        }

#endregion

        /// <summary>
        /// Sweeps disconnected connections, then waits ten minutes, and repeats. Cancelling makes
        /// the delay throw, and that exception is logged. The loop condition then sees the request
        /// and exits, which completes the task returned by StartAsync.
        /// </summary>
        private async Task StartCheckingConnections()
        {
            tracer.DebugMsg("StartCheckingConnections Enter");

            int minutes = 10;
            while (!this.cancellationTokenSource.IsCancellationRequested)
            {
                CheckConnections(stopping: false);

                tracer.DebugMsg($"RemoteEwsModule Sleeping for {minutes} minutes.");
                try
                {
                    await CreateDelayTask(TimeSpan.FromMinutes(minutes), cancellationTokenSource.Token);
                }
                catch (Exception e)
                {
                    tracer.ErrorMsg("StartCheckingConnections CreateDelayTask Error or Service Stopped: " + e.Message);
                }
            }
        }
        /// <summary>
        /// Keys are copied first because StopConnection removes entries during the walk. Outside
        /// shutdown, only connections whose state is Disconnected are stopped.
        /// </summary>
        private void CheckConnections(bool stopping)
        {
            tracer.DebugMsg("CheckConnections Enter");

            if (signalRConnections != null && signalRConnections.Count > 0)
            {
                var connectionKeysCopy = signalRConnections.Keys.ToArray();
                foreach (var deviceId in connectionKeysCopy)
                {
                    var currConnection = signalRConnections[deviceId];
                    if (currConnection.State == Microsoft.AspNet.SignalR.Client.ConnectionState.Disconnected || stopping)
                    {
                        tracer.InfoMsg($"CheckConnections try to remove connection for deviceId: {deviceId}.");

                        StopConnection(currConnection, deviceId);
                    }
                }
            }
        }
        /// <summary>
        /// Stops and disposes the connection, then removes the device's entry. If Stop or Dispose
        /// throws, the error is only logged and the entry stays in the dictionary.
        /// </summary>
        private void StopConnection(Connection connection, long devId)
        {
            try
            {
                connection.Stop();
                connection.Dispose();

                if (!signalRConnections.TryRemove(devId, out connection))
                {
                    tracer.ErrorMsg($"StopConnection - Could not remove deviceId: {devId}");
                }
            }
            catch (Exception ex)
            {
                tracer.ErrorMsg("StopConnection - Error occurred: " + ex.Message);
            }
        }

        /// <summary>
        /// If VerifiedHostName is set, the plain HostName is sent. Otherwise a non-empty
        /// IPv6Address is used, and failing that the IPv4 IPAddress. With null Addressing,
        /// deviceHost is null.
        /// </summary>
        protected static Dictionary<string, string> GetQueryStringByAddressType(long deviceId,
            Addressing addressing)
        {
            //We're now prioritizing VerifiedHostName,
            //but we want to make sure to fallback to an IP address if the returned host is not resolvable.
            //For example a device that is configured with a static IP by IT folks and POP hasn't seen the reverse DNS
            //for that input so we pull an unresolvable hostname from DNS cache.
            var deviceHost = addressing?.VerifiedHostName != null ? addressing.HostName
                : !string.IsNullOrEmpty(addressing?.IPv6Address) ? addressing?.IPv6Address
                : addressing?.IPAddress;

            tracer.InfoMsg("et=rewsgqs1 deviceHost={0}", null, deviceHost);

            return new Dictionary<string, string>
            {
                { "deviceId", deviceId.ToString() },
                { "deviceHost", deviceHost },
            };

        }

        /// <summary>
        /// Logs the exception and posts its message as a failure work result with a fresh
        /// correlation id.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private async Task PostServerLogMessage([NotNull] Exception e)
        {
            tracer.ErrorMsg("Exception while performing Remote Ews work.", e);
            var serverLogMessageResponse =
                ServerLogMessageResponseBuilder.CreateServerLogMessageResponse("REWS1", "PerformRemoteEwsWork()",
                    "Failure",
                    string.Format(CultureInfo.CurrentCulture,
                        "Exception while performing Remote Ews work: {0}",
                        e.Message));
            var correlationId = Guid.NewGuid();
            var props = new Dictionary<string, string>
            {
                {"CorrelationId", correlationId.ToString()}
            };
            await this.responder.PostResult(new WorkResult("wr.server_log_msg.default", props,
                serverLogMessageResponse));
        }

        /// <summary>
        /// Virtual, so the ten-minute wait in the check loop can be replaced by a derived class.
        /// </summary>
        protected virtual Task CreateDelayTask(TimeSpan delay, CancellationToken token)
        {
            return Task.Delay(delay, token);
        }

        #region IDisposable

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing set to true, the cancellation source is released and set to null, and
        /// every remaining connection is stopped and removed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // dispose managed resources
                if (cancellationTokenSource != null)
                {
                    this.cancellationTokenSource.Dispose();
                    this.cancellationTokenSource = null;
                }
                CheckConnections(stopping: true);
            }
        }

        #endregion
    }
}
