using MelteRo;
using static EapNetworkLib.EapLog;
using McoCommonLib.MCObjectModel;
using McoTranslation.RequestHandler;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Linq;
using System.Threading.Tasks;

namespace McoTranslation.Message
{
    /// <summary>
    /// Fans one set of requested MCOs out to every added device, collects each device's answer with
    /// unrequested helper entries stripped, and raises a per-device event plus one batch-completed
    /// event.
    /// </summary>
    public class McoDevicesRequest : McoRequest
    {
        public Guid Id { get; private set; }

        public bool EvaluateMcoConstraint { get; set; }
        public RequestOptions Options { get; set; }

        private Collection<IDeviceInfo> devices;
        public IReadOnlyCollection<IDeviceInfo> Devices { get { return devices; } }

        public IMcoDevicesRequestHandler DevicesRequestHandler { get; set; }

        /// <summary>
        /// Keyed by each per-device request's Id so a completion event can be matched back to the
        /// request that raised it.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, McoDeviceRequest> mcoDeviceRequests;
        private readonly ConcurrentBag<Task> mcoRequestTasks;

        /// <summary>
        /// Event that occurs when the MCO devices request has been completed
        /// </summary>
        public event EventHandler<McoDevicesRequestCompletedEventArgs> McoDevicesRequestCompleted;

        /// <summary>
        /// Event that occurs whenever a response to a unique MCO device request occurs.
        /// </summary>
        public event EventHandler<McoDeviceResponseEventArgs> McoDeviceResponseNotification;

        /// <summary>
        /// For each request, a unique scan ID is <see cref="CorrelationData"/>.
        /// </summary>
        public string CorrelationData { get; set; }

        // Dictionary stores the MCO list and it's responses
        private readonly Dictionary<DeviceRequest, McoDeviceResponse> ResponsesList;

        /// <summary>
        /// Each instance gets a fresh Id, used as the client request id in events and as the key
        /// passed to CancelTask.
        /// </summary>
        public McoDevicesRequest()
        {
            Id = Guid.NewGuid();
            EvaluateMcoConstraint = false;
            devices = new Collection<IDeviceInfo>();
            mcoDeviceRequests = new ConcurrentDictionary<Guid, McoDeviceRequest>();
            mcoRequestTasks = new ConcurrentBag<Task>();
            ResponsesList = new Dictionary<DeviceRequest, McoDeviceResponse>();
            // The field initializer below runs before this constructor body, so this assignment is
            // the value that takes effect.
            UseOptimizedRequestStrategy = IsOptimizedRequestStrategy();
        }

        /// <summary>
        /// Set to <c>true</c> to use optimized request strategy.
        /// Otherwise, use the old request strategy.
        /// Default value is <c>false</c>.
        /// </summary>
        public bool UseOptimizedRequestStrategy = false;

        /// <summary>
        /// Removing before adding moves a repeated device to the end, so the list never holds the
        /// same device twice.
        /// </summary>
        public void AddDevice(IDeviceInfo deviceInfo)
        {
            if (devices.Contains(deviceInfo))
            {
                devices.Remove(deviceInfo);
            }
            devices.Add(deviceInfo);
        }

        // GetResponse() is not to be used in McoDevicesRequest
        public override IResponse GetResponse()
        {
            throw new NotImplementedException();
        }
        
