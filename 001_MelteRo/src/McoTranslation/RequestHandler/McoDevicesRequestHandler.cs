using MelteRo;
using EapNetworkLib;
using EapXmlRepository;
using McoCommonLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace McoTranslation.RequestHandler
{
    /// <summary>
    /// McoDevicesRequestHandler will handle all physical device requests. This is a change from
    /// the prior approach which had to handle all device and File requests.
    /// </summary>
    public class McoDevicesRequestHandler : IMcoDevicesRequestHandler
    {
        private static readonly IEapLogger Log = EapLog.McoTranslationLog;

        public string UniqueLogId { get; set; }

        public Guid Id { get; private set; }

        /// <summary>
        /// Bag with which correlation data(elkStackSourceId)is kept
        /// </summary>
        public string CorrelationData { get; set; }

        public bool EvaluateMcoConstraint { get; set; }

        /// <summary>
        /// Device request options.
        /// </summary>
        public RequestOptions Options { get; set; }

        public McoDevicesRequest McoDevicesRequestInstance { get; private set; }

        private class Value
        {
            public readonly ClientRequest ClientRequest;
            public readonly TaskCompletionSource<ClientResponse> Tcs;

            public Value(ClientRequest clientRequest, TaskCompletionSource<ClientResponse> tcs)
            {
                this.ClientRequest = clientRequest;
                this.Tcs = tcs;
            }
        }

        private readonly object cancelLock = new object();

        private Collection<IDeviceInfo> devices;
        private Collection<Mco> Mcos;
        private readonly ConcurrentDictionary<Guid, Value> modelAndMcInfoIdToValue;
        private readonly ConcurrentBag<Task> clientRequestTasks;

        internal McoDevicesRequestHandler(Collection<IDeviceInfo> DeviceList
                                            , IEnumerable<Mco> McoList
                                            , bool McoConstraint
                                            , RequestOptions McoOptions
                                            , Guid Idlist
                                            , McoDevicesRequest Request)
        {
            this.Id = Idlist;
            // The device list is copied, so later changes to the caller's collection do not affect
            // this handler.
            this.devices = new Collection<IDeviceInfo>(DeviceList);
            this.EvaluateMcoConstraint = McoConstraint;
            // The options are copied from the caller's instance rather than shared with it.
            this.Options = new RequestOptions(McoOptions);
            this.McoDevicesRequestInstance = Request;

            this.Mcos = new Collection<McoCommonLib.MCObjectModel.Mco>();
            foreach (var mco in McoList)
            {
                this.Mcos.Add(mco);
            }

            this.modelAndMcInfoIdToValue = new ConcurrentDictionary<Guid, Value>();
            this.clientRequestTasks = new ConcurrentBag<Task>();
        }

        /// <summary>
        /// In order to make the unique identifier shorter, this function overrides the
        /// default GUID.ToString() function and just takes the last 12 characters of the
        /// string version of the ID.
        /// </summary>
        /// <returns>The last 12 characters from the GUID.ToString() function</returns>
        public string CreateUniqueID(bool UseNewId)
        {
            string uniqueId = string.Empty;
            // When it is a valid item response create a unique ID and assign it to the member variable
            // ready to use it in the logging prefix
            // If it is a server generate response use the member variable with the id from the request
            if (this.Id == Guid.Empty || UseNewId == true)
            {
                // Create a new Id
                uniqueId = Guid.NewGuid().ToString();
            }
            else
            {
                // get the one in the request
                uniqueId = this.Id.ToString();
            }
            // Only use part of the Guid, if 32 characters don't see a need for the entire
            // number for uniqueness.
            return uniqueId.Substring(24);
        }

        /// <summary>
        /// Creates a unique correlation identifier for requests.
        /// </summary>
        /// <returns>A unique string identifier for the request.</returns>
        public string CreateUniqueLogID(string DeviceAddress, string uniqueID = null)
        {
            // Set the uniqueID if not initialized
            if (string.IsNullOrEmpty(uniqueID))
            {
                // When no id is passed, the handler's own Id is reused, or a new GUID is used if
                // Id is empty.
                uniqueID = CreateUniqueID(false);
            }
            // Create the UID field with the other items
            this.UniqueLogId = string.Format(CultureInfo.InvariantCulture
                                    , "uid={0}_{1}_{2}"
                                    , this.CorrelationData
                                    , uniqueID
                                    , DeviceAddress);
            return UniqueLogId;
        }

        /// <summary>
        /// Attempt to gracefully cancel an in-progress request.
        /// </summary>
        private void CancelRequest()
        {
            // The lock serializes CancelRequest calls, so Stop is never run concurrently from two
            // cancellation callbacks.
            lock (cancelLock)
            {
                EapLog.McoTranslationLog.Verbose(
                    "McoDeviceRequestHandler.Cancel attempting to cancel McoDeviceRequest Id="
                        + Id.ToString());

                try
                {
                    EapDeviceManager.Instance.Stop();
                }
                catch (Exception ex)
                {
                    EapLog.McoTranslationLog.Warn(
                        "McoDeviceRequestHandler.Cancel caught an exception with message=" + ex.Message
                            + " attempting to cancel McoDeviceRequest id="
                            + ". Some tasks may not have canceled.");
                }
            }
        }

        public IResponse GetResponse()
        {
            return null;
        }

        public async Task GetResponseAsync(CancellationToken cancellationToken)
        {
            await NewGetResponseAsync(cancellationToken).ConfigureAwait(false);
        }

        public async Task NewGetResponseAsync(CancellationToken cancellationToken)
        {
            List<string> mcoNameList = new List<string>();
            // The Mco names are collected only for the debug log line below.
            this.Mcos.ToList().ForEach(m => mcoNameList.Add(m.Name));
            // Start the "phase=mc item execution" operations
            System.Diagnostics.Stopwatch mco_stopWatch = new System.Diagnostics.Stopwatch();
            mco_stopWatch.Start();
            try
            {

                Log.Debug("src=McoDeviceRequestHandler, method=NewGetResponseAsync, device address=, items=" + String.Join(",", mcoNameList));

                List<ClientRequest> clientRequestList = new List<ClientRequest>();
                
                // Create Unique log ID that can be shared amongst all the requests
                string unique_ID = string.Empty;
                // One id is created for the whole batch and shared by every device's log id, so
                // all devices in a single call can be correlated. Passing true forces a new GUID
                // even when Id is set.
                unique_ID = this.CreateUniqueID(true);

                foreach (var device in devices)
                {
                    ClientRequest request = new ClientRequest();
                    request.EvaluateMcoConstraint = this.EvaluateMcoConstraint;
                    // Each request gets its own copy of the options, so turning off pre-ping for
                    // one PC-connected device does not change the options of other devices.
                    RequestOptions requestOptions = new RequestOptions(this.Options);
                    request.useOptimizedStrategy = this.McoDevicesRequestInstance.UseOptimizedRequestStrategy;
                    request.Options = requestOptions;
                    // Each request receives its own copies of the Mco objects rather than sharing
                    // the handler's instances.
                    request.Mcos = this.CloneMcos(this.Mcos);
                    request.McoDevicesRequestInstance = this.McoDevicesRequestInstance;
                    
                    // Create the device access object
                    MelteRo.DeviceAccess deviceAccess = McoDevicesRequestHandler.CreateDeviceAccess(new DeviceInformation(device), false);
                    deviceAccess.PcConnectedAccess = device.PcConnectedAccess;
                    deviceAccess.Cookie = this.CorrelationData;

                    // Set the request operation type
                    request.RequestOperationType = device.RequestOperationType;

                    // Set Unique log ID:
                    string deviceLogID = this.CreateUniqueLogID(deviceAccess.Address, unique_ID);
                    deviceAccess.UniqueLogId = deviceLogID;

                    request.AddDevice(deviceAccess);
                    
                    if (deviceAccess.IsPcConnected)
                    {
                        // For PCL connected devices, disable prePing for faster response since it 
                        // can take time to ping the client back.
                        requestOptions.EnablePrePing = false;
                    }

                    clientRequestList.Add(request);

                    // Keeping track of each item and request using a Dictionary as MTIR might take some time
                    // and don't want to keep the client waiting too long
                    var tcs = new TaskCompletionSource<ClientResponse>();
                    // The task goes into the bag before the dictionary entry. Every task in the
                    // bag must be completed, either by OnClientRequestCompleted or by the error
                    // path below, or the await never returns.
                    clientRequestTasks.Add(tcs.Task);
                    
                    // Each request gets its own TaskCompletionSource keyed by RequestId. If the id
                    // is already present, the task is completed here with a general error
                    // response, so Task.WhenAll below does not wait on a task that no callback
                    // will complete. The loop then stops, and later devices get no request.
                    if (!modelAndMcInfoIdToValue.TryAdd(request.RequestId, new Value(request, tcs)))
                    {
                        Log.Error("McoDeviceRequestHandler.NewGetResponseAsync could not add to the modelAndMCInfoIDToValue dictionary");
                        tcs.SetResult(ClientResponse.CreateGeneralErrorClientResponse(request));
                        break;
                    }
                }

                // Nothing is submitted or awaited when no request was registered, for example when
                // there are no devices.
                if (!modelAndMcInfoIdToValue.IsEmpty)
                {
                    Stopwatch stopWatch = new Stopwatch();
                    stopWatch.Start();
                    EapLog.McoTranslationLog.Verbose(
                        "McoDeviceRequestHandler.NewGetResponseAsync added request Id=" +
                        this.McoDevicesRequestInstance.Id.ToString()
                        + " to the modelAndMCInfoIDToValue dictionary");

                    EapDeviceManager.Instance.SubmitRequest(clientRequestList);

                    // finish all requests
                    using (CancellationTokenRegistration cancellationTokenRegistration =
                        cancellationToken.Register(CancelRequest))
                    {
                        await Task.WhenAll(clientRequestTasks).ConfigureAwait(false);
                    }

                    stopWatch.Stop();
                    // This time covers only submission and waiting. mco_stopWatch covers the whole
                    // method.
                    EapLog.EapDatPerformanceLog.Info("src=McoDeviceRequestHandler method=NewGetResponseAsync  message=Retrieved model, mcid, "
                        + String.Format(" in {0}ms", stopWatch.ElapsedMilliseconds));
                    
                }

                // This runs once per built request after all tasks have completed, or straight
                // away when nothing was submitted.
                foreach (var request in clientRequestList)
                {
                    EapDeviceManager.Instance.GetRequestedClientData(request.RequestId);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error =" + ex.Message);
                Log.Error("Stack Trace =" + ex.StackTrace);
                if (null == null)
                {
                    McoDeviceResponse.CreateExceptionMcoDeviceResponseResponse(this.Mcos);
                }
                // The failure goes on to the caller, whose catch still raises the completed event.
                throw;
            }
            finally
            {
                // Runs in finally, so the total elapsed time is logged even when an exception was
                // caught.
                mco_stopWatch.Stop();
                EapLog.EapDatPerformanceLog.Info(string.Format("phase=MC item execution, step=complete, elapsed={0}ms",
                                                        mco_stopWatch.ElapsedMilliseconds));
            }
        }
       

        /// <summary>
        /// Returns "and serial number" if request.ConfigItems contains a serial number.
        /// </summary>
        private static string IncludeSerial(ClientRequest request)
        {
            // This is an exact, case-sensitive match on the config item id.
            return request.ConfigItems.Any(c => c.ConfigItemId == "SerialNumber")
                   ? "and serial number"
                   : "";
        }

        private static DeviceAccess CreateDeviceAccess(DeviceInformation deviceRequest, bool UseLedmDiscovery)
        {
            // A device identity is attached only when both model name and serial number are
            // present. If either one is null, empty or whitespace, the access is created with a
            // null identity.
            if (String.IsNullOrWhiteSpace(deviceRequest.ModelName) ||
                String.IsNullOrWhiteSpace(deviceRequest.SerialNumber))
            {
                return new DeviceAccess(deviceRequest.DeviceAddress, deviceRequest.DeviceCredentials, UseLedmDiscovery, null);
            }
            else
            {
                return new DeviceAccess(deviceRequest.DeviceAddress,
                                        deviceRequest.DeviceCredentials,
                                        UseLedmDiscovery,
                                        Identity.Create(deviceRequest.ModelName, deviceRequest.SerialNumber));
            }
        }

        private Collection<McoCommonLib.MCObjectModel.Mco> CloneMcos(Collection<McoCommonLib.MCObjectModel.Mco> mcos)
        {
            Collection<McoCommonLib.MCObjectModel.Mco> collection_of_Mc = new Collection<McoCommonLib.MCObjectModel.Mco>();
            foreach (McoCommonLib.MCObjectModel.Mco mc in mcos)
            {
                collection_of_Mc.Add(new McoCommonLib.MCObjectModel.Mco(mc));
            }
            return collection_of_Mc;
        }

        public void OnClientRequestCompleted(Guid Id, ClientResponse eapResponse)
        {
            Value response;
            // The request id is the key that links this callback to the TaskCompletionSource
            // created in NewGetResponseAsync. Removing the entry means a second callback for the
            // same id no longer finds it.
            modelAndMcInfoIdToValue.TryRemove(Id, out response);

            // TrySetResult rather than SetResult, so completing an already-completed task does not
            // throw.
            response.Tcs.TrySetResult(eapResponse);
            LogIfCanceled(eapResponse);
        }

        private static void LogIfCanceled(ClientResponse eapResponse)
        {
            // The null-conditional operators let a null response, or a response with no device
            // responses, reach the else branch instead of throwing.
            var firstResponse = eapResponse?.DeviceResponses?.FirstOrDefault();
            if (firstResponse != null)
            {
                if (firstResponse.Result == DeviceResultCode.Canceled)
                {
                    EapLog.McoTranslationLog.Debug(
                        "McoDeviceRequestHandler.InstanceClientRequestCompleted first DeviceResponse is Cancelled");
                }
            }
            else
            {
                EapLog.McoTranslationLog.Debug(
                    "McoDeviceRequestHandler.InstanceClientRequestCompleted client request did not contain a device response.");
            }
        }
    }
}