        /// <summary>
        /// Wait for Request Handler asynchronous API GetResponseAsync().
        /// </summary>
        public async Task DeviceRequestHandlerGetResponseAsync()
        {
            await DevicesRequestHandler.GetResponseAsync(System.Threading.CancellationToken.None).ConfigureAwait(continueOnCapturedContext: false);
        }
        /// <summary>
        /// Reads "useOptimizedRequestStrategy" from the config file beside this assembly; a missing
        /// key means false. A present value that is not a boolean makes Convert.ToBoolean throw,
        /// which fails construction.
        /// </summary>
        private bool IsOptimizedRequestStrategy()
        {
            var exeLoc = this.GetType().Assembly.Location;
            var cfg = ConfigurationManager.OpenExeConfiguration(exeLoc);
            AppSettingsSection appCfgSection = cfg.AppSettings;
            var setting = appCfgSection.Settings["useOptimizedRequestStrategy"];
            UseOptimizedRequestStrategy = setting != null && Convert.ToBoolean(setting.Value);
            return UseOptimizedRequestStrategy; 
        }
        /// <summary>
        /// Starts getting responses asynchronously from all specified devices and triggers 
        /// <see cref="McoDevicesRequestCompleted"/> and/or <see cref="McoDeviceResponseNotification"/>.
        /// </summary>
        public async Task GetResponseAsync()
        {
            // Any exception in either strategy is logged with its whole inner-exception chain and
            // still raises the completed event, so callers waiting on McoDevicesRequestCompleted
            // are not left hanging.
            try
            {
                if (UseOptimizedRequestStrategy)
                {
                    await NewwayGetResponseAsync();
                } 
                else
                {
                    await OldwayGetResponseAsync();
                } 
            }
            catch (Exception ex)
            {
                McoTranslationLog.Fatal("GetResponseAsync - Unexpected Exception in McoDevicesRequest");
                Exception exception = ex;
                McoTranslationLog.Fatal("Message: " + exception.Message);
                McoTranslationLog.Fatal("Stack trace:\n" + exception.StackTrace);
                while (exception.InnerException != null)
                {
                    exception = exception.InnerException;
                    McoTranslationLog.Fatal("\nInner exception message: " + exception.Message);
                    McoTranslationLog.Fatal("Inner stack trace:\n" + exception.StackTrace);
                }
                NotifyMcoDevicesRequestCompleted(Id);
            }
        }

        public async Task OldwayGetResponseAsync()
        {
            McoTranslationLog.Debug("Request received. ID is " + Id.ToString() + " McoDevicesRequest.OldwayGetResponseAsync");
            // The first device's request creates the shared id, and every later device logs under
            // it so the whole batch can be traced together.
            var uniqueId = String.Empty;
            foreach (var dv in devices)
            {
                // Each device gets its own copy of the requested MCOs, so one device's processing
                // cannot change another's list.
                var cloneRequestedMcos = CloneRequestedMcos();
                var deviceRequest = new McoDeviceRequest(dv, cloneRequestedMcos, EvaluateMcoConstraint) { Options = Options ?? new RequestOptions() };
                if (String.IsNullOrEmpty(uniqueId))
                {
                    uniqueId = deviceRequest.CreateUniqueID(UseNewId: true);
                }
                deviceRequest.CreateUniqueLogID(uniqueId);
                // Subscribe before starting the task so a fast completion is not missed; the
                // handler unsubscribes itself after notifying.
                deviceRequest.DeviceRequestHandler.McoDeviceRequestCompleted += McoDeviceRequestCompleted;
                mcoDeviceRequests.TryAdd(deviceRequest.Id, deviceRequest);
                mcoRequestTasks.Add(deviceRequest.GetResponseAsync());
            }
            // The batch event fires only after every per-device task has finished. With no
            // devices, it fires at once.
            await Task.WhenAll(mcoRequestTasks).ConfigureAwait(continueOnCapturedContext: false);
            NotifyMcoDevicesRequestCompleted(Id);
        }
        public async Task NewwayGetResponseAsync()
        {
            McoTranslationLog.Debug("Request received. ID is " + Id.ToString() + " McoDevicesRequest.NewwayGetResponseAsync");
            // One handler serves all devices here; it receives this instance and answers through
            // OnSingleDeviceRequestCompleted.
            var cloneRequestedMcos = CloneRequestedMcos();
            Options = Options ?? new RequestOptions();
            DevicesRequestHandler = new McoDevicesRequestHandler(devices, cloneRequestedMcos, EvaluateMcoConstraint, Options, Id, this);
            mcoRequestTasks.Add(DeviceRequestHandlerGetResponseAsync());
            await Task.WhenAll(mcoRequestTasks).ConfigureAwait(continueOnCapturedContext: false);
            NotifyMcoDevicesRequestCompleted(Id);
        }

        public void CancelCurrentTask()
        {
            EapDeviceManager.Instance.CancelTask(Id);
        }

        /// <summary>
        /// Drops every response entry whose MCO name is not in the requested list. A null response
        /// counts as success, and any exception is swallowed and reported as false.
        /// </summary>
        private static bool RemoveHelperMcos(McoResponse mcoDeviceResponse, ICollection<String> requestedMcoNameList)
        {
            try
            {
                if (mcoDeviceResponse == null || mcoDeviceResponse.McoResponses == null)
                {
                    return true;
                }
                // ToList takes a snapshot first, because removing from the dictionary while still
                // enumerating it would throw.
                mcoDeviceResponse.McoResponses.Select(kvp => kvp.Key.Name).Where(name => !requestedMcoNameList.Contains(name)).ToList().ForEach(r => mcoDeviceResponse.RemoveMcoResponse(r));
                return true;
            }
            catch (Exception)
            {
                return false;
            };

        }

        /// <summary>
        /// Notify client interface that a response is coming back from the EDL and 
        /// trigger <see cref="McoDeviceResponseNotification"/> after building an MCO Device Response.
        /// </summary>
        /// <param name="SingleDeviceResponse">A DeviceResponse from an EDL task</param>
        public void OnSingleDeviceRequestCompleted(DeviceResponse SingleDeviceResponse)
        {
            // Called once per device answer. Helper MCOs are stripped and the caller's
            // CorrelationData is stamped on the response before it is stored and published.
            var receivedMcoResponse = SingleDeviceResponse.mcoDeviceResponse;
            var nameList = new List<String>();
            mcos.ToList().ForEach(m => nameList.Add(m.Name));
            RemoveHelperMcos(receivedMcoResponse, nameList);
            receivedMcoResponse.CorrelationData = CorrelationData;
            // Add the Mcos to the request because office solution need Device.Mcos to sce which mco is downloaded, booked or not.
            ICollection<Mco> returnMcos = CloneRequestedMcos();
            // Rebuilds device details from the answer's DeviceRequest. Access and ModelId may be
            // null, which leaves those fields null.
            IDeviceInfo dummyDevice = new DeviceInformation
            {
                DeviceAddress = SingleDeviceResponse.DeviceRequest.Access?.Address,
                DeviceCredentials = SingleDeviceResponse.DeviceRequest.Access?.Credentials,
                RequestOperationType = SingleDeviceResponse.DeviceRequest.ClientRequest.RequestOperationType,
                ModelName = SingleDeviceResponse.DeviceRequest.ModelId?.DeviceModelRaw,
                PcConnectedAccess = SingleDeviceResponse.DeviceRequest.Access?.PcConnectedAccess,
                SerialNumber = SingleDeviceResponse.DeviceRequest.ModelId?.SerialNumber,
                MacAddress = SingleDeviceResponse.DeviceRequest.ModelId?.MacAddress
            };
            var mcoDeviceRequest = new McoDeviceRequest(dummyDevice, returnMcos, EvaluateMcoConstraint) { Options = Options };
            
            // Dictionary.Add throws if the same DeviceRequest answers twice. It is also not
            // synchronized, so concurrent calls are not guarded here.
            ResponsesList.Add(SingleDeviceResponse.DeviceRequest, receivedMcoResponse);
            if (McoDeviceResponseNotification != null)
            {
                var eventArgs = new McoDeviceResponseEventArgs(Id, mcoDeviceRequest, receivedMcoResponse);
                McoDeviceResponseNotification(this, eventArgs);
            }
        }

        private ICollection<Mco> CloneRequestedMcos()
        {
            ICollection<Mco> returnMcos = new Collection<Mco>();
            foreach (var m in mcos)
            {
                returnMcos.Add(new Mco(m));
            }
            return returnMcos;
        }

        /// <summary>
        /// An event handler for [McoTranslation] [IMcoDeviceRequestHandler] McoDeviceRequestCompleted
        /// </summary>
        private void McoDeviceRequestCompleted(object sender, McoDeviceRequestCompletedEventArgs e)
        {
            NotifyMcoDeviceResponse(e);
        }

        /// <summary>
        /// Notify client interface that a response is coming back from EDL and 
        /// trigger <see cref="McoDeviceResponseNotification"/> after building an MCO Device Response.
        /// </summary>
        /// <param name="e"> a <see cref="McoDeviceRequestCompletedEventArgs" />.</param>
        private void NotifyMcoDeviceResponse(McoDeviceRequestCompletedEventArgs e)
        {
            McoDeviceRequest deviceRequest;
            // A completion for an Id not started by this instance is ignored.
            if (mcoDeviceRequests.TryGetValue(e.McoDeviceRequestId, out deviceRequest))
            {
                if (deviceRequest != null)
                {
                    var receivedMcoResponse = deviceRequest.GetRequestedMcoDeviceResponse();
                    if (McoDeviceResponseNotification != null)
                    {
                        var eventArgs = new McoDeviceResponseEventArgs(Id, deviceRequest, receivedMcoResponse);
                        McoDeviceResponseNotification(this, eventArgs);
                    }
                    deviceRequest.DeviceRequestHandler.McoDeviceRequestCompleted -= McoDeviceRequestCompleted;
                }
            }
        }

        private void NotifyMcoDevicesRequestCompleted(Guid id)
        {
            if (McoDevicesRequestCompleted != null)
            {
                var eventArgs = new McoDevicesRequestCompletedEventArgs(id);
                McoDevicesRequestCompleted(this, eventArgs);
            }
        }

        /// <summary>
        /// Gets all device responses.
        /// </summary>
        /// <returns>All device responses.</returns>
        public IEnumerable<KeyValuePair<MelteRo.DeviceRequest, McoDeviceResponse>> GetAllDeviceResponses()
        {
            // Returns the live dictionary rather than a copy, so enumerating it while answers
            // still arrive can throw.
            return ResponsesList;
        }
    }

    /// <summary>
    /// Contains information about the response to an individual MCO device request.
    /// </summary>
    public class McoDeviceResponseEventArgs : EventArgs
    {
        private Guid clientReqId;
        private McoDeviceRequest mcoDeviceRequest;
        private McoDeviceResponse mcoDeviceResponse;

        /// <summary>
        /// Initializes a new instance of the <see cref="McoDeviceResponseEventArgs"/> class.
        /// </summary>
        /// <param name="clientRequestId">A unique client request ID.</param>
        /// <param name="mcoDeviceRequest"><see cref="McoDeviceRequest"/> for which the response is received.</param>
        /// <param name="mcoDeviceResponse"><see cref="McoDeviceResponse"/> received for the specified request.</param>
        public McoDeviceResponseEventArgs(Guid clientRequestId, McoDeviceRequest mcoDeviceRequest, McoDeviceResponse mcoDeviceResponse)
        {
            this.clientReqId = clientRequestId;
            this.mcoDeviceRequest = mcoDeviceRequest;
            this.mcoDeviceResponse = mcoDeviceResponse;
        }

        /// <summary>
        /// Gets the client request id.
        /// </summary>
        public Guid ClientRequestId
        {
            get { return clientReqId; }
        }

        /// <summary>
        /// Gets the <see cref="McoDeviceRequest"/> Id.
        /// </summary>
        public Guid DeviceRequestId
        {
            get { return this.mcoDeviceRequest.Id; }
        }

        /// <summary>
        /// Gets <see cref="McoDeviceRequest"/>.
        /// </summary>
        public McoDeviceRequest McoDeviceRequest
        {
            get { return mcoDeviceRequest; }
        }

        /// <summary>
        /// Gets the <see cref="McoDeviceResponse"/> object with the response result to the <see cref="McoDeviceRequest"/> 
        /// </summary>
        public McoDeviceResponse McoDeviceResponse
        {
            get { return mcoDeviceResponse; }
        }
    }

    /// <summary>
    /// Contains information about when all the device responses were received.
    /// </summary>
    public class McoDevicesRequestCompletedEventArgs : EventArgs
    {
        private Guid clientReqId;

        /// <summary>
        /// Initializes a new instance of the <see cref="McoDevicesRequestCompletedEventArgs"/> class.
        /// </summary>
        /// <param name="requestId">Request Guid.</param>
        public McoDevicesRequestCompletedEventArgs(Guid requestId)
        {
            this.clientReqId = requestId;
        }

        /// <summary>
        /// Gets the Guid for the request.
        /// </summary>
        public Guid RequestId
        {
            get { return clientReqId; }
        }
    }
}
