/*
 * Runs one client request against one device address and records every outcome in a shared
 * DeviceResponse. Execute and NewExecute are thread-pool entry points that take a ThreadManager as
 * state. Each one can ping the device and validate SNMP credentials, then resolves the device with
 * ExecuteDiscovery and checks its identity. It then sorts the ConfigItemRequests into named
 * construction lists with CreatePipelineConstructionLists and, list by list, runs request
 * processors, builds pipelines, executes them and runs response processors. Every Construct method
 * clears and refills the single pipelineList, so ExecutePipelines only runs the pipelines of the
 * list being handled. NewExecute also handles cloud-connected addresses, turns client MCOs into
 * config items with InitialMcoValidation before the lists are built, and builds the MCO-level
 * response with FinalResponseCreation in its finally block.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using MelteRo.Binding;
using MelteRo.CustomProcessors;
using MelteRo.Pipes;
using EapNetworkLib;
using McoCommonLib.MCObjectModel;
using McoTranslation;
using McoTranslation.Message;
using McoTranslation.RequestHandler;
using static EapNetworkLib.EapLog;
using ValueType = McoCommonLib.MCObjectModel.ValueType;

namespace MelteRo
{
    /// <summary>
    /// Represents a device request.
    /// </summary>
    public class DeviceRequest
    {
        #region Constants
        /// <summary>
        /// Binding key given to GetConfigItemBinding in place of a config item id. Both the WS and
        /// the LEDM MCO construction methods use it; the SNMP and CDM methods use their own keys
        /// below.
        /// </summary>
        private const string HttpMcoBinding = "HttpMcoBinding";
        /// <summary>
        /// Starting value of retryDelay and the value DelayForRetry falls back to once the doubled
        /// delay passes its limit.
        /// </summary>
        private const int InitialRetryDelay = 3000; // 3 seconds in milliseconds
        
        // Pipeline lists for ConfigItems
        private const string LedmMcoItemList = "ledmMcoItems";
        /// <summary>
        /// MainItemList, PreItemList and PostItemList hold ordinary config items placed by
        /// GetPipelineListForRequest and the dependency rules. The four MCO list names hold items
        /// grouped by MCO identifier type, and each of those lists becomes one batched pipeline.
        /// </summary>
        private const string MainItemList = "mainItems";
        /// <summary>
        /// Post-list items are access items whose requested value turns access off (a false bool,
        /// or an enumeration value of disable or read), plus Fips140Enabled when it is set to true.
        /// </summary>
        private const string PostItemList = "postItems";
        /// <summary>
        /// Pre-list items are the password complexity items, access items whose value turns access
        /// on, and password-typed access items; a false Fips140Enabled is inserted at the head of
        /// this list.
        /// </summary>
        private const string PreItemList = "preItems";
        private const string SnmpMcoBinding = "SnmpMcoBinding";
        private const string SnmpMcoItemList = "snmpMcoItems";
        private const string WsMcoItemList = "wsMcoItems";
        private const string CdmMcoitemList = "cdmMcoItems";
        private const string CdmMcoBinding  = "CdmMcoBinding";

        #endregion

        #region Fields

        // Log
        private static readonly IEapLogger PipelineLog = EapLog.PipelineLog;
        /// <summary>
        /// Bound to the same EapLog.PipelineLog logger as PipelineLog; both names are used in this
        /// class.
        /// </summary>
        private static readonly IEapLogger Log = EapLog.PipelineLog;

        // Member variables
        private bool checkedForManagedByDss;
        /// <summary>
        /// Set to true in NewExecute only once the device has passed support, identity and serial
        /// checks, or on the cloud-connected path. GetMcoDeviceResponse uses it to decide whether
        /// to return placeholder None results for every client MCO.
        /// </summary>
        private bool isValidDevice;
        private ClientRequest clientRequest;
        private DeviceAccess deviceAccess;
        private DeviceId deviceId;
        private DeviceInstance deviceInstance;
        private DeviceResponse deviceResponse;
        private DateTime dtFinish;
        private DateTime dtStart;
        /// <summary>
        /// Cached answer of IsDeviceManagedByDss, valid only once checkedForManagedByDss is true,
        /// so the device is queried at most once per request.
        /// </summary>
        private bool isManagedByDssResult;
        private RequestOptions options;
        private IPing pinger;
        private RequestStatusCode requestStatus;
        /// <summary>
        /// Current pause in milliseconds used by DelayForRetry; it doubles after each pause and is
        /// reset to InitialRetryDelay when it grows past the retry limit.
        /// </summary>
        private int retryDelay = InitialRetryDelay;
        private Guid uniqueId;
        /// <summary>
        /// Built by InitialMcoValidation. GetMcoDeviceResponse matches item responses to its Mcos
        /// by name, so that matching depends on InitialMcoValidation having run.
        /// </summary>
        private McoDeviceRequest mcoRequest;

        /// <summary>
        /// One entry per requested config item, seeded by the constructor and extended by
        /// AddConfigItems and FinalResponseCreation. CreatePipelineConstructionLists and
        /// SetDeviceSupportBasedOnOperation both iterate it.
        /// </summary>
        private List<ConfigItemRequest> ciRequests = new List<ConfigItemRequest>();
        private IConfigItemRequestOptimizer requestOptimizer;

        /// <summary>
        /// Ids that GetPipelineListForRequest checks before anything else. A match forces the item
        /// into the pre list whatever its value type or access flag.
        /// </summary>
        private readonly List<string> passwordComplexityList = new List<string>
        {
            "AdminPasswordComplexityEnabled", "AdminPasswordMinLength", "RemoteConfigPasswordMinLength", "RemoteConfigPasswordComplexityEnabled", "SNMPV3ComplexityEnabled"
        };

        /// <summary>
        /// Filled with seven empty lists by CreatePipelineConstructionLists, then walked entry by
        /// entry by Execute and NewExecute, which build and run pipelines for each list in turn.
        /// </summary>
        private Dictionary<string, List<ConfigItemRequest>> pipelineConstructionLists = new Dictionary<string, List<ConfigItemRequest>>();

        /// <summary>
        /// Pipelines of the construction list currently being run. Each Construct method clears it
        /// first, and UpdateConfigItemResponseResultReasonForMco scans it for McoItems parameters.
        /// </summary>
        private List<IPipeline> pipelineList = new List<IPipeline>();

        /// <summary>
        /// Requests for MCOs whose request processor failed in InitialMcoValidation. They never
        /// reach pipeline construction and are merged into ciRequests and the device response only
        /// in FinalResponseCreation.
        /// </summary>
        private readonly List<ConfigItemRequest> invalidConfigItemRequest = new List<ConfigItemRequest>();

        /// <summary>
        /// Starts empty and is replaced by InitialMcoValidation. GetMcoDeviceResponse copies its
        /// non-success entries, and FinalResponseCreation hands it to ProcessSnappedResponses.
        /// </summary>
        private McoValidationResponse validationResponse = new McoValidationResponse();
        /// <summary>
        /// MCOs that passed validation and name a response processor; FinalResponseCreation runs
        /// each processor against the finished MCO device response.
        /// </summary>
        private readonly List<Mco> mcosWithResponseProcessor = new List<Mco>();

        #endregion

        #region Constructors

        /// <summary>
        /// Gives the request a fresh Guid and the Waiting status, stores the device access and the
        /// client's options, and wraps every client config item in a ConfigItemRequest.
        /// </summary>
        public DeviceRequest(DeviceAccess device, ClientRequest request)
        {
            this.uniqueId = Guid.NewGuid();
            this.clientRequest = request;
            // Created before the loop because every item response built below is linked back to
            // this device response.
            this.deviceResponse = new DeviceResponse(this);
            this.requestStatus = RequestStatusCode.Waiting;
            this.deviceAccess = device;

            this.options = request.Options;

            // Create config item requests
            foreach (var ci in request.ConfigItems)
            {
                var cir = new ConfigItemRequest(ci);
                var cirResponse = cir.Response;
                // Each item response points to the shared device response and is added both to
                // ciRequests and to deviceResponse, so the two collections stay in step;
                // AddConfigItems repeats this pattern for items added later.
                cirResponse.DeviceResponse = this.deviceResponse;

                this.ciRequests.Add(cir);
                this.deviceResponse.Add(cirResponse);
            }
        }

        internal IConfigItemRequestOptimizer RequestOptimizer
        {
            // Lazily creates the default ConfigItemRequestOptimizer on first read. Together with
            // the setter ignoring null, the getter never returns null.
            get { return this.requestOptimizer ?? (this.requestOptimizer = new ConfigItemRequestOptimizer()); }
            set
            { 
                // Assigning null leaves the current optimizer in place rather than clearing it.
                if (value != null)
                {
                    this.requestOptimizer = value;
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Processes a single device request.
        /// </summary>
        public void Execute(object stateInfo) // Using thread pool requires only a single parameter
        {
            // Logs how long the request waited in the queue before any work starts; nothing is
            // logged when Queued was never set.
            this.TraceQueueTime();

            // A null state gives a null manager and the finally block then skips
            // MarkRequestComplete. This cast sits outside the try, so an object of another type
            // throws before any result field is set.
            var threadManager = (ThreadManager)stateInfo;

            try
            {
                // The log id is stored in the logical call context, so log lines written further
                // down the call chain carry the client request's id.
                CallContext.LogicalSetData("LogID", ClientRequest.UniqueLogId);

                // Start time for the ElapsedTime that the finally block computes, whichever way
                // the method ends.
                this.dtStart = DateTime.Now;
                PipelineLog.Debug("-> DeviceRequest Execute() start: " + this.deviceAccess.Address);

                // Clear all caches
                NetworkManager.Instance.ClearAllCaches(new DeviceAddress { HostAddress = deviceAccess.Address });

                // Execute
                this.requestStatus = RequestStatusCode.InProgress;

                // PrePing
                var pingStatus = this.Pinger.GetPingStatus(deviceAccess.Address, options.EnablePrePing);
                PipelineLog.Debug(String.Format("GetPingStatus: EnablePrePing={0}, result={1}", options.EnablePrePing, pingStatus));
                // Stored on the DeviceAccess so that ExecuteDiscovery's timeout handler can tell a
                // failed or disabled ping from a working one.
                deviceAccess.PingStatus = pingStatus;
                // Only Failed and Success change the response; a failed ping also sets the device
                // reason to PingFailed, which the later branches may overwrite.
                this.UpdateDeviceResponseWithPingStatus(pingStatus);

                // A failed ping ends the run here only for WPP addresses. For other addresses the
                // run goes on, and a failed ping stops it only when SNMP read access also fails
                // below.
                if (pingStatus == PingStatus.Failed && DeviceAddress.IsWppDevice(this.deviceAccess.Address))
                {
                    deviceResponse.Result = DeviceResultCode.DeviceNotReachable;
                    deviceResponse.Details.Add("FailureDetails", "WPP device is not responding to network requests with pingStatus : " + pingStatus);

                    PipelineLog.Warn("Network timeout (pipelines).  Cloud-connected device not responding: " + deviceAccess.Address);
                    // This return and the two below still pass through the finally block, so
                    // waiters are released and timing is logged.
                    return;
                }

                // Verify user supplied HTTP and SNMP read credentials
                bool canDeviceBeResolved;
                // True only when there is no OAuth token (or OAuth is managed), at least one
                // verify option is set, and the address is not a WPP device.
                if (this.ShouldValidateCredentials())
                {
                    // Validation uses the request's SNMP timeout and retry limit; its four SNMP
                    // results are copied into the device response's authentication responses.
                    var validationResult = new CredentialValidator().Validate(Access, options.SnmpTimeout, options.RetryLimit);
                    this.UpdateAuthenticationResponses(validationResult);

                    // Read access counts as granted when any of SNMPv1 read, SNMPv1 read-write
                    // read, or SNMPv3 succeeded; the read-write write result plays no part.
                    bool hasSnmpReadAccess = this.HasSnmpReadAccess(this.deviceResponse.AuthenticationResponses);

                    // Both ping and SNMP failing is reported as DeviceNotReachable with reason
                    // PingFailed. For example, a failed ping with a successful SNMPv3 check lets
                    // the run continue.
                    if (this.deviceResponse.AuthenticationResponses.PingResponse == CredentialAuthenticationResponse.Failed && !hasSnmpReadAccess)
                    {
                        deviceResponse.Result = DeviceResultCode.DeviceNotReachable;
                        deviceResponse.Reason = DeviceResultReason.PingFailed;
                        deviceResponse.Details.Add("FailureDetails", "Device is not responding to ping or SNMP requests.");

                        return;
                    }

                    if (!hasSnmpReadAccess)
                    {
                        // Ping worked or was not conclusive, but no SNMP credential could read the
                        // device; SetReadAccessFailureResponse picks the result code from the
                        // SNMPv3 outcome.
                        this.SetReadAccessFailureResponse(validationResult);

                        return;
                    }

                    // For LEDM proxy support
                    this.Access.Credentials.SetSnmpAccessStatuses(this.deviceResponse.AuthenticationResponses);
                }

                // Get the device binding
                canDeviceBeResolved = false;
                // Discovery is skipped once the client request is canceled. canDeviceBeResolved
                // then stays false, and the else branch below reports Canceled.
                if (!this.clientRequest.IsCanceled)
                {
                    // ExecuteDiscovery returns true whenever deviceInstance was resolved, even
                    // with an unsupported status; false means one of its catch blocks has already
                    // filled the device result.
                    canDeviceBeResolved = this.ExecuteDiscovery();
                }

                if (canDeviceBeResolved)
                {
                    // Check the support status.  For Get operations we do not have to have Set pipelines bound to consider the device supported.
                    if (deviceInstance.SupportStatus == DeviceResultCode.InProcess)
                    {
                        this.SetDeviceSupportBasedOnOperation();
                    }

                    deviceResponse.Result = deviceInstance.SupportStatus;
                    deviceResponse.Reason = deviceInstance.SupportReason;
                    deviceResponse.Details.Add(deviceInstance.Details);
                    // The resolved information is copied into the response here; in NewExecute,
                    // InitialMcoValidation reads the model name from it and GetDeviceInformation
                    // reads all three identity fields.
                    deviceResponse.ResolvedDeviceInformation = new ResolvedDeviceInformation
                    {
                        MacAddress = deviceInstance.MacAddress,
                        ModelName = deviceInstance.DeviceModelRaw,
                        SerialNumber = deviceInstance.SerialNumber,
                        Mcid = deviceInstance.Mcid
                    };

                    if (deviceInstance.SupportStatus == DeviceResultCode.DeviceSupported)
                    {
                        // deviceId is only guaranteed non-null on this path because
                        // ExecuteDiscovery sets it after a supported or in-process resolution.
                        if (HasValidIdentity(deviceInstance.DeviceModel, deviceId.SerialNumber))
                        {
                            if (HasValidSerialNumber(deviceId.SerialNumber))
                            {
                                // Figure out which ConfigItems to remove from the optimizer ignore list
                                var excludeList = this.RequestOptimizer.OptimizeFromDeviceInstance(deviceInstance, this.ciRequests, deviceResponse) as IList<string>;

                                // Create construction lists
                                this.CreatePipelineConstructionLists(excludeList);

                                // Always reports seven lists, because
                                // CreatePipelineConstructionLists adds all seven keys even when
                                // most of them stay empty.
                                PipelineLog.Debug("Pipeline construction lists created: " + this.pipelineConstructionLists.Count + " lists created");

                                // Each list is handled in full before the next one starts: request
                                // processors, filtering, construction, execution, then response
                                // processors. Item results from earlier lists stay on their
                                // responses, while the device result is overwritten by each
                                // ExecutePipelines call.
                                foreach (var pipelineConstructionList in this.pipelineConstructionLists)
                                {
                                    //To Invoke User defined Request Processor
                                    this.InvokeProcessors(pipelineConstructionList.Value, "RequestProcessor");

                                    // Items already marked Failed, for example by a request
                                    // processor, are left out of the MCO batch pipelines; the
                                    // whitelist/blacklist branch below is given the whole list
                                    // instead.
                                    var configItemRequestsToConstruct = pipelineConstructionList.Value.Where(cir => cir.Response.Result != McoResultCode.Failed).ToList();

                                    // Build pipelines for the pipeline list
                                    if (pipelineConstructionList.Key == WsMcoItemList && pipelineConstructionList.Value.Count > 0)
                                    {
                                        // Build WS_MCO Pipelines
                                        this.ConstructWsMcoPipelines(configItemRequestsToConstruct);
                                    }
                                    else if (pipelineConstructionList.Key == LedmMcoItemList && pipelineConstructionList.Value.Count > 0)
                                    {
                                        // Build LEDM_MCO Pipelines
                                        this.ConstructLedmMcoPipelines(configItemRequestsToConstruct);
                                    }
                                    else if (pipelineConstructionList.Key == SnmpMcoItemList && pipelineConstructionList.Value.Count > 0)
                                    {
                                        // Build SNMP_MCO Pipelines
                                        this.ConstructSnmpMcoPipelines(configItemRequestsToConstruct);
                                    }
                                    else if (pipelineConstructionList.Key == CdmMcoitemList && pipelineConstructionList.Value.Count > 0)
                                    {
                                        // Build CDM_MCO Pipelines
                                        this.ConstructCdmMcoPipelines(configItemRequestsToConstruct);
                                    }
                                    else
                                    {
                                        // Build Whitelist/Blacklist Pipelines
                                        this.ConstructPipelines(pipelineConstructionList.Value);
                                        // An MCO list with no items also reaches this branch.
                                        // ConstructPipelines then clears pipelineList and sets
                                        // InProcess, and ExecutePipelines runs nothing but still
                                        // sets DeviceSupported unless the request was canceled.
                                        PipelineLog.Verbose("Beginning execution for " + pipelineConstructionList.Key + " pipeline construction list");
                                    }

                                    // For debugging, log items going into the list
                                    foreach (var item in pipelineConstructionList.Value)
                                    {
                                        // Written at verbose level only, one line per item in the
                                        // list just executed.
                                        PipelineLog.Verbose("Construction list item: " + item.ConfigItem.ConfigItemId);
                                    }

                                    // Execute the list
                                    this.ExecutePipelines(false);

                                    //To Invoke User defined Response Processor
                                    this.InvokeProcessors(pipelineConstructionList.Value, "ResponseProcessor");
                                }
                            }
                            else
                            {
                                // Reached only when VerifyIdentity is on and the resolved serial
                                // number is rejected by SerialNumber.IsInvalid.
                                deviceResponse.Result = DeviceResultCode.InvalidSerialNumber;
                                deviceResponse.Reason = DeviceResultReason.None;
                            }
                        }
                        else
                        {
                            // The caller supplied a model and serial that do not match the
                            // resolved device, so no pipelines run for any item.
                            deviceResponse.Result = DeviceResultCode.DeviceNotSame;
                            deviceResponse.Reason = DeviceResultReason.None;
                        }
                    }
                    else
                    {
                        // Device not supported
                        foreach (var configItemRequest in this.ciRequests)
                        {
                            // For an unsupported device every item gets McoNotSupported with no
                            // reason, including items the optimizer would otherwise have excluded.
                            configItemRequest.Response.Result = McoResultCode.McoNotSupported;
                            configItemRequest.Response.ResultReason = McoResultReason.None;
                        }
                    }
                }
                else
                {
                    // Resolution failed or was skipped; the result and reason logged here were set
                    // by ExecuteDiscovery's catch blocks, or are still their earlier values if
                    // discovery never ran.
                    PipelineLog.Info(string.Format("DeviceRequest Execute() failed to resolve device with address={0}, result={1}, reason={2}", this.deviceAccess.Address, this.deviceResponse.Result, this.deviceResponse.Reason));
                    // Cancellation takes precedence over whatever failure discovery recorded.
                    if (this.clientRequest.IsCanceled)
                    {
                        this.deviceResponse.Result = DeviceResultCode.Canceled;
                        this.deviceResponse.Reason = DeviceResultReason.None;
                        PipelineLog.Debug("DeviceRequest Execute() setting deviceResponse to Canceled for deviceRequest Id=" + this.deviceResponse.DeviceRequest.RequestId + " for clientRequest Id=" + this.clientRequest.RequestId);
                    }

                    PipelineLog.Debug("DeviceRequest Execute() end: " + this.deviceAccess.Address);
                }

                // Update the IPv4 Address validation response
                if (deviceResponse.ConfigItemResponses.FirstOrDefault().Value?.Binding != null)
                {
                    // Only the first item response is checked. When it was a Set whose binding
                    // changes SNMP v1/v2 read access and credential verification was requested,
                    // caches are cleared and SNMP access is validated again, so the reported read
                    // and write results reflect the device after the change. An empty response
                    // collection yields a default pair whose null Value stops the check above.
                    if (deviceResponse.ConfigItemResponses.FirstOrDefault().Value.Binding.CausesSnmpV1V2ReadAccessChange && options.VerifyCredentials)
                    {
                        if (deviceResponse.ConfigItemResponses.FirstOrDefault().Value.OperationType == RequestOperationType.Set)
                        {
                            // Clear cache for new IP Address
                            NetworkManager.Instance.ClearAllCaches(new DeviceAddress { HostAddress = this.deviceAccess.Address });
                            // A retry limit of 0 is passed here, unlike the initial validation, so
                            // the re-check makes no retries.
                            var validationResult = new CredentialValidator().Validate(Access, options.SnmpTimeout, 0);

                            deviceResponse.AuthenticationResponses.SnmpV1ReadResponse = validationResult.SnmpV1ReadResponse.AuthenticationResponse;
                            deviceResponse.AuthenticationResponses.SnmpV1ReadWriteReadResponse = validationResult.SnmpV1ReadWriteReadResponse.AuthenticationResponse;
                            // The write check is given the read-write read result just stored, so
                            // it is based on the re-validated read access.
                            deviceResponse.AuthenticationResponses.SnmpV1ReadWriteWriteResponse = new CredentialValidator().CheckSnmpV1ReadWriteWrite(Access, options.SnmpTimeout, DeviceResponse.AuthenticationResponses.SnmpV1ReadWriteReadResponse, 0).AuthenticationResponse;
                        }
                    }
                }
            }
            catch (EapDeviceTimeoutException)
            {
                // Device timeouts not handled inside ExecuteDiscovery or ExecutePipelines end up
                // here, for example from credential validation or from the pipeline construction
                // steps.
                deviceResponse.Result = DeviceResultCode.DeviceNotReachable;
                deviceResponse.Reason = DeviceResultReason.None;
                deviceResponse.Details.Add("FailureDetails", "Device is not responding to network requests.");

                PipelineLog.Warn("Network timeout (pipelines).  Device not responding: " + deviceAccess.Address);
            }
            catch (EapInvalidSnmpV3CredentialsException)
            {
                // Invalid SNMPv3 credentials raised outside ExecuteDiscovery's own handler are
                // reported with the same result code that discovery uses.
                deviceResponse.Result = DeviceResultCode.SnmpV3AuthenticationFailure;
                deviceResponse.Reason = DeviceResultReason.None;

                PipelineLog.Warn("SNMPv3 network credentials are invalid: " + deviceAccess.Address);
            }
            catch (EapSnmpV3FipsComplianceException)
            {
                // Raised when the SNMPv3 credentials use an algorithm the host's FIPS mode
                // forbids; the reason separates this from an ordinary SNMPv3 failure.
                deviceResponse.Result = DeviceResultCode.HostSnmpV3FipsComplianceFailure;
                deviceResponse.Reason = DeviceResultReason.SnmpV3NonFipsAlgorithm;

                PipelineLog.Warn("src=DeviceRequest, method=Execute, address= " + deviceAccess.Address
                                         + " exception=FIPS compliance error, message=The SNMPv3 credentials include a non-FIPS algorithm and the Windows host is FIPS-enabled ");
            }
            catch (SnmpSocketException snmpSocketException)
            {
                // Maps the wrapped SocketException the same way HandleSocketException does, but
                // its detail records the numeric ErrorCode rather than the SocketErrorCode name.
                var socketException = snmpSocketException.InnerException as SocketException;
                if (socketException != null)
                {
                    PipelineLog.Error(
                        "src=" + "DeviceRequest" + " method=" + "Execute" + " address=" + this.Access.Address + " socketException message=" + socketException.Message +
                        " " + "socketErrorCode=" + socketException.SocketErrorCode);

                    // NoData and HostNotFound both mean the address could not be resolved to a
                    // host, so they are reported as a name resolution failure rather than
                    // unreachable.
                    if (socketException.SocketErrorCode == SocketError.NoData || socketException.SocketErrorCode == SocketError.HostNotFound)
                    {
                        deviceResponse.Result = DeviceResultCode.NameResolutionFailure;
                        deviceResponse.Reason = DeviceResultReason.None;
                    }
                    else
                    {
                        deviceResponse.Result = DeviceResultCode.DeviceNotReachable;
                        deviceResponse.Reason = DeviceResultReason.None;
                        deviceResponse.Details.Add("SnmpSocketException",
                            string.Format("error={0}, message={1}", socketException.ErrorCode, socketException.Message));
                    }
                }
                else
                {
                    PipelineLog.Error("src=" + "DeviceRequest" + " method=" + "Execute" + " address=" + this.Access.Address + "" +
                                      "exceptionType=SnmpSocketException message=" + snmpSocketException.Message);
                    
                    // An SnmpSocketException without an inner SocketException carries no error
                    // code, so only its message is recorded.
                    deviceResponse.Result = DeviceResultCode.DeviceNotReachable;
                    deviceResponse.Reason = DeviceResultReason.None;
                    deviceResponse.Details.Add("SnmpSocketException", "message=" + snmpSocketException.Message);
                }
            }
            catch (EapConnectionException connectionException)
            {
                // Connection failures always count as unreachable; the exception message is kept
                // under its own details key.
                deviceResponse.Result = DeviceResultCode.DeviceNotReachable;
                deviceResponse.Reason = DeviceResultReason.None;
                deviceResponse.Details.Add("NetworkConnectionFailure", "message=" + connectionException.Message);
            }
            // This catch is needed to capture SocketExceptions that are not wrapped in a custom exception
            // in the Eap Framework, RawSocket is the main offender
            catch (SocketException socketException)
            {
                // Bare SocketExceptions get the same classification as the wrapped ones above.
                this.HandleSocketException(socketException);
            }
            catch (Exception e)
            {
                // A general exception whose inner exception is a SocketException is still
                // classified as a network failure rather than UnknownException.
                var socketException = e.InnerException as SocketException;
                if (socketException != null)
                {
                    this.HandleSocketException(socketException);
                }
                else
                {
                    // Anything else, including EapExceptions thrown while placing items into
                    // lists, becomes UnknownException with the message kept in the details.
                    PipelineLog.Error("src=DeviceRequest method=Execute" + " address= " + this.Access.Address + " " + "message=Caught a general exception" + "exceptionType= " + e.GetType().Name + ", exceptionMessage= " + e.Message);
                    deviceResponse.Result = DeviceResultCode.UnknownException;
                    deviceResponse.Reason = DeviceResultReason.None;
                    deviceResponse.Details.Add("Exception", e.Message);
                }
            }
            finally
            {
                // Make sure any waiters are released
                if (threadManager != null)
                {
                    // Runs on every exit path, including the early returns, so no thread waiting
                    // on this request is left blocked.
                    threadManager.MarkRequestComplete(this);
                }

                // The Evict permanently removes cache entries per device after failure, timeout or success.
                // It is a No-Op for all the other cache policies.
                NetworkManager.Instance.ClearAllCaches(new DeviceAddress{ HostAddress = this.Access.Address});
                // Finish time is taken after MarkRequestComplete and the cache clearing, so
                // ElapsedTime also includes those two steps.
                this.dtFinish = DateTime.Now;
                this.deviceResponse.ElapsedTime = this.dtFinish - this.dtStart;

                PipelineLog.DebugFormat("src=DeviceRequest method=Execute address={0} message=" + "complete in {1:0.0}ms with  Result {2} and Reason: {3}", deviceAccess.Address, deviceResponse.ElapsedTime.TotalMilliseconds, deviceResponse.Result, deviceResponse.Reason);
                EapDatPerformanceLog.Info("src=" + "DeviceRequest" + " method=" + "Execute" + " address=" + this.Access.Address + " " + string.Format("message=Processed device request in {0}ms", deviceResponse.ElapsedTime.TotalMilliseconds));

                // Logs extra model and firmware context only when a supported device finished with
                // items that failed without a reason.
                LogExtraInfoOnFailedNone(this.deviceResponse);
            }
        }

        /// <summary>
        /// Copies the four SNMP results from credential validation into the response. The admin
        /// result is reset to None here and set later by ExecuteDiscovery when admin verification
        /// is requested.
        /// </summary>
        private void UpdateAuthenticationResponses(ValidationResponse validationAuthenticationResponse)
        {
            deviceResponse.AuthenticationResponses.SnmpV1ReadResponse = validationAuthenticationResponse.SnmpV1ReadResponse.AuthenticationResponse;
            deviceResponse.AuthenticationResponses.SnmpV1ReadWriteReadResponse = validationAuthenticationResponse.SnmpV1ReadWriteReadResponse.AuthenticationResponse;
            deviceResponse.AuthenticationResponses.SnmpV1ReadWriteWriteResponse = validationAuthenticationResponse.SnmpV1ReadWriteWriteResponse.AuthenticationResponse;
            deviceResponse.AuthenticationResponses.SnmpV3Response = validationAuthenticationResponse.SnmpV3Response.AuthenticationResponse;
            deviceResponse.AuthenticationResponses.AdminResponse = CredentialAuthenticationResponse.None;
        }

        /// <summary>
        /// The reason starts as None; only the FIPS case sets a specific reason. All four SNMP
        /// results are added to the details as text whichever code is chosen.
        /// </summary>
        private void SetReadAccessFailureResponse(ValidationResponse validationAuthenticationResponse)
        {
            deviceResponse.Reason = DeviceResultReason.None;

            // A failed SNMPv3 check decides the code; otherwise the generic read failure is used.
            // For example, SNMPv1 Failed with SNMPv3 Disabled gives SnmpReadAuthenticationFailure.
            if (validationAuthenticationResponse.SnmpV3Response.AuthenticationResponse == CredentialAuthenticationResponse.Failed)
            {
                if (validationAuthenticationResponse.SnmpV3Response.AuthenticationReason == AuthenticationReason.HostSnmpV3FipsComplianceFailure)
                {
                    deviceResponse.Result = DeviceResultCode.HostSnmpV3FipsComplianceFailure;
                    deviceResponse.Reason = DeviceResultReason.SnmpV3NonFipsAlgorithm;
                }
                else
                {
                    deviceResponse.Result = DeviceResultCode.SnmpV3AuthenticationFailure;
                }
            }
            else
            {
                deviceResponse.Result = DeviceResultCode.SnmpReadAuthenticationFailure;
            }

            deviceResponse.Details.Add("SnmpReadAuthenticationFailureMessage", "None of the provided SNMP credentials have read access to the device.");
            deviceResponse.Details.Add("SnmpV1ReadResponse", validationAuthenticationResponse.SnmpV1ReadResponse.AuthenticationResponse.ToString());
            deviceResponse.Details.Add("SnmpV1ReadWriteReadResponse", validationAuthenticationResponse.SnmpV1ReadWriteReadResponse.AuthenticationResponse.ToString());
            deviceResponse.Details.Add("SnmpV1ReadWriteWriteResponse", validationAuthenticationResponse.SnmpV1ReadWriteWriteResponse.AuthenticationResponse.ToString());
            deviceResponse.Details.Add("SnmpV3Response", validationAuthenticationResponse.SnmpV3Response.AuthenticationResponse.ToString());
        }

        private void HandleSocketException(SocketException socketException)
        {
            // The detail string uses the SocketErrorCode name; it is also added to the response
            // details for every code except the two name resolution ones.
            var details = string.Format("error={0}, message={1}", socketException.SocketErrorCode, socketException.Message);
            PipelineLog.Error("SocketException, " + details);
            if (socketException.SocketErrorCode == SocketError.NoData || socketException.SocketErrorCode == SocketError.HostNotFound)
            {
                deviceResponse.Result = DeviceResultCode.NameResolutionFailure;
                deviceResponse.Reason = DeviceResultReason.None;
            }
            else
            {
                deviceResponse.Result = DeviceResultCode.DeviceNotReachable;
                deviceResponse.Reason = DeviceResultReason.None;
                deviceResponse.Details.Add("SocketException", details);
            }
        }

        private void TraceQueueTime()
        {
            // Queued is optional; without it no queue time can be computed.
            if (this.Queued == null)
            {
                return;
            }

            // Queued is subtracted from UtcNow, so it is treated as a UTC time stamp.
            EapDatPerformanceLog.Info(string.Format("Device request queue time={0}s", (DateTime.UtcNow - this.Queued.Value).TotalSeconds));
        }

        private bool ShouldValidateCredentials()
        {
            // Credentials are checked only when no OAuth token is present or OAuth is managed. For
            // example, a device with a token and ManageOAuth false skips validation even when
            // VerifyCredentials is set.
            if (string.IsNullOrEmpty(this.deviceAccess.Credentials?.OAuthToken) || this.deviceAccess.ManageOAuth)
            {
                if (this.options.VerifyCredentials || this.options.VerifyReadAccess || this.options.VerifyAdminReadAccess)
                {
                    // WPP devices never get SNMP credential validation, whatever the options say.
                    if (!DeviceAddress.IsWppDevice(this.deviceAccess.Address))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Writable from within the assembly but readable only inside this class, where
        /// TraceQueueTime uses it.
        /// </summary>
        internal System.Nullable<DateTime> Queued { private get; set; }

        /// <summary>
        /// Gets the device access information.
        /// This is persisted between device requests to minimize network calls.
        /// </summary>
        public DeviceAccess Access
        {
            // Returns the DeviceAccess passed to the constructor; this class changes its
            // PingStatus, credentials and PC-connected proxy fields during the run.
            get { return this.deviceAccess; }
        }

        /// <summary>
        /// Gets the client request associated with this device request.
        /// </summary>
        public ClientRequest ClientRequest
        {
            get { return this.clientRequest; }
        }

        /// <summary>
        /// Gets the device identity resolved from this device request.
        /// </summary>
        public DeviceId DeviceId
        {
            // Null until ExecuteDiscovery completes a supported or in-process resolution; an
            // unsupported resolution returns before it is set.
            get { return this.deviceId; }
        }

        /// <summary>
        /// Gets the device response.
        /// </summary>
        public DeviceResponse DeviceResponse
        {
            get { return this.deviceResponse; }
        }

        /// <summary>
        /// Gets the model resolved from this device request.
        /// </summary>
        public DeviceInstance ModelId
        {
            // Returns the resolved DeviceInstance, which is null until ExecuteDiscovery or the
            // cloud-connected branch of NewExecute assigns it.
            get { return this.deviceInstance; }
        }

        /// <summary>
        /// Gets the request id.
        /// </summary>
        public Guid RequestId
        {
            get { return this.uniqueId; }
        }

        /// <summary>
        /// Gets the request status.
        /// </summary>
        public RequestStatusCode Status
        {
            get { return this.requestStatus; }
            // Execute and NewExecute set InProgress; the setter is public, so other code can
            // change the status too.
            set { this.requestStatus = value; }
        }

        internal IPing Pinger
        {
            get
            {
                // Lazily creates a default Pinger with a null argument on first use.
                return this.pinger ?? (this.pinger = new Pinger(null));
            }

            set
            {
                // Assigning null installs a new default Pinger, so the getter never returns null.
                this.pinger = value ?? new Pinger(null);
            }
        }

        internal bool IsDeviceManagedByDss()
        {
            // The answer is computed once per request and then served from the cache.
            if (this.checkedForManagedByDss)
            {
                return this.isManagedByDssResult;
            }

            // The flag is set before any network call, so if the pipeline throws, later calls
            // return the cached false without querying again.
            this.checkedForManagedByDss = true;
            this.isManagedByDssResult = false;

            // Needs deviceInstance, so this is only meaningful after discovery. A missing or
            // failed binding leaves the answer false.
            var eapBinding = BindingFactory.Instance.GetConfigItemBinding(this.deviceInstance, RequestOperationType.Get, "IsManagedByDss");
            if (eapBinding != null && eapBinding.BindStatus == ItemBindStatusType.ItemBindSucceeded)
            {
                IPipeline pipeline = PipelineFactory.Instance.BuildInternalPipeline(eapBinding.XFormId, this.Access, this.options);
                pipeline.ConfigItemResponse.Binding = eapBinding;
                pipeline.ConfigItemResponse.DeviceResponse = this.deviceResponse;
                string result = (string)pipeline.Execute();
                // Only a successful pipeline returning exactly "True" (case-sensitive) counts; any
                // other text, including "true", leaves the answer false.
                if (pipeline.Result == McoResultCode.Success && result == "True")
                {
                    this.isManagedByDssResult = true;
                }
            }

            return this.isManagedByDssResult;
        }

        /// <summary>
        /// Fill XMLOutputDoc with 
        /// 1) device's Model, Firmware
        /// 2) config item's value and result
        /// </summary>
        internal void UpdateXmlOutputDoc()
        {
            // The device element gets six identity fields that default to empty strings when the
            // model or the network model was not resolved.
            var deviceCodename = string.Empty;
            var deviceModel = string.Empty;
            var deviceFirmware = string.Empty;
            var networkCodename = string.Empty;
            var networkModel = string.Empty;
            var networkFirmware = string.Empty;

            // Creates the device element in the client response's XML output document; every child
            // below is added to it.
            var deviceRequest = this.clientRequest.ClientResponse.AddDeviceToXmlOutputDoc();

            var deviceInstance = this.ModelId;
            if (deviceInstance != null)
            {
                // Codename and firmware are filled only when a device model was resolved, and the
                // same rule applies to the network model below.
                if (!string.IsNullOrEmpty(deviceInstance.DeviceModel))
                {
                    deviceCodename = DeviceManager.Instance.GetModelCodeName(deviceInstance.DeviceModel);
                    deviceModel = deviceInstance.DeviceModel;
                    deviceFirmware = deviceInstance.DeviceFirmwareVersion;
                }

                if (!string.IsNullOrEmpty(deviceInstance.NetworkModel))
                {
                    networkCodename = DeviceManager.Instance.GetModelCodeName(deviceInstance.NetworkModel);
                    networkModel = deviceInstance.NetworkModel;
                    networkFirmware = deviceInstance.NetworkFirmwareVersion;
                }
            }

            deviceRequest.Add(
                new XElement("Address", this.Access.Address),
                new XElement("DeviceCodename", deviceCodename),
                new XElement("DeviceModel", deviceModel),
                new XElement("DeviceFirmware", deviceFirmware),
                new XElement("NetworkCodename", networkCodename),
                new XElement("NetworkModel", networkModel),
                new XElement("NetworkFirmware", networkFirmware));

            // One ConfigItem element is written per item response, keyed by its config item id.
            foreach (var configItem in this.deviceResponse.ConfigItemResponses)
            {
                string itemValue;

                // Mco value is null if not supported, so set itemValue as itemResponse Result=McoNotSupported
                if (configItem.Value.Result == McoResultCode.McoNotSupported)
                {
                    // Unsupported items have no value, so the result code's name is written in the
                    // value slot instead.
                    itemValue = configItem.Value.Result.ToString();
                }
                else
                {
                    // Encode values that start with a control character (<0x20)
                    itemValue = configItem.Value.Value as string;
                    // Only string values are written as values; a null or non-string value is
                    // replaced by the ResultReason name.
                    if (itemValue != null)
                    {
                        itemValue = (string)configItem.Value.Value;
                        // A value starting with a control character is escaped with
                        // XmlConvert.EncodeName, which writes such characters as _xHHHH_. For
                        // example, a value starting with U+0001 begins with _x0001_ after
                        // encoding.
                        if (!string.IsNullOrEmpty(itemValue) && itemValue[0] < ' ')
                        {
                            itemValue = XmlConvert.EncodeName(itemValue);
                        }

                        // Make sure Value is not too long for XML reader
                        if (itemValue != null && itemValue.Length > 128)
                        {
                            // A 200-character value is cut to its first 128 characters and given
                            // "..." at the end, so 131 characters are written.
                            itemValue = itemValue.Substring(0, 128);
                            itemValue += "...";
                        }
                    }
                    else
                    {
                        itemValue = configItem.Value.ResultReason.ToString();
                    }
                }

                var boundModel = string.Empty;
                // Items that never bound keep an empty bound model.
                if (configItem.Value.Binding != null)
                {
                    boundModel = configItem.Value.Binding.BoundIdentity;
                }

                string boundFirmware = string.Empty;
                // The bound firmware comes from whichever resolved model the binding matched. If
                // neither matches, it stays empty; when both models are empty, an empty bound
                // model matches the empty device model and the result is still empty.
                if (boundModel == deviceModel)
                {
                    boundFirmware = deviceFirmware;
                }
                else if (boundModel == networkModel)
                {
                    boundFirmware = networkFirmware;
                }

                deviceRequest.Add(new XElement(
                    "ConfigItem",
                    new XElement("BoundModel", boundModel),
                    new XElement("BoundFirmware", boundFirmware),
                    new XElement("ConfigItemId", configItem.Key),
                    new XElement("OperationType", configItem.Value.OperationType),
                    new XElement("PipelineXFormId", configItem.Value.PipelineXFormId),
                    new XElement("PipelineFingerprint", configItem.Value.PipelineFingerprint),
                    new XElement("Result", configItem.Value.Result.ToString()),
                    new XElement("ResultReason", configItem.Value.ResultReason.ToString()),
                    new XElement("Value", itemValue)));
            }
        }

        private void UpdateDeviceResponseWithPingStatus(PingStatus pingStatus)
        {
            // A failed ping sets both the device reason and the ping response, then returns;
            // Disabled or any other status changes nothing.
            if (pingStatus == PingStatus.Failed)
            {
                deviceResponse.Reason = DeviceResultReason.PingFailed;
                deviceResponse.AuthenticationResponses.PingResponse = CredentialAuthenticationResponse.Failed;
                return;
            }

            if (pingStatus == PingStatus.Success)
            {
                deviceResponse.AuthenticationResponses.PingResponse = CredentialAuthenticationResponse.Success;
            }
        }

        private bool HasSnmpReadAccess(DeviceAuthenticationResponse authenticationResponse)
        {
            // The SNMPv1 read-write write result is not part of this test, so write access alone
            // never counts as read access.
            return authenticationResponse.SnmpV1ReadResponse == CredentialAuthenticationResponse.Success ||
                   authenticationResponse.SnmpV1ReadWriteReadResponse == CredentialAuthenticationResponse.Success ||
                   authenticationResponse.SnmpV3Response == CredentialAuthenticationResponse.Success;
        }

        private static string GetDeviceIdentityString(DeviceResponse response)
        {
            string deviceIdentification = string.Empty;
            // An empty string is returned when the response has no request or no resolved
            // instance; LogExtraInfoOnFailedNone treats that as "do not log".
            if (response.DeviceRequest != null && response.DeviceRequest.deviceInstance != null)
            {
                // Each missing model or firmware field leaves an empty slot between the spaces,
                // but the support flag is always present, so the result is non-empty whenever an
                // instance exists.
                deviceIdentification = string.Format("{0} {1} {2} {3} {4}",
                    string.IsNullOrEmpty(response.DeviceRequest.deviceInstance.DeviceModel) ? string.Empty : "Device Model:" + response.DeviceRequest.deviceInstance.DeviceModel,
                    string.IsNullOrEmpty(response.DeviceRequest.deviceInstance.DeviceFirmwareVersion) ? string.Empty : "Device FW Version:" + response.DeviceRequest.deviceInstance.DeviceFirmwareVersion,
                    string.IsNullOrEmpty(response.DeviceRequest.deviceInstance.NetworkModel) ? string.Empty : "NIC Model:" + response.DeviceRequest.deviceInstance.NetworkModel,
                    string.IsNullOrEmpty(response.DeviceRequest.deviceInstance.NetworkFirmwareVersion) ? string.Empty : "NIC FW Version:" + response.DeviceRequest.deviceInstance.NetworkFirmwareVersion,
                    "Device is Supported: " + response.DeviceRequest.deviceInstance.IsSupported);
            }

            return deviceIdentification;
        }

        private static void LogExtraInfoOnFailedNone(DeviceResponse response)
        {
            var additionInfo = new StringBuilder(string.Empty);
            // Only a completed response is examined; any other status logs nothing.
            if (response != null && response.Status == DeviceRequestStatus.Complete)
            {
                if (response.Result == DeviceResultCode.DeviceSupported && response.ConfigItemResponses != null)
                {
                    foreach (var itemResponse in response.ConfigItemResponses)
                    {
                        // Collects the items that failed with reason None. For example, two such
                        // items add two lines, each giving the config item id, the result code and
                        // the reason.
                        if (itemResponse.Value != null && itemResponse.Value.Result == McoResultCode.Failed && itemResponse.Value.ResultReason == McoResultReason.None)
                        {
                            additionInfo.Append(Environment.NewLine);
                            additionInfo.Append(" ConfigItem=" + itemResponse.Key +
                                                " ResultCode=" + itemResponse.Value.Result +
                                                " ResultReason=" + itemResponse.Value.ResultReason);
                        }
                    }
                }

                var deviceIdentification = DeviceRequest.GetDeviceIdentityString(response);

                // Logs only when at least one such item was found and the device identity string
                // was built.
                if (deviceIdentification != string.Empty && additionInfo.ToString() != string.Empty)
                {
                    PipelineLog.InfoFormat("Encountered ConfigItemResponse with Failed/None for {0} {1}",
                        deviceIdentification, additionInfo);
                }
            }
        }

        /// <summary>
        /// Determine the correct processing flow for the item.  If it fails it should have already
        /// been added to the placement list.  Otherwise it hasn't been determined yet.  If it's
        /// dependencies have been determined the item will be put in the correct list and returned.
        /// If it's dependencies have not been determined then the dependencies are determined and
        /// a single recusion step is done for each dependency.  
        /// </summary>
        /// <param name="requestToAdd"></param>
        /// <param name="processedItems"></param>
        /// <param name="toBeProcessedItems"></param>
        /// <param name="itemAdded"></param>
        /// <returns></returns>
        private bool AddDependentItemToList(ItemPlacementInfo requestToAdd, Dictionary<string, ItemPlacementInfo> processedItems, Dictionary<string, ItemPlacementInfo> toBeProcessedItems, out ItemPlacementInfo itemAdded)
        {
            // Places a dependent item after working out the dependency that decides its position.
            // Pending dependencies are placed first by recursion, already placed ones are used as
            // they are, and ids found in neither map are ignored. lastDependentPlacement ends up
            // as the GetLastDependency winner among all found dependencies.
            itemAdded = null;
            var hasDependency = false;
            var result = false;
            ItemPlacementInfo lastDependentPlacement = null;

            foreach (var dependency in requestToAdd.ConfigItem.ItemDependencies)
            {
                var dependentResult = false;
                ItemPlacementInfo currentPlacement;

                //the dependent has not been processed yet.  Try adding it
                if (toBeProcessedItems.TryGetValue(dependency, out currentPlacement))
                {
                    // The recursive call either returns true with the dependency now placed, or
                    // throws; on success currentPlacement is the dependency's placement, with its
                    // ListName set.
                    dependentResult = this.AddDependentItemToList(currentPlacement, processedItems, toBeProcessedItems, out currentPlacement);
                }
                else if (processedItems.TryGetValue(dependency, out currentPlacement))
                {
                    // Dependencies placed earlier, including the postponed Fips140Enabled entry,
                    // count as found without further work.
                    dependentResult = true;
                }

                // find the latest dependency
                if (lastDependentPlacement == null && dependentResult)
                {
                    // The first found dependency seeds the comparison, and hasDependency is true
                    // only when at least one dependency was found in either map.
                    lastDependentPlacement = currentPlacement;
                    hasDependency = true;
                }
                else if (dependentResult)
                {
                    // Every later dependency is compared with the current winner using the list
                    // and index rules in GetLastDependency.
                    lastDependentPlacement = this.GetLastDependency(currentPlacement, lastDependentPlacement);
                }
            }

            // The item's own list, computed from its id, access flag and requested value; this can
            // only be the pre, main or post list, and anything else throws inside
            // GetPipelineListForRequest.
            var listName = this.GetPipelineListForRequest(requestToAdd.Request, requestToAdd.ConfigItem);

            // if there were no dependencies then we can add the item to the natural list based on its own type
            // if the item is in the main list, then any item can be depended on
            if (!hasDependency || listName.Equals(MainItemList))
            {
                // Appended to the end of its own list, which keeps the recursion order:
                // dependencies placed by recursion end up before it.
                result = this.AddToNaturalList(requestToAdd, processedItems, toBeProcessedItems);
            }
            // the pre list has dependencies, therefore it must itself be an access item and can only be dependent on other access items.
            else if (listName.Equals(PreItemList))
            {
                // A pre-list item with dependencies is accepted only when its deciding dependency
                // is an access item. Otherwise the EapException names both ids, and Execute or
                // NewExecute report it as UnknownException.
                if (lastDependentPlacement?.ConfigItem != null && lastDependentPlacement.ConfigItem.IsAccessItem)
                {
                    result = this.AddToNaturalList(requestToAdd, processedItems, toBeProcessedItems);
                }
                else
                {
                    throw new EapException("Access item " + requestToAdd.Request.ConfigItemId + " has dependency on non-access item " + (lastDependentPlacement?.Request != null ? lastDependentPlacement.Request.ConfigItemId : "NULL_LASTDEPENDENTPLACEMENT"));
                }
            }
            // no matter what, the last dependency is in the pre list, so we can just add to the pre list
            else if (lastDependentPlacement != null && lastDependentPlacement.ListName.Equals(PreItemList))
            {
                // The item's own list is the post list here, and its deciding dependency sits in
                // the pre list, so simply appending it to the post list is enough.
                result = this.AddToNaturalList(requestToAdd, processedItems, toBeProcessedItems);
            }
            // no matter what the last dependency is in the post list so we are dependent on an item that must be removed.
            else if (lastDependentPlacement != null && lastDependentPlacement.ListName.Equals(PostItemList))
            {
                // reset the list name for the readd
                requestToAdd.ListName = PostItemList;
                // Both the item and its deciding dependency belong to the post list, so the item
                // is inserted just before that dependency instead of being appended. For example,
                // post list [X, Y] with item Z depending on Y becomes [X, Z, Y].
                var postList = this.GetPipelineList(requestToAdd.ListName);

                // remove the dependent item before the item that we we are the depenedent of
                postList.Insert(postList.IndexOf(lastDependentPlacement.Request), requestToAdd.Request);
                // The item is marked placed by hand here, because this branch bypasses
                // AddToNaturalList.
                processedItems.Add(requestToAdd.Request.ConfigItemId, requestToAdd);
                toBeProcessedItems.Remove(requestToAdd.Request.ConfigItemId);

                result = true;
            }
            else
            {
                // Reached when a post-list item's deciding dependency sits in the main list.
                throw new EapException("Access item " + requestToAdd.Request.ConfigItemId + " has dependency on non-access item " + (lastDependentPlacement?.Request != null ? lastDependentPlacement.Request.ConfigItemId : "NULL_LASTDEPENDENTPLACEMENT"));
            }

            if (result)
            {
                // The placement is returned through the out parameter so that a recursive caller
                // can compare it with its other dependencies.
                itemAdded = requestToAdd;
            }

            return result;
        }

        private bool AddToNaturalList(ItemPlacementInfo requestToAdd, Dictionary<string, ItemPlacementInfo> processedItems, Dictionary<string, ItemPlacementInfo> toBeProcessedItems)
        {
            // ListName is recomputed and stored on the placement, so later GetLastDependency calls
            // can read it.
            requestToAdd.ListName = this.GetPipelineListForRequest(requestToAdd.Request, requestToAdd.ConfigItem);
            var originList = this.GetPipelineList(requestToAdd.ListName);

            // add to natural list
            originList.Add(requestToAdd.Request);

            // Don't add an item twice
            processedItems.Add(requestToAdd.Request.ConfigItemId, requestToAdd);

            // Remove an item that has been processed
            toBeProcessedItems.Remove(requestToAdd.Request.ConfigItemId);
            // Dictionary.Add above throws if the id is already in processedItems, so two requests
            // with the same config item id cannot both be placed this way.
            return true;
        }

        private void ConstructLedmMcoPipelines(List<ConfigItemRequest> ciList)
        {
            // Set the default device result to Incomplete
            this.deviceResponse.Result = DeviceResultCode.InProcess;

            // Clear the pipelines
            this.pipelineList.Clear();

            PipelineLog.Debug("++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
            PipelineLog.Debug("++  Begin Pipeline LEDM MCO Construction Phase                                      ++");
            PipelineLog.Debug("++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");

            // One binding is looked up for the whole group, using the first item's operation type,
            // so the group is expected to share one operation type.
            var bindResult = BindingFactory.Instance.GetConfigItemBinding(this.deviceInstance, ciList[0].XFormType, HttpMcoBinding);

            if (bindResult.BindStatus != ItemBindStatusType.ItemBindSucceeded)
            {
                var resultCode = McoResultCode.Failed;

                // Binding statuses not listed in the cases keep the Failed default, which is then
                // applied to every item in the group.
                switch (bindResult.BindStatus)
                {
                    case ItemBindStatusType.ItemBindFailedItemUnknown:
                        resultCode = McoResultCode.McoNotFound;
                        break;

                    case ItemBindStatusType.ItemBindSucceededItemExcludedOnDevice:
                    case ItemBindStatusType.ItemBindFailedNotSupportedOnDevice:
                    case ItemBindStatusType.ItemUnbound:
                        resultCode = McoResultCode.McoNotSupported;
                        break;
                    case ItemBindStatusType.ItemBindFailedXformTypeNotSupported:
                        resultCode = McoResultCode.TransformNotSupported;
                        break;
                }

                // Set result of all item requests in group
                foreach (var request in ciList)
                {
                    request.Response.Result = resultCode;
                }

                // pipelineList has already been cleared, so the following ExecutePipelines call
                // runs nothing for this group.
                return;
            }

            // A single internal config item carries the binding for the batch; the real items
            // travel as the McoItems parameter, which UpdateConfigItemResponseResultReasonForMco
            // reads back.
            var mcoConfigItem = new ConfigItem("LEDM_MCO (internal)", ConfigItemType.EapItem);
            var eapBinding = bindResult as DatBindResult;
            var configItemCollectionResponse = new ConfigItemRequest(mcoConfigItem);
            configItemCollectionResponse.Response.Binding = eapBinding;

            // Construct the pipeline
            var pipeline = PipelineFactory.Instance.BuildPipeline(eapBinding.XFormId, this.Access, configItemCollectionResponse, this.options);
            // This pipeline's response is given a new DeviceResponse rather than the shared one,
            // as in the WS and CDM builders; the SNMP builder links the shared one.
            pipeline.ConfigItemResponse.DeviceResponse = new DeviceResponse(this);
            
            PipelineLog.Debug("DeviceRequest.ConstructLedmMcoPipelines DeviceResponse.ResultCode=" + pipeline.ConfigItemResponse.DeviceResponse.Result);

            var parameters = new Dictionary<string, dynamic>
            {
                { "McoItems", ciList }
            };

            pipeline.AddParameters(parameters);

            this.pipelineList.Add(pipeline);
        }

        private void ConstructPipelines(List<ConfigItemRequest> ciList)
        {
            // Set the default device result to Incomplete
            this.deviceResponse.Result = DeviceResultCode.InProcess;

            // Clear the pipelines
            pipelineList.Clear();

            PipelineLog.Debug("++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
            PipelineLog.Debug("++  Begin Pipeline CI Construction Phase                                      ++");
            PipelineLog.Debug("++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");

            foreach (var ci in ciList)
            {
                PipelineLog.Debug("------------------------------------------------------------");

                // Bound with the item's own operation type, so Get and Set items in one list can
                // bind differently.
                var bindResult = BindingFactory.Instance.GetConfigItemBinding(this.deviceInstance, ci.XFormType, ci.ConfigItemId);
                if (bindResult.BindStatus != ItemBindStatusType.ItemBindSucceeded)
                {
                    // Statuses not covered by the cases leave the item's result as it was; in
                    // every case the item gets no pipeline and is skipped.
                    switch (bindResult.BindStatus)
                    {
                        case ItemBindStatusType.ItemBindFailedItemUnknown:
                            ci.Response.Result = McoResultCode.McoNotFound;
                            break;

                        case ItemBindStatusType.ItemBindSucceededItemExcludedOnDevice:
                        case ItemBindStatusType.ItemBindFailedNotSupportedOnDevice:
                        case ItemBindStatusType.ItemUnbound:
                            ci.Response.Result = McoResultCode.McoNotSupported;
                            break;

                        case ItemBindStatusType.ItemBindFailedXformTypeNotSupported:
                            ci.Response.Result = McoResultCode.TransformNotSupported;
                            break;
                    }

                    continue;
                }

                var eapBinding = bindResult as DatBindResult;
                // Storing the binding on the item response is what Execute's IPv4 re-validation
                // later reads from the first response.
                ci.Response.Binding = eapBinding;

                // Construct the pipeline
                var pipeline = PipelineFactory.Instance.BuildPipeline(eapBinding.XFormId, this.Access, ci, this.options);

                // Add the pipeline
                pipelineList.Add(pipeline);
            }
        }

        private void ConstructSnmpMcoPipelines(List<ConfigItemRequest> ciList)
        {
            // Set the default device result to Incomplete
            deviceResponse.Result = DeviceResultCode.InProcess;

            // Clear the pipelines
            pipelineList.Clear();

            PipelineLog.Debug("++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
            PipelineLog.Debug("++  Begin Pipeline SNMP MCO Construction Phase                                      ++");
            PipelineLog.Debug("++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");

            // Same grouping as the LEDM builder, but the lookup uses the SNMP MCO binding key.
            var bindResult = BindingFactory.Instance.GetConfigItemBinding(this.deviceInstance, ciList[0].XFormType, SnmpMcoBinding);

            if (bindResult.BindStatus != ItemBindStatusType.ItemBindSucceeded)
            {
                var resultCode = McoResultCode.Failed;

                switch (bindResult.BindStatus)
                {
                    case ItemBindStatusType.ItemBindFailedItemUnknown:
                        resultCode = McoResultCode.McoNotFound;
                        break;

                    case ItemBindStatusType.ItemBindSucceededItemExcludedOnDevice:
                    case ItemBindStatusType.ItemBindFailedNotSupportedOnDevice:
                    case ItemBindStatusType.ItemUnbound:
                        resultCode = McoResultCode.McoNotSupported;
                        break;
                    case ItemBindStatusType.ItemBindFailedXformTypeNotSupported:
                        resultCode = McoResultCode.TransformNotSupported;
                        break;
                }

                // Set result of all item requests in group
                foreach (var request in ciList)
                {
                    request.Response.Result = resultCode;
                }

                return;
            }

            var mcoConfigItem = new ConfigItem("Snmp_MCO (internal)", ConfigItemType.EapItem);
            var eapBinding = bindResult as DatBindResult;
            var configItemCollectionResponse = new ConfigItemRequest(mcoConfigItem);
            configItemCollectionResponse.Response.Binding = eapBinding;

            // Construct the pipeline
            var pipeline = PipelineFactory.Instance.BuildPipeline(eapBinding.XFormId, this.Access, configItemCollectionResponse, this.options);
            // Unlike the WS, LEDM and CDM builders, the SNMP batch pipeline reports into the
            // shared device response.
            pipeline.ConfigItemResponse.DeviceResponse = this.deviceResponse;

            PipelineLog.Debug("DeviceRequest.ConstructSnmpMcoPipelines DeviceResponse.ResultCode=" + pipeline.ConfigItemResponse.DeviceResponse.Result);

            var parameters = new Dictionary<string, dynamic>()
            {
                { "McoItems", ciList }
            };
            pipeline.AddParameters(parameters);

            // Add the pipeline
            pipelineList.Add(pipeline);
        }

        private void ConstructWsMcoPipelines(List<ConfigItemRequest> ciList)
        {
            // Set the default device result to Incomplete
            this.deviceResponse.Result = DeviceResultCode.InProcess;

            // Clear the pipelines
            pipelineList.Clear();

            PipelineLog.Debug("++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
            PipelineLog.Debug("++  Begin Pipeline WS MCO Construction Phase                                      ++");
            PipelineLog.Debug("++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");

            // The WS builder looks up the same HTTP MCO binding key as the LEDM builder; only the
            // item list and the internal item name differ.
            var bindResult = BindingFactory.Instance.GetConfigItemBinding(this.deviceInstance, ciList[0].XFormType, HttpMcoBinding);

            if (bindResult.BindStatus != ItemBindStatusType.ItemBindSucceeded)
            {
                var resultCode = McoResultCode.Failed;

                switch (bindResult.BindStatus)
                {
                    case ItemBindStatusType.ItemBindFailedItemUnknown:
                        resultCode = McoResultCode.McoNotFound;
                        break;

                    case ItemBindStatusType.ItemBindSucceededItemExcludedOnDevice:
                    case ItemBindStatusType.ItemBindFailedNotSupportedOnDevice:
                    case ItemBindStatusType.ItemUnbound:
                        resultCode = McoResultCode.McoNotSupported;
                        break;
                    case ItemBindStatusType.ItemBindFailedXformTypeNotSupported:
                        resultCode = McoResultCode.TransformNotSupported;
                        break;
                }

                // Set result of all item requests in group
                foreach (var request in ciList)
                {
                    request.Response.Result = resultCode;
                }

                return;
            }

            var mcoConfigItem = new ConfigItem("WS_MCO (internal)", ConfigItemType.EapItem);
            var eapBinding = bindResult as DatBindResult;
            var configItemCollectionResponse = new ConfigItemRequest(mcoConfigItem);
            configItemCollectionResponse.Response.Binding = eapBinding;

            // Construct the pipeline
            var pipeline = PipelineFactory.Instance.BuildPipeline(eapBinding.XFormId, this.Access, configItemCollectionResponse, this.options);
            pipeline.ConfigItemResponse.DeviceResponse = new DeviceResponse(this);

            PipelineLog.Debug("DeviceRequest.ConstructWsMcoPipelines DeviceResponse.ResultCode=" + pipeline.ConfigItemResponse.DeviceResponse.Result);

            var parameters = new Dictionary<string, dynamic>()
            {
                { "McoItems", ciList }
            };
            pipeline.AddParameters(parameters);

            // Add the pipeline
            pipelineList.Add(pipeline);
        }

        private void ConstructCdmMcoPipelines(List<ConfigItemRequest> ciList)
        {
            // Set the default device result to Incomplete
            this.deviceResponse.Result = DeviceResultCode.InProcess;

            // Clear the pipelines
            pipelineList.Clear();

            PipelineLog.Debug("++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
            PipelineLog.Debug("++  Begin Pipeline CDM MCO Construction Phase                                      ++");
            PipelineLog.Debug("++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");

            // Bound through the CDM MCO binding key; failure handling and batching match the other
            // MCO builders.
            var bindResult = BindingFactory.Instance.GetConfigItemBinding(deviceInstance, ciList[0].XFormType, CdmMcoBinding);

            if (bindResult.BindStatus != ItemBindStatusType.ItemBindSucceeded)
            {
                var resultCode = McoResultCode.Failed;

                switch (bindResult.BindStatus)
                {
                    case ItemBindStatusType.ItemBindFailedItemUnknown:
                        resultCode = McoResultCode.McoNotFound;
                        break;

                    case ItemBindStatusType.ItemBindSucceededItemExcludedOnDevice:
                    case ItemBindStatusType.ItemBindFailedNotSupportedOnDevice:
                    case ItemBindStatusType.ItemUnbound:
                        resultCode = McoResultCode.McoNotSupported;
                        break;

                    case ItemBindStatusType.ItemBindFailedXformTypeNotSupported:
                        resultCode = McoResultCode.TransformNotSupported;
                        break;
                }

                // Set result of all item requests in group
                foreach (var request in ciList)
                {
                    request.Response.Result = resultCode;
                }

                return;
            }

            var mcoConfigItem = new ConfigItem("CDM_MCO (internal)", ConfigItemType.EapItem);
            var eapBinding = bindResult as DatBindResult;
            var configItemCollectionResponse = new ConfigItemRequest(mcoConfigItem);
            configItemCollectionResponse.Response.Binding = eapBinding;

            // Construct the pipeline
            var pipeline = PipelineFactory.Instance.BuildPipeline(eapBinding.XFormId, this.Access, configItemCollectionResponse, this.options);
            pipeline.ConfigItemResponse.DeviceResponse = new DeviceResponse(this);

            PipelineLog.Debug("DeviceRequest.ConstructCdmMcoPipelines DeviceResponse.ResultCode=" + pipeline.ConfigItemResponse.DeviceResponse.Result);

            var parameters = new Dictionary<string, dynamic>()
            {
                { "McoItems", ciList }
            };
            pipeline.AddParameters(parameters);

            // Add the pipeline
            pipelineList.Add(pipeline);
        }

        private void CreatePipelineConstructionLists(ICollection<string> excludeList)
        {
            // Sorts every non-excluded request into one of seven lists. MCO items are routed by
            // identifier type, Get items and unknown items go to main, independent items go to
            // their own list at once, and dependent items are placed afterwards by
            // AddDependentItemToList. Fips140Enabled is held back and placed last.
            ItemPlacementInfo currentItemPlacementInfo;
            var fipsRequest = default(ItemPlacementInfo);
            var processedItems = new Dictionary<string, ItemPlacementInfo>();
            var itemsToBeProcessed = new Dictionary<string, ItemPlacementInfo>();

            // Create construction lists
            this.pipelineConstructionLists.Clear();
            // All seven keys are added on every call, even when a list stays empty, so the
            // callers' loops always visit seven lists.
            this.pipelineConstructionLists.Add(PreItemList, new List<ConfigItemRequest>());
            this.pipelineConstructionLists.Add(MainItemList, new List<ConfigItemRequest>());
            this.pipelineConstructionLists.Add(PostItemList, new List<ConfigItemRequest>());
            this.pipelineConstructionLists.Add(WsMcoItemList, new List<ConfigItemRequest>());
            this.pipelineConstructionLists.Add(LedmMcoItemList, new List<ConfigItemRequest>());
            this.pipelineConstructionLists.Add(SnmpMcoItemList, new List<ConfigItemRequest>());
            this.pipelineConstructionLists.Add(CdmMcoitemList, new List<ConfigItemRequest>());

            // Build construction lists
            foreach (var ci in ciRequests)
            {
                // Determine if the item should be excluded from results
                if (excludeList.Contains(ci.ConfigItemId))
                {
                    // The ids to skip come from the request optimizer; excluded items get no list
                    // and therefore no pipeline.
                    continue;
                }

                #region Process MCO items
                if (ci.ConfigItemType == ConfigItemType.McoItem)
                {
                    object metadata;
                    // Missing or wrongly typed metadata throws a plain Exception, which ends the
                    // run through the general catch as UnknownException.
                    ci.ConfigItem.Parameters.TryGetValue("McoMetadata", out metadata);

                    if (metadata == null)
                    {
                        // Generate some type of failed exception
                        throw new Exception("TODO: Generate Invalid MCO Request");
                    }

                    var mcoMetadata = metadata as McoMetadata;

                    if (mcoMetadata == null)
                    {
                        // Throw an exception
                        throw new Exception("TODO: Generate exception for no mco metadata.");
                    }

                    // Identifier types other than the four handled here leave the switch and go on
                    // through the ordinary Get, binding and dependency handling below.
                    switch (mcoMetadata.Identifier.Type)
                    {
                        case IdentifierType.WSXPath:
                            {
                                this.GetPipelineList(WsMcoItemList).Add(ci);
                                continue;
                            }

                        case IdentifierType.SnmpOId:
                            {
                                this.GetPipelineList(SnmpMcoItemList).Add(ci);
                                continue;
                            }

                        case IdentifierType.LedmXPath:
                            {
                                this.GetPipelineList(LedmMcoItemList).Add(ci);
                                continue;
                            }

                        case IdentifierType.CdmPath:
                            {
                                this.GetPipelineList(CdmMcoitemList).Add(ci);
                                continue;
                            }
                    }
                }

                #endregion

                // Get requests are never ordered by dependencies; they all go to the main list in
                // request order.
                if (ci.XFormType == RequestOperationType.Get)
                {
                    this.GetPipelineList(MainItemList).Add(ci);
                    continue;
                }

                ItemConfigOz itemConfig;
                // Looks up the item's static configuration by id, independent of the device; false
                // means the id is unknown.
                var wasBound = BindingFactory.Instance.GetConfigItem(ci.ConfigItemId, out itemConfig);

                if (!wasBound)
                {
                    // Unknown config item
                    this.GetPipelineList(MainItemList).Add(ci);
                    // Unknown ids still get a main-list slot, so their binding failure is recorded
                    // when the pipelines are built.
                    continue;
                }

                // the item is marked independent and can be added now
                if (!itemConfig.IsDependentItem)
                {
                    currentItemPlacementInfo = new ItemPlacementInfo();
                    // Independent items are placed right away in request order, and their
                    // placements become available for the dependent items handled below.
                    currentItemPlacementInfo.ListName = this.GetPipelineListForRequest(ci, itemConfig);

                    var destList = this.GetPipelineList(currentItemPlacementInfo.ListName);
                    destList.Add(ci);
                    currentItemPlacementInfo.ConfigItem = itemConfig;
                    currentItemPlacementInfo.Request = ci;
                    // Throws ArgumentException if two independent requests share a config item id.
                    processedItems.Add(ci.ConfigItemId, currentItemPlacementInfo);
                }
                else
                {
                    currentItemPlacementInfo = new ItemPlacementInfo();
                    currentItemPlacementInfo.ConfigItem = itemConfig;
                    currentItemPlacementInfo.Request = ci;
                    // Dependent items wait here until every independent item is placed, so the
                    // dependency lookups can find them.
                    itemsToBeProcessed.Add(ci.ConfigItemId, currentItemPlacementInfo);
                }
            }

            // Each pass removes at least one pending entry, either directly or through
            // AddDependentItemToList, which also removes any dependencies it places; a placement
            // that fails throws rather than looping.
            while (itemsToBeProcessed.Count > 0)
            {
                // Takes whichever pending entry the dictionary yields first; the final order comes
                // from the dependency rules, not from this choice.
                currentItemPlacementInfo = itemsToBeProcessed.Values.First();

                //postpone the fips config item for now.
                if (currentItemPlacementInfo.Request.ConfigItemId.Equals("Fips140Enabled"))
                {
                    // Fips140Enabled is marked processed without a list name, so items depending
                    // on it count it as found, and its own position is chosen below.
                    fipsRequest = currentItemPlacementInfo;
                    itemsToBeProcessed.Remove(currentItemPlacementInfo.Request.ConfigItemId);
                    processedItems.Add(currentItemPlacementInfo.Request.ConfigItemId, currentItemPlacementInfo);
                }
                else
                {
                    this.AddDependentItemToList(currentItemPlacementInfo, processedItems, itemsToBeProcessed, out currentItemPlacementInfo);
                }
            }

            // if the fips item is there then add it to the pre or post list as necessary, which is based on the setting
            if (fipsRequest != null)
            {
                // The requested value must be a non-empty string that bool.Parse accepts; an empty
                // value throws EapException here, and a value such as "yes" makes bool.Parse throw
                // FormatException.
                if (string.IsNullOrEmpty(fipsRequest.Request.Value as string))
                {
                    PipelineLog.Error("DeviceRequest.CreatePipelineList failed to parse a bool value for FipsPlacement");
                    throw new EapException("DeviceRequest.CreatePipelineList failed to parse a bool value for FipsPlacement");
                }

                // True puts FIPS last of all, at the end of the post list; false puts it first of
                // all, at index 0 of the pre list, ahead even of the password complexity items.
                if (bool.Parse((string)fipsRequest.Request.Value))
                {
                    this.GetPipelineList(PostItemList).Add(fipsRequest.Request);
                }
                else
                {
                    this.GetPipelineList(PreItemList).Insert(0, fipsRequest.Request);
                }
            }
        }

        private void DelayForRetry()
        {
            // Logs whole seconds, so a 6000 ms delay is shown as 6.
            PipelineLog.DebugFormat("Pausing for {0} seconds before retry - the device is resting.", retryDelay / 1000);
            // Blocks this worker thread for the full delay through ThreadManager.Sleep.
            ThreadManager.Sleep(retryDelay, "phase=model resolution or item execution, step=retry delay");

            // Increase the delay exponentially
            this.retryDelay += this.retryDelay;

            // The limit is InitialRetryDelay times RetryLimit, plus 1. With RetryLimit 3 the limit
            // is 9001: the first pause of 3000 doubles to 6000 and is kept, the pause of 6000
            // doubles to 12000 and is reset to 3000, so pauses alternate between 3 s and 6 s. With
            // RetryLimit 0 every pause is 3 s.
            if (retryDelay > InitialRetryDelay * options.RetryLimit + 1)
            {
                this.retryDelay = InitialRetryDelay;
            }
        }

        /// <summary>
        /// Resolves the device and gathers identity and credential facts about it. Returns true
        /// once deviceInstance is set, and false after a handled timeout, SNMPv3 or OAuth failure
        /// whose result is already recorded. Other exceptions propagate to the caller's catch
        /// blocks.
        /// </summary>
        private bool ExecuteDiscovery()
        {
            //Start the stop watch
            Stopwatch sw = new Stopwatch();

            PipelineLog.Debug("++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
            PipelineLog.Debug("++  Begin Pipeline Discovery Phase                                            ++");
            PipelineLog.Debug("++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");

            try
            {
                // Timing covers the LEDM proxy queries, model resolution and the follow-up checks;
                // the finally block logs it for every outcome.
                sw.Start();

                PipelineLog.DebugFormat("DeviceRequest.Options.WhiteListSetting = {0}", this.options.WhiteListSetting);
                PipelineLog.DebugFormat("DeviceRequest.Options.BlackListSetting = {0}", this.options.BlackListSetting);

                // Determine port and access method for LEDM PC Connected devices

                if (Access.UseLedmDiscovery && Access.IsPcConnected && Access.PcConnectedAccess.IsLedmProxy)
                {
                    // The port pipeline's text is parsed with the invariant culture. A null result
                    // gives port 0, and non-numeric text throws FormatException, which this method
                    // does not catch.
                    var pipeline = PipelineFactory.Instance.BuildInternalPipeline("GetLedmProxyPort", Access, options);
                    var portResult = (string)pipeline.Execute();
                    Access.PcConnectedAccess.LedmProxyPort = Convert.ToInt32(portResult, CultureInfo.InvariantCulture);

                    pipeline = PipelineFactory.Instance.BuildInternalPipeline("GetLedmProxyMcid", Access, options);
                    var mcidResult = (string)pipeline.Execute();
                    // When the LEDM proxy returns exactly this string, the CDM MCID pipeline is
                    // asked instead and its result is stored.
                    if (mcidResult == "MCType:|MCLevel:|MCVersion:")
                    {
                        pipeline = PipelineFactory.Instance.BuildInternalPipeline("GetCdmMcid", Access, options);
                        mcidResult = (string)pipeline.Execute();
                    }

                    Access.PcConnectedAccess.MCID = mcidResult;

                    pipeline = PipelineFactory.Instance.BuildInternalPipeline("GetLedmProxyUuid", Access, options);
                    // The LEDM proxy port, MCID and UUID are all stored on the PC-connected access
                    // before model resolution, which is given this same access object.
                    Access.PcConnectedAccess.LedmPrefixUUID = (string)pipeline.Execute();
                }
                                
                // Resolve the device model
                this.deviceInstance = BindingFactory.Instance.GetDeviceBinding(this.Access, this.options);

                // Stop discovery if a device model cannot be resolved
                if (deviceInstance.SupportStatus != DeviceResultCode.InProcess && deviceInstance.SupportStatus != DeviceResultCode.DeviceSupported)
                {
                    // Statuses other than InProcess or DeviceSupported end discovery early but
                    // still return true, so the caller reports the status. deviceId, ModelId and
                    // the credential checks below are left unset.
                    PipelineLog.Error("src=" + "DeviceRequest" + ", method=" + "ExecuteDiscovery" + ", message=Failed to resolve a device, address=" + this.Access.Address +
                                      (string.IsNullOrEmpty(this.deviceInstance.DeviceModelRaw) ? "" : ", raw model=" + this.deviceInstance.DeviceModelRaw));
                    return true;
                }

                // Update the default Admin username
                CheckAdminUserName(this.deviceAccess, this.deviceInstance);

                // Update unspecified values in the resolved instance
                GetDeviceFirmwareVersion(this.deviceInstance);
                // Fills the MAC address into the network and device identities;
                // GetDeviceFirmwareVersion, called just before, has already filled the firmware
                // version when one could be read.
                GetMacAddress(this.deviceInstance);

                // Update some information about the device
                deviceInstance.SnmpVersionSupport = GetSnmpVersionSupport();
                // The read-only flag is set when the version support text starts with "V1RO" in
                // any letter case, for example "v1ro". An empty result from a failed query gives
                // false.
                deviceInstance.IsDeviceSnmpReadOnly = deviceInstance.SnmpVersionSupport != null && deviceInstance.SnmpVersionSupport.ToUpperInvariant().StartsWith("V1RO");
                // Wakes the device if it reports being asleep; any failure there is swallowed, so
                // it never stops discovery.
                CheckSleepState(this.deviceAccess);

                // Update validation results
                deviceResponse.AuthenticationResponses.SnmpV3Enabled = deviceInstance.SnmpVersionSupport != null && deviceInstance.SnmpVersionSupport.ToUpperInvariant().Contains("V3NA") ? false : true;
                // SnmpV3Enabled, set just above, is false only when the version text contains
                // "V3NA"; empty or null text leaves SNMPv3 reported as enabled.
                deviceResponse.AuthenticationResponses.SnmpV1ReadOnlyMode = deviceInstance.IsDeviceSnmpReadOnly;

                // Same OAuth gate as ShouldValidateCredentials, but without the WPP check and
                // without VerifyReadAccess as a trigger.
                if (string.IsNullOrEmpty(this.deviceAccess.Credentials?.OAuthToken) || this.deviceAccess.ManageOAuth)
                {
                    if (this.options.VerifyCredentials || this.options.VerifyAdminReadAccess)
                    {
                        // Given the outer condition, this reduces to VerifyCredentials: with only
                        // VerifyAdminReadAccess set, the write check is skipped and only the admin
                        // check runs.
                        if (this.options.VerifyCredentials || !this.options.VerifyAdminReadAccess)
                        {
                            // Read-only devices are reported as Disabled without a network write
                            // test; otherwise the write check reuses the earlier read-write read
                            // result and the configured retry limit.
                            deviceResponse.AuthenticationResponses.SnmpV1ReadWriteWriteResponse = deviceInstance.IsDeviceSnmpReadOnly ? CredentialAuthenticationResponse.Disabled : new CredentialValidator().CheckSnmpV1ReadWriteWrite(this.deviceAccess, options.SnmpTimeout, deviceResponse.AuthenticationResponses.SnmpV1ReadWriteReadResponse, options.RetryLimit).AuthenticationResponse;

                            if (this.deviceAccess.Credentials != null)
                            {
                                // The write result is also pushed into the credentials object,
                                // which travels with the DeviceAccess into later requests.
                                this.deviceAccess.Credentials.SetSnmpReadWriteWriteStatus(deviceResponse.AuthenticationResponses.SnmpV1ReadWriteWriteResponse);
                            }
                        }

                        deviceResponse.AuthenticationResponses.AdminResponse = this.CheckHttpCredential();
                        // An Inconclusive answer is retried once after waiting
                        // VerifyAdminRetrySleepDelay milliseconds; any negative delay disables the
                        // retry, and 0 retries at once.
                        if (options.VerifyAdminRetrySleepDelay > -1 && deviceResponse.AuthenticationResponses.AdminResponse == CredentialAuthenticationResponse.Inconclusive)
                        {
                            ThreadManager.Sleep(options.VerifyAdminRetrySleepDelay, "phase=admin credential verify, step=check Admin");
                            PipelineLog.Debug("DAT DeviceAuthenticationResponse AdminResponse is Inconclusive. Hence retring with ms" + options.VerifyAdminRetrySleepDelay);
                            deviceResponse.AuthenticationResponses.AdminResponse = this.CheckHttpCredential();
                        }

                        // A Success or Failed answer means the device answered the HTTP check, so
                        // the connection is marked successful; TimedOut or Inconclusive leaves the
                        // connection result unchanged.
                        if(deviceResponse.AuthenticationResponses.AdminResponse  == CredentialAuthenticationResponse.Success || deviceResponse.AuthenticationResponses.AdminResponse == CredentialAuthenticationResponse.Failed)
                        {
                            deviceResponse.AuthenticationResponses.AdminConnectionResponse = CredentialAuthenticationResponse.Success;
                        }
                    }
                }

                // Populate the device response resolved device instance
                deviceResponse.ModelId = this.deviceInstance;

                // Populate the device response resolved device identity
                this.deviceId = new DeviceId(this.deviceInstance.MacAddress, this.deviceInstance.SerialNumber, this.deviceInstance.Mcid);
                // deviceId must be set before Execute and NewExecute read its serial number for
                // the identity checks.
                deviceResponse.DeviceId = this.deviceId;
                //logging devicemodel values
                PipelineLog.DebugFormat("DeviceResponse.ModelId.DeviceModel = {0}", deviceResponse.ModelId.DeviceModel);
                PipelineLog.DebugFormat("DeviceResponse.ModelId.DeviceModelRaw = {0}", deviceResponse.ModelId.DeviceModelRaw);
                PipelineLog.DebugFormat("DeviceResponse.ModelId.NetworkModel = {0}", deviceResponse.ModelId.NetworkModel);
                PipelineLog.DebugFormat("DeviceResponse.DeviceId.SerialNumber = {0}", deviceResponse.DeviceId.SerialNumber);
                PipelineLog.DebugFormat("DeviceResponse.DeviceId.MacAddress = {0}", deviceResponse.DeviceId.MacAddress);

                // Reaching here means a supported or in-process device with identity and
                // credential facts filled in.
                return true;
            }
            catch (EapInvalidSnmpV3CredentialsException)
            {
                // SNMPv3 rejection during discovery stops the run with an SNMPv3 authentication
                // failure and no reason.
                deviceResponse.Result = DeviceResultCode.SnmpV3AuthenticationFailure;
                deviceResponse.Reason = DeviceResultReason.None;

                PipelineLog.Warn("SNMPv3 network credentials are invalid: " + deviceAccess.Address);
                return false;
            }
            catch (EapNetworkTimeoutException e)
            {
                // A network-level timeout always counts as unreachable, with the exception message
                // kept under NetworkTimeout.
                deviceResponse.Result = DeviceResultCode.DeviceNotReachable;
                deviceResponse.Reason = DeviceResultReason.None;
                deviceResponse.Details.Add("NetworkTimeout", e.Message);

                PipelineLog.Warn("Network request timed out (discovery).  Device not responding: " + deviceAccess.Address);
                return false;
            }
            catch (EapDeviceTimeoutException)
            {
                // This may be a real timeout, or an indication of a failure to authenticate with SNMPv3
                if (DeviceAddress.IsSmartDevice(this.Access.Address))
                {
                    // For smart-device addresses a timeout is reported as a disconnected or silent
                    // USB device, whatever the ping status.
                    deviceResponse.Result = DeviceResultCode.DeviceNotReachable;
                    deviceResponse.Reason = DeviceResultReason.None;
                    deviceResponse.Details.Add("DeviceTimeout", "USB device disconnected or not responding");
                }
                else if (deviceAccess.PingStatus == PingStatus.Failed || deviceAccess.PingStatus == PingStatus.Disabled)
                {
                    // If Ping is disabled, bias this to failure
                    deviceResponse.Result = DeviceResultCode.DeviceNotReachable;

                    // With ping disabled the reason keeps its earlier value; only a failed ping
                    // sets PingFailed.
                    if (deviceAccess.PingStatus == PingStatus.Failed)
                    {
                        deviceResponse.Reason = DeviceResultReason.PingFailed;
                    }

                    deviceResponse.Details.Add("FailureDetails", "Device is not responding to network requests.");

                    PipelineLog.Warn("Network timeout (discovery).  Device not responding: " + deviceAccess.Address);
                }
                else
                {
                    // Ping answered but the device timed out, so the timeout is reported as an
                    // SNMP read authentication failure and the SNMP timeout used is recorded.
                    deviceResponse.Result = DeviceResultCode.SnmpReadAuthenticationFailure;
                    deviceResponse.Details.Add("Message", "Converting network timeout to snmp read authentication failure.");
                    deviceResponse.Details.Add("SnmpTimeout", this.options.SnmpTimeout.ToString());
                }

                return false;
            }
            catch (EapOAuthAccessException)
            {
                // An OAuth failure during discovery marks both the device result and the OAuth
                // response as failed, with two explanatory details.
                deviceResponse.Result = DeviceResultCode.OAuthAuthenticationFailure;
                deviceResponse.Reason = DeviceResultReason.None;
                deviceResponse.AuthenticationResponses.OAuthResponse = CredentialAuthenticationResponse.Failed;
                deviceResponse.Details.Add("FailureDetails", "Device access token is invalid or expired.");
                var modelResolutionFailureMessage = "Model resolution failed due to an OAuth authentication failure";
                deviceResponse.Details.Add("ModelResolutionFailure", modelResolutionFailureMessage);
                return false;
            }
            finally
            {
                sw.Stop();
                // Counts as success only when the instance has at least one device identity; a
                // null instance or identity list makes the comparison false and logs "failed".
                EapDatPerformanceLog.Info(string.Format("phase=model resolution, result={0}, elapsed={1}ms", this.deviceInstance?.DeviceIdentities?.Count > 0 ? "success" : "failed", sw.ElapsedMilliseconds));
            }
        }

        private void CheckSleepState(DeviceAccess access)
        {
            try
            {
                // Both a Get and a Set binding for SleepState are needed. If either is missing,
                // the method returns quietly and no wake is attempted.
                var eapBinding = BindingFactory.Instance.GetConfigItemBinding(this.deviceInstance, RequestOperationType.Get, "SleepState");
                if (eapBinding == null || eapBinding.BindStatus != ItemBindStatusType.ItemBindSucceeded)
                {
                    return;
                }

                IPipeline pipeline = PipelineFactory.Instance.BuildInternalPipeline(eapBinding.XFormId, access, this.options);
                pipeline.ConfigItemResponse.Binding = eapBinding;
                pipeline.ConfigItemResponse.DeviceResponse = this.deviceResponse;
                string getResult = (string)pipeline.Execute();
                // Any successful non-null answer other than "false" (in any letter case) counts as
                // asleep, for example "True" or "1".
                if (pipeline.Result != McoResultCode.Success || getResult == null || getResult.Equals(bool.FalseString, StringComparison.InvariantCultureIgnoreCase))
                {
                    // Only wake the device when it reports being asleep
                    return;
                }

                // Send hello to wake device
                eapBinding = BindingFactory.Instance.GetConfigItemBinding(this.deviceInstance, RequestOperationType.Set, "SleepState");
                if (eapBinding == null || eapBinding.BindStatus != ItemBindStatusType.ItemBindSucceeded)
                {
                    return;
                }

                IPipeline pipe = PipelineFactory.Instance.BuildInternalPipeline(eapBinding.XFormId, access, this.options);
                pipe.ConfigItemResponse.Binding = eapBinding;
                pipe.ConfigItemResponse.DeviceResponse = this.deviceResponse;
                // The wake pipeline's outcome is not checked; the catch below also swallows its
                // exceptions.
                pipe.Execute(1);
            }
            catch (Exception)
            {
                // Failing to wake up device does not affect the rest pipelines run
            }
        }

        /// <summary>
        /// Only the exact lowercase "admin" is replaced with the resolved model's default admin
        /// user name; null credentials are skipped through the null-conditional check.
        /// </summary>
        private static void CheckAdminUserName(DeviceAccess access, DeviceInstance instance)
        {
            // Replace the generic "admin" username with the default admin username of the resolved device.
            if (access.Credentials?.AdminUserName == "admin")
            {
                access.Credentials.AdminUserName = instance.DefaultAdminUserName;
            }
        }

        /// <summary>
        /// On a normal pass (retryVerifyFailures false) every pipeline is reset and run. A retry
        /// pass re-runs only pipelines that failed verification, or failed OAuth when OAuth is
        /// managed, plus pipelines never run (result None). Verification and OAuth exceptions lead
        /// to a retry pass; an unexpected timeout restarts a normal pass after DelayForRetry.
        /// </summary>
        private void ExecutePipelines(bool retryVerifyFailures)
        {
            PipelineLog.Debug("++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
            PipelineLog.Debug("++  Begin Pipeline CI Execution Phase                                         ++");
            PipelineLog.Debug("++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");

            try
            {
                foreach (var pipeline in pipelineList)
                {
                    var sw = new Stopwatch();
                    sw.Start();

                    try
                    {
                        PipelineLog.Debug("Pipeline item being executed: " + pipeline.ConfigItemResponse.ConfigItemId);
                        
                        // Cancellation is checked before each pipeline starts, so a pipeline that
                        // is already running always finishes.
                        if (this.clientRequest.IsCanceled)
                        {
                            break;
                        }

                        if (retryVerifyFailures)
                        {
                            // && binds tighter than ||, so the test is SetVerifyFailed, or else
                            // OAuth while ManageOAuth is on.
                            if (pipeline.ConfigItemResponse.ResultReason == McoResultReason.SetVerifyFailed || this.Access.ManageOAuth && pipeline.ConfigItemResponse.ResultReason == McoResultReason.OAuth)
                            {
                                pipeline.UpdateErrorCount();
                                PipelineLog.Warn("Retrying Verification Failure: " + pipeline.ConfigItemResponse.ConfigItemId);
                                pipeline.ResetPipeline();
                                // The reason is set back to SetVerifyFailed after the reset, so an
                                // item retried for OAuth carries that reason unless its new run
                                // changes it.
                                pipeline.ConfigItemResponse.ResultReason = McoResultReason.SetVerifyFailed;
                                pipeline.Execute();
                            }
                            else if (pipeline.ConfigItemResponse.Result == McoResultCode.None)
                            {
                                // Execute skipped items if it is dependent on an item that passed or
                                // is retried since it may change this items support level.
                                PipelineLog.Debug("Executing skipped item: " + pipeline.ConfigItemResponse.ConfigItemId);
                                // Items still at result None are run without a reset, because they
                                // have no earlier state to clear.
                                pipeline.Execute();
                            }
                        }
                        else
                        {
                            // Need to clear any Skipped, Failed or Succeeded states
                            pipeline.ResetPipeline();
                            // Resetting first means each pipeline starts from a clean state even
                            // when a retry pass has already run it.
                            pipeline.Execute();
                        }
                    }
                    finally
                    {
                        sw.Stop();

                        // Also logged for a pipeline stopped by cancellation, because the break
                        // passes through this finally block.
                        EapDatPerformanceLog.Info("src=" + "DeviceRequest" + " method=" + "ExecutePipelines" + " address=" + this.deviceAccess.Address + " " + string.Format("message=Processed {0} in {1}ms", pipeline.ConfigItemResponse.ConfigItemId, sw.ElapsedMilliseconds));
                    }
                }

                if (this.clientRequest.IsCanceled)
                {
                    // The request timed out just ignore the results and get out
                    deviceResponse.Result = DeviceResultCode.Canceled;
                    deviceResponse.Reason = DeviceResultReason.None;
                    PipelineLog.Debug("DeviceRequest canceled by request: " + this.deviceAccess.Address);
                }
                else
                {
                    // The device counts as supported once every pipeline has run; individual item
                    // failures live only in the item responses.
                    deviceResponse.Result = DeviceResultCode.DeviceSupported;

                    // Write-back successful results
                    var deviceAddress = new DeviceAddress { HostAddress = this.deviceAccess.Address };
                    // Cache write-back happens only when the run was not canceled; a timeout
                    // raised during write-back reaches the catch below like one from a pipeline.
                    NetworkManager.Instance.WriteBackAllCaches(deviceAddress);
                }
            }
            catch (EapNetworkTimeoutException e)
            {
                bool unexpectedTimeout = false;
                foreach (var itemError in e.SettingsErrorList)
                {
                    // Each setting error carries its ConfigItemResponse as the Cookie, which is
                    // how the failure is tied back to its item.
                    var currentItemResponse = ((ConfigItemResponse)itemError.Cookie);
                    if (itemError is SnmpSetting)
                    {
                        PipelineLog.Warn("Converting Snmp Set Timeout to SnmpSetAuthorizationFailed for Item: " + currentItemResponse.ConfigItemId);
                        currentItemResponse.Result = McoResultCode.Failed;
                        // An SNMP set timeout is recorded as an SNMP set authorization failure
                        // rather than a timeout.
                        currentItemResponse.ResultReason = McoResultReason.SnmpSetAuthorizationFailed;
                        var message = string.Format(e.InnerException != null ? "SnmpTimeoutException:" + e.InnerException.Message + "," + e.Message : "SnmpTimeoutException: " + e.Message);
                        currentItemResponse.ResultDetails.Add("Exception", message);
                    }
                    else if (itemError is DsmpSetting)
                    {
                        PipelineLog.Warn("Converting Dsmp Set Timeout to DsmpSetAuthorizationFailed for Item: " + currentItemResponse.ConfigItemId);
                        currentItemResponse.Result = McoResultCode.Failed;
                        currentItemResponse.ResultReason = McoResultReason.DsmpSetAuthorizationFailed;
                        var message = string.Format(e.InnerException != null ? "HttpTimeoutException:" + e.InnerException.Message + "," + e.Message : "NetworkTimeoutException: " + e.Message);
                        currentItemResponse.ResultDetails.Add("HttpTimeout", message);
                        // A DSMP set timeout is also counted as a failed admin credential.
                        deviceResponse.AuthenticationResponses.AdminResponse = CredentialAuthenticationResponse.Failed;
                    }
                    else
                    {
                        unexpectedTimeout = true;
                    }

                    // A failure of a nested item is copied to its root item, and the root's
                    // details gain the nested item's details.
                    if (currentItemResponse.IsNested)
                    {
                        currentItemResponse.RootItemResponse.Result = currentItemResponse.Result;
                        currentItemResponse.RootItemResponse.ResultReason = currentItemResponse.ResultReason;
                        currentItemResponse.RootItemResponse.ResultDetails.Add(currentItemResponse.ResultDetails);
                    }
                }

                // Any setting that is neither SNMP nor DSMP marks the device unreachable and
                // starts a full normal pass after DelayForRetry; a successful pass then resets the
                // result to DeviceSupported.
                if (unexpectedTimeout)
                {
                    deviceResponse.Result = DeviceResultCode.DeviceNotReachable;
                    deviceResponse.Reason = DeviceResultReason.None;

                    PipelineLog.Warn("Network or device cache writeback timed out -- retrying the request: " + deviceAccess.Address + ": " + e.Message);
                    this.DelayForRetry();
                    this.ExecutePipelines(false);
                }
            }
            catch (EapSettingVerifyException e)
            {
                // Each error overwrites this flag, so the last error in the list decides. For
                // example, [unauthorized, other] pauses before the retry, while [other,
                // unauthorized] does not. The retry pass at the end runs in both cases.
                bool shouldRetry = true;
                foreach (var itemError in e.SettingsErrorList)
                {
                    var currentItemResponse = ((ConfigItemResponse)itemError.Cookie);
                    if (itemError.Status is EapUnauthorizedAccessException)
                    {
                        PipelineLog.Error("Setting Verification failed because of an AuthorizationFailure for Item: " + currentItemResponse.ConfigItemId);
                        currentItemResponse.Result = McoResultCode.Failed;
                        currentItemResponse.ResultReason = McoResultReason.HttpAuthorizationFailed;
                        var message = string.Format(e.InnerException != null ? "SettingVerifyException:" + e.InnerException.Message + "," + e.Message : "SettingVerifyException: " + e.Message);
                        currentItemResponse.ResultDetails.Add("Exception", message);
                        // Item responses inside MCO batch pipelines that still say SetVerifyFailed
                        // get the authorization reason instead, so the retry pass does not run
                        // them again.
                        this.UpdateConfigItemResponseResultReasonForMco(McoResultReason.HttpAuthorizationFailed);
                        shouldRetry = false;
                    }
                    else if (itemError.Status is EapOAuthAccessException)
                    {
                        PipelineLog.Error("Setting Verification failed because of an OAuth authentication failure for Item: " + currentItemResponse.ConfigItemId);
                        currentItemResponse.Result = McoResultCode.Failed;
                        currentItemResponse.ResultReason = McoResultReason.OAuth;
                        currentItemResponse.ResultDetails.Add("OAuth", "OAuth token is invalid.");
                        // As with authorization failures, OAuth failures move batched MCO item
                        // reasons from SetVerifyFailed to OAuth before the retry pass.
                        this.UpdateConfigItemResponseResultReasonForMco(McoResultReason.OAuth);
                        shouldRetry = false;
                    }
                    else
                    {
                        PipelineLog.Warn("Setting Verification failed.  Marking item for retry: " + currentItemResponse.ConfigItemId);
                        currentItemResponse.Result = McoResultCode.Failed;
                        // Items left at SetVerifyFailed are the ones the retry pass re-runs.
                        currentItemResponse.ResultReason = McoResultReason.SetVerifyFailed;

                        if (e.SettingsErrorList.Count > 0)
                        {
                            var detail = string.Empty;

                            if (e.SettingsErrorList[0].Status != null)
                            {
                                detail = e.SettingsErrorList[0].Status?.Message;
                                Log.Error(detail);
                                currentItemResponse.ResultDetails.Add("FailureDetails", detail);
                            }

                            if (e.SettingsErrorList[0].Status?.InnerException != null)
                            {
                                currentItemResponse.ResultDetails.Add("FaultDetail", e.SettingsErrorList[0].Status.InnerException.Message);
                            }
                        }

                        if (currentItemResponse.IsNested)
                        {
                            // The root of a nested item is updated below, which lets the retry
                            // pass pick up the root's pipeline.
                            PipelineLog.Warn("  ConfigItem is nested.  Marking root item for retry: " + currentItemResponse.RootItemResponse.ConfigItemId);
                        }

                        shouldRetry = true;
                    }

                    if (currentItemResponse.IsNested)
                    {
                        currentItemResponse.RootItemResponse.Result = currentItemResponse.Result;
                        currentItemResponse.RootItemResponse.ResultReason = currentItemResponse.ResultReason;
                        currentItemResponse.RootItemResponse.ResultDetails.Add(currentItemResponse.ResultDetails);
                    }
                }

                if (shouldRetry)
                {
                    // The pause happens only when the last error was an ordinary verification
                    // failure.
                    this.DelayForRetry();
                }

                // Re-enters in retry mode, so only pipelines marked for retry or still not run are
                // executed again.
                this.ExecutePipelines(true);
            }
            // This should happen only during INI or INSTRUCTION MCO
            catch (EapOAuthAccessException e)
            {
                Log.Info("Failed with EapOAuthAccessException");
                // A retry pass runs when the inner web error says Unauthorized or OAuth is
                // managed; otherwise the exception ends execution of this list without changing
                // the device result.
                if ((e?.InnerException is EapWebProtocolException && ((EapWebProtocolException)e.InnerException).Status.Equals("Unauthorized")) || Access.ManageOAuth)
                {
                    Log.Info("OAuth token has expired");
                    this.ExecutePipelines(true);
                }
            }
        }

        private ItemPlacementInfo GetLastDependency(ItemPlacementInfo currentPlace, ItemPlacementInfo newPlace)
        {
            // Decides which of two placed dependencies controls where the dependent goes. For a
            // given pair of list names and access flags, one branch below always assigns a winner.
            ItemPlacementInfo lastDependency = null;

            //both are non access items
            //both are the same time
            if (currentPlace.ListName.Equals(newPlace.ListName))
            {
                // In the pre or main list, the dependency later in the list wins. For example,
                // with pre list [A, B], dependencies A and B give B.
                if (currentPlace.ListName.Equals(PreItemList) || currentPlace.ListName.Equals(MainItemList))
                {
                    lastDependency = this.HighestIndexWins(currentPlace, newPlace);
                }
                else if (currentPlace.ConfigItem.IsAccessItem && newPlace.ConfigItem.IsAccessItem)
                {
                    // In the post list, between two access items the earlier one wins.
                    lastDependency = this.LowestIndexWins(currentPlace, newPlace);
                }
                else if (!currentPlace.ConfigItem.IsAccessItem && !newPlace.ConfigItem.IsAccessItem)
                {
                    // Two post-list items that are not access items are treated like the pre and
                    // main lists: the later one wins.
                    lastDependency = this.HighestIndexWins(currentPlace, newPlace);
                }
                else if (!currentPlace.ConfigItem.IsAccessItem)
                {
                    // In a mixed post-list pair, the item that is not an access item wins.
                    lastDependency = currentPlace;
                }
                else
                {
                    lastDependency = newPlace;
                }
            }

            // if they are not in common list then the dependecy goes to the one not in the Post list
            else if (!currentPlace.ListName.Equals(PostItemList) && !newPlace.ListName.Equals(PostItemList))
            {
                // With neither dependency in the post list and the lists differing, the one in the
                // main list wins over the pre-list one.
                if (currentPlace.ListName.Equals(MainItemList))
                {
                    lastDependency = currentPlace;
                }
                else
                {
                    lastDependency = newPlace;
                }
            }

            // otherwise it goes to the one that is not in the post list
            else if (currentPlace.ListName.Equals(PostItemList))
            {
                // When only the current winner is in the post list, it keeps winning only if it is
                // not an access item.
                if (currentPlace.ConfigItem.IsAccessItem)
                {
                    lastDependency = newPlace;
                }
                else
                {
                    lastDependency = currentPlace;
                }
            }
            else if (newPlace.ListName.Equals(PostItemList))
            {
                // When only the new candidate is in the post list, it wins only if it is not an
                // access item.
                if (newPlace.ConfigItem.IsAccessItem)
                {
                    lastDependency = currentPlace;
                }
                else
                {
                    lastDependency = newPlace;
                }
            }

            return lastDependency;
        }

        private List<ConfigItemRequest> GetPipelineList(string listName)
        {
            List<ConfigItemRequest> requestList;
            // An unknown list name leaves the result null, because TryGetValue assigns the
            // default.
            this.pipelineConstructionLists.TryGetValue(listName, out requestList);
            return requestList;
        }

        /// <summary>
        /// Chooses the pre, main or post list for an ordinary item from its id, its access flag,
        /// its value type and its requested value. Any value type not handled below throws.
        /// </summary>
        private string GetPipelineListForRequest(ConfigItemRequest ciRequest, ItemConfigOz configItem)
        {
            string result;

            // for now password complexity items should be put in the preList
            if (this.passwordComplexityList.Contains(ciRequest.ConfigItemId))
            {
                // Password complexity ids go to the pre list before any type or value check.
                result = PreItemList;
            }
            else if (!configItem.IsAccessItem)
            {
                // Items that are not access items always go to the main list, whatever their
                // value.
                result = MainItemList;
            }
            else if (configItem.ValueType == ValueTypeType.Bool)
            {
                // An empty or non-string bool value throws EapException, while text that
                // bool.Parse rejects, such as "yes", throws FormatException.
                if (string.IsNullOrEmpty(ciRequest.Value as string))
                {
                    PipelineLog.Error("DeviceRequest.GetPipelineListForRequest failed to parse a bool value from configitem=" + ciRequest.ConfigItemId);
                    throw new EapException("DeviceRequest.GetPipelineListForRequest failed to parse a bool value from configitem= " + ciRequest.ConfigItemId);
                }

                // A true value goes to the pre list and a false value to the post list. For
                // example, "True" goes to pre and "false" goes to post.
                if (bool.Parse((string)ciRequest.Value))
                {
                    result = PreItemList;
                }
                else
                {
                    result = PostItemList;
                }
            }

            // if it is an enumeration, the value will only ever be disable or enabled.
            else if (configItem.ValueType == ValueTypeType.Enumeration)
            {
                var value = ciRequest.Value.ToString().ToLower();
                bool valueResult;

                // The comparison is on the lowercased value: "Disable" and "READ" go to the post
                // list, while "Enable" or "ReadWrite" go to the pre list.
                if (value.Equals("disable") || value.Equals("read"))
                {
                    valueResult = true;
                }
                else
                {
                    valueResult = false;
                }

                if (valueResult)
                {
                    result = PostItemList;
                }
                else
                {
                    result = PreItemList;
                }
            }

            // if it is a password it must go into the pre item list.   this should never happen.
            else if (configItem.ValueType == ValueTypeType.Password)
            {
                result = PreItemList;
            }
            else
            {
                PipelineLog.Error("Invalid type " + configItem.ValueType + " specified as access item.");
                // Raised for access items whose value type is none of bool, enumeration or
                // password.
                throw new EapException("Item incorrectly specified as access item " + ciRequest.ConfigItemId);
            }

            return result;
        }

        private bool HasValidIdentity(string model, string serialNumber)
        {
            Log.Info("src=DeviceRequest method=HasValidIdentity model= " + model + ", serialNumber= " + serialNumber);

            // Returns true unless VerifyIdentity is on and the caller supplied both a model and a
            // serial number; a null Identity also passes through the null-conditional check.
            if (!this.options.VerifyIdentity || string.IsNullOrEmpty(this.Access.Identity?.DeviceModel) || string.IsNullOrEmpty(this.Access.Identity.SerialNumber))
            {
                Log.Info(string.Format("Returning true from HasValidIdentity. " + "src=DeviceRequest method=HasValidIdentity VerifyIdentity= {0}, DeviceModel= {1}, serialNumber= {2}", this.options.VerifyIdentity, this.Access.Identity?.DeviceModel, this.Access.Identity?.SerialNumber));
                return true;
            }

            Log.Info("src=DeviceRequest method=HasValidIdentity NormalizedDeviceModel= " + this.Access.Identity.NormalizedDeviceModel + ", model= " + model + ", SerialNumber= " + this.Access.Identity.SerialNumber + ", serialNumber= " + serialNumber);
            // Both comparisons ignore case with the invariant culture. For example, "ABC-1" with
            // "sn1" matches a resolved "abc-1" with "SN1"; the caller's normalized model is
            // compared with the resolved model.
            return string.Equals(this.Access.Identity.NormalizedDeviceModel, model, StringComparison.InvariantCultureIgnoreCase) && string.Equals(this.Access.Identity.SerialNumber, serialNumber, StringComparison.InvariantCultureIgnoreCase);
        }

        private bool HasValidSerialNumber(string serialNumber)
        {
            // Serial checks apply only when identity verification is on.
            if (!this.options.VerifyIdentity)
            {
                return true;
            }

            return !SerialNumber.IsInvalid(serialNumber);
        }

        /// <summary>
        /// Higher index wins means the higher the index from the ConfigItemRequest list object, the more precedence it takes.
        /// </summary>
        /// <param name="currentPlace"></param>
        /// <param name="newPlace"></param>
        /// <returns></returns>
        private ItemPlacementInfo HighestIndexWins(ItemPlacementInfo currentPlace, ItemPlacementInfo newPlace)
        {
            ItemPlacementInfo priorityPlace;
            // Indices are taken from currentPlace's list, which suits the caller, since it passes
            // only pairs from one list.
            var listToCheckIndex = this.GetPipelineList(currentPlace.ListName);

            // A tie, including both items being absent (both -1), goes to newPlace.
            if (listToCheckIndex.IndexOf(currentPlace.Request) > listToCheckIndex.IndexOf(newPlace.Request))
            {
                priorityPlace = currentPlace;
            }
            else
            {
                priorityPlace = newPlace;
            }

            return priorityPlace;
        }

        /// <summary>
        /// Invokes and returns whether Processor on the List Of ConfigItemRequest.
        /// </summary>
        /// <param name="cirList">A List containing ConfigItemRequest</param>
        /// <returns>Returns Result of Processor</returns>
        private bool InvokeProcessors(IEnumerable<ConfigItemRequest> cirList, string processorType)
        {
            var retVal = new List<bool>();
            // Returns whether every processor that ran succeeded. Items without a non-empty string
            // under processorType are skipped, and with none run TrueForAll gives true. Both
            // callers ignore the result.
            foreach (var cir in cirList)
            {
                object processorValue;
                if (cir.ConfigItem.Parameters.TryGetValue(processorType, out processorValue))
                {
                    var processor = processorValue as string;
                    if (!string.IsNullOrEmpty(processor))
                    {
                        // Each processor is created by reflection in ProcessConfigItemRequest and
                        // may change the item's response, for example to Failed, which the filter
                        // before construction then excludes.
                        retVal.Add(this.ProcessConfigItemRequest(cir, processor));
                    }
                }
            }

            return retVal.TrueForAll(r => r);
        }

        /// <summary>
        /// Returns Success or Failed when the device gives a clear answer, TimedOut on a device
        /// timeout, and Inconclusive in every other case, including a missing binding or an
        /// unexpected exception.
        /// </summary>
        private CredentialAuthenticationResponse CheckHttpCredential()
        {
            Stopwatch sw = new Stopwatch();

            sw.Start();

            try
            {
                var eapBinding = BindingFactory.Instance.GetConfigItemBinding(this.deviceInstance, RequestOperationType.Get, "VerifyCredentials");
                if (eapBinding != null && eapBinding.BindStatus == ItemBindStatusType.ItemBindSucceeded)
                {
                    IPipeline pipeline = PipelineFactory.Instance.BuildInternalPipeline(eapBinding.XFormId, this.Access, this.options);
                    pipeline.ConfigItemResponse.Binding = eapBinding;
                    pipeline.ConfigItemResponse.DeviceResponse = this.deviceResponse;

                    // The verification pipeline is run with the argument 1.
                    pipeline.Execute(1);

                    if (pipeline.Result == McoResultCode.Success)
                    {
                        return CredentialAuthenticationResponse.Success;
                    }

                    // Only these two reasons count as a rejected HTTP credential; any other
                    // failure falls through to Inconclusive.
                    if (pipeline.ResultReason == McoResultReason.HttpAuthorizationFailed || pipeline.ResultReason == McoResultReason.AdminPasswordVerificationFailed)
                    {
                        PipelineLog.Warn("src=" + "DeviceRequest" + " method=" + "CheckHttpCredential" + " address=" + this.deviceAccess.Address + " " + "message=Discovery failed to authenticate with the device request's HTTP credential");
                        return CredentialAuthenticationResponse.Failed;
                    }

                    PipelineLog.Warn(string.Format("src=" + "DeviceRequest" + " method=" + "CheckHttpCredential" + ", result={0}, reason={1}" + ", message=Could not determine if HTTP credentials are correct; so, returning Inconclusive.", pipeline.Result, pipeline.ResultReason));
                }
            }
            catch (EapNetworkException e)
            {
                // 401 - Too many failures.  The device stops accepting connections for a while.  Discovery should sleep in this case.
                if (e.Message.Contains("Too many automatic redirections"))
                {
                    // The lockout is spotted by this text in the exception message; other network
                    // exceptions fall through to Inconclusive.
                    PipelineLog.Warn("src=" + "DeviceRequest" + " method=" + "CheckHttpCredential" + " address=" + this.deviceAccess.Address + " " + "message=Web access lock due to too many invalid password attempts.  Sleeping 65 seconds.");
                    // Blocks this worker for 65 000 ms, that is 65 s, before reporting Failed,
                    // which ExecuteDiscovery does not retry.
                    ThreadManager.Sleep(65000, "phase=model resolution, step=check admin");
                    return CredentialAuthenticationResponse.Failed;
                }
            }
            catch (EapDeviceTimeoutException)
            {
                PipelineLog.Warn("src=" + "DeviceRequest" + " method=" + "CheckHttpCredential" + " address=" + this.deviceAccess.Address + " " + "message=Timed out checking the HTTP credential. Ignoring error and continuing.");
                return CredentialAuthenticationResponse.TimedOut;
            }
            catch (EapException e)
            {
                PipelineLog.Warn("src=" + "DeviceRequest" + " method=" + "CheckHttpCredential" + " address=" + this.deviceAccess.Address + " " + "message=Unexpected exception. Ignoring error and continuing. exceptionMessage=" + e.Message);
            }
            catch (Exception ex)
            {
                PipelineLog.Warn("src=" + "DeviceRequest" + " method=" + "CheckHttpCredential" + " address=" + this.deviceAccess.Address + " " + "message=Unexpected exception. Ignoring error and continuing. exceptionMessage=" + ex.Message);
            }
            finally
            {
                sw.Stop();

                EapDatPerformanceLog.Info(string.Format("phase=model resolution, step=check admin, elapsed={0}ms", sw.ElapsedMilliseconds));
            }

            // Reached after a missing binding, a non-decisive result, or a swallowed exception.
            return CredentialAuthenticationResponse.Inconclusive;
        }

        private void GetDeviceFirmwareVersion(DeviceInstance instance)
        {
            // The first printer, sender or scanner identity in insertion order is used.
            var identity = instance.DeviceIdentities.FirstOrDefault(p => (p.InstanceType == DeviceType.Printer || p.InstanceType == DeviceType.DigitalSender || p.InstanceType == DeviceType.Scanner));
            // With no printer, digital sender or scanner identity there is nothing to fill in, and
            // no network call is made.
            if (identity == null)
            {
                return;
            }

            // WPP devices that already know their firmware version skip the query; other devices
            // always query and overwrite it.
            if (DeviceAddress.IsWppDevice(this.deviceAccess.Address) && identity.FwVersion != null)
            {
                return;
            }

            Stopwatch sw = new Stopwatch();

            sw.Start();

            try
            {
                var eapBinding = BindingFactory.Instance.GetConfigItemBinding(this.deviceInstance, RequestOperationType.Get, "DeviceFirmwareVersion");
                if (eapBinding == null || eapBinding.BindStatus != ItemBindStatusType.ItemBindSucceeded)
                {
                    return;
                }

                IPipeline pipeline = PipelineFactory.Instance.BuildInternalPipeline(eapBinding.XFormId, this.Access, this.options);
                pipeline.ConfigItemResponse.Binding = eapBinding;
                pipeline.ConfigItemResponse.DeviceResponse = this.deviceResponse;

                // The query result is written into the identity itself, so the resolved instance
                // carries the new version.
                identity.FwVersion = (string)pipeline.Execute();
            }
            catch (EapDeviceTimeoutException)
            {
                // Timeouts and EapExceptions are logged and ignored here; other exception types
                // propagate to ExecuteDiscovery's caller.
                PipelineLog.Warn("address=" + this.deviceAccess.Address + ", model=" + this.deviceInstance.DeviceModelRaw + ", " + "message=Timed out attempting to retrieve device firmware version. Ignoring error and continuing.");
            }
            catch (EapException e)
            {
                PipelineLog.Warn("address=" + this.deviceAccess.Address + ", model=" + this.deviceInstance.DeviceModelRaw + ", " + "message=attempting to retrieve device firmware version. Ignoring error and continuing, exceptionType=" + e.GetType().Name + ", exceptionMessage=" + e.Message);
            }
            finally
            {
                sw.Stop();

                EapDatPerformanceLog.Info(string.Format("phase=model resolution, step=device firmware, elapsed={0}ms", sw.ElapsedMilliseconds));
            }
        }

        private void GetMacAddress(DeviceInstance instance)
        {
            // SingleOrDefault throws InvalidOperationException if more than one network identity
            // exists, and that happens before the try block below.
            var printerIdentity = instance.DeviceIdentities.SingleOrDefault(p => p.InstanceType == DeviceType.Network);
            var deviceIdentity = instance.DeviceIdentities.FirstOrDefault(p => (p.InstanceType == DeviceType.Printer || p.InstanceType == DeviceType.DigitalSender || p.InstanceType == DeviceType.Scanner));
            // The query runs if either the network identity or the device identity exists.
            if (printerIdentity == null && deviceIdentity == null)
            {
                return;
            }

            Stopwatch sw = new Stopwatch();

            sw.Start();

            try
            {
                var eapBinding = BindingFactory.Instance.GetConfigItemBinding(instance, RequestOperationType.Get, "MacAddress");
                if (eapBinding == null || eapBinding.BindStatus != ItemBindStatusType.ItemBindSucceeded)
                {
                    return;
                }

                IPipeline pipeline = PipelineFactory.Instance.BuildInternalPipeline(eapBinding.XFormId, this.Access, this.options);
                pipeline.ConfigItemResponse.Binding = eapBinding;
                pipeline.ConfigItemResponse.DeviceResponse = this.deviceResponse;

                string macAddress = (string)pipeline.Execute();
                if (printerIdentity != null)
                {
                    // The same MAC address string is written into both identities when both exist.
                    printerIdentity.MacAddress = macAddress;
                }

                if (deviceIdentity != null)
                {
                    deviceIdentity.MacAddress = macAddress;
                }
            }
            catch (EapDeviceTimeoutException)
            {
                PipelineLog.Warn("address=" + this.deviceAccess.Address + ", model=" + this.deviceInstance.DeviceModelRaw + ", " + "message=Timed out attempting to retrieve the device MAC address. Ignoring error and continuing.");
            }
            catch (EapException e)
            {
                PipelineLog.Warn("address=" + this.deviceAccess.Address + ", model=" + this.deviceInstance.DeviceModelRaw + ", " + "message=Caught an exception attempting to retrieve the device MAC address. Ignoring error and continuing, " + ", exceptiontype=" + e.GetType().Name + ", exceptionmessage=" + e.Message);
            }
            finally
            {
                sw.Stop();

                EapDatPerformanceLog.Info(string.Format("phase=model resolution, step=MAC address, elapsed={0}ms", sw.ElapsedMilliseconds));
            }
        }

        private string GetSnmpVersionSupport()
        {
            // Returns an empty string when the binding is missing or an EapException is raised,
            // and can return null if the pipeline yields null; ExecuteDiscovery null-checks the
            // result.
            var result = string.Empty;
            try
            {
                var eapBinding = BindingFactory.Instance.GetConfigItemBinding(this.deviceInstance, RequestOperationType.Get, "SnmpVersionSupport");
                if (eapBinding != null && eapBinding.BindStatus == ItemBindStatusType.ItemBindSucceeded)
                {
                    IPipeline pipeline = PipelineFactory.Instance.BuildInternalPipeline(eapBinding.XFormId, this.Access, this.options);
                    pipeline.ConfigItemResponse.Binding = eapBinding;
                    pipeline.ConfigItemResponse.DeviceResponse = this.deviceResponse;

                    result = (string)pipeline.Execute();
                }
            }
            catch (EapDeviceTimeoutException)
            {
                PipelineLog.Warn("src=" + "DeviceRequest" + " method=" + "GetSnmpVersionSupport" + " message=Timed out executing determining SNMP version support. Ignoring error and continuing.");
            }
            catch (EapException e)
            {
                PipelineLog.Warn("exception type= " + e.GetType().Name + ", message=" + e.Message);
            }

            return result;
        }

        /// <summary>
        /// Lower index wins means the lower the index from the ConfigItemRequest list object, the more precedence it takes.
        /// </summary>
        /// <param name="currentPlace"></param>
        /// <param name="newPlace"></param>
        /// <returns></returns>
        private ItemPlacementInfo LowestIndexWins(ItemPlacementInfo currentPlace, ItemPlacementInfo newPlace)
        {
            ItemPlacementInfo priorityPlace;

            var listToCheckIndex = this.GetPipelineList(currentPlace.ListName);

            // Earlier position wins; a tie, including both items being absent, goes to newPlace.
            if (listToCheckIndex.IndexOf(currentPlace.Request) < listToCheckIndex.IndexOf(newPlace.Request))
            {
                priorityPlace = currentPlace;
            }
            else
            {
                priorityPlace = newPlace;
            }

            return priorityPlace;
        }

        /// <summary>
        /// Creates MelteRo.CustomProcessors.&lt;processorName&gt; by reflection,
        /// case-insensitively, with a public constructor taking (DeviceInstance, DeviceAccess,
        /// ConfigItemRequest, RequestOptions). An unknown type or one not implementing IProcessor
        /// counts as failure.
        /// </summary>
        private bool ProcessConfigItemRequest(ConfigItemRequest cir, string processorName)
        {
            Assembly currentAssembly = Assembly.GetExecutingAssembly();

            string typeName = "MelteRo.CustomProcessors." + processorName;

            // Assembly.CreateInstance returns null for an unknown type, which is reported below as
            // a failed processor; a known type without a matching constructor throws
            // MissingMethodException instead.
            var processor = currentAssembly.CreateInstance(
                typeName,
                true,
                BindingFlags.CreateInstance,
                null,
                new object[] { this.deviceInstance, this.deviceAccess, cir, this.options },
                CultureInfo.InvariantCulture,
                null) as IProcessor;

            if (processor == null)
            {
                PipelineLog.Error($"DeviceRequest.ProcessConfigItemRequest encountered a null processor with name={processorName} for configitem={cir.ConfigItemId}");
                return false;
            }

            // The processor's own boolean decides success; a false result is logged but the item's
            // response is left as the processor set it.
            var result = processor.Process(cir.ConfigItemId);
            if (!result)
            {
                PipelineLog.Error($"DeviceRequest.ProcessConfigItemRequest processor with name={processorName} failed to process request for configitem={cir.ConfigItemId}");
            }

            return result;
        }

        private void SetDeviceSupportBasedOnOperation()
        {
            // One Set item is enough to make the device unsupported. For example, items {Get, Get}
            // give DeviceSupported, while {Get, Set} give DeviceNotSupported.
            foreach (var ci in this.ciRequests)
            {
                if (ci.XFormType == RequestOperationType.Set)
                {
                    deviceInstance.SupportStatus = DeviceResultCode.DeviceNotSupported;
                    break;
                }
            }

            // Any status other than InProcess, such as the DeviceNotSupported just set, is left as
            // it is.
            if (deviceInstance.SupportStatus == DeviceResultCode.InProcess)
            {
                deviceInstance.SupportStatus = DeviceResultCode.DeviceSupported;
            }
        }

        private void UpdateConfigItemResponseResultReasonForMco(McoResultReason ciResultReason)
        {
            // Updating the item responses for all items that used the same MCO ConfigItem
            // Before you retry on VerifyFailed response, update the response to reflect the correct reason

            foreach (var pipeline in this.pipelineList)
            {
                // Only MCO batch pipelines carry McoItems; per-item pipelines have no such
                // parameter and are skipped.
                pipeline.Parameters.TryGetValue("McoItems", out object parameterItems);
                if (parameterItems != null)
                {
                    var configItems = (List<ConfigItemRequest>)parameterItems;

                    foreach (var configItem in configItems)
                    {
                        // Only items still marked SetVerifyFailed are changed; items that already
                        // succeeded or failed for another reason keep their reason.
                        if (configItem.Response.ResultReason == McoResultReason.SetVerifyFailed)
                        {
                            configItem.Response.ResultReason = ciResultReason;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Processes a single device request.
        /// </summary>
        public void NewExecute(object stateInfo) // Using thread pool requires only a single parameter
        {
            // Works like Execute, with these differences: cloud-connected addresses skip ping,
            // credential checks and discovery; MCOs are validated and turned into config items
            // before list construction; OAuth failures get their own catch; and the finally block
            // builds the MCO response before releasing waiters.
            this.TraceQueueTime();

            var threadManager = (ThreadManager)stateInfo;

            try
            {
                // With the optimized strategy the log id comes from the device access; otherwise
                // the client request's id is used, as in Execute.
                if (this.ClientRequest.useOptimizedStrategy)
                {
                    CallContext.LogicalSetData("LogID", deviceAccess.UniqueLogId);
                }
                else
                {
                    CallContext.LogicalSetData("LogID", ClientRequest.UniqueLogId);
                }

                this.dtStart = DateTime.Now;
                PipelineLog.Debug("-> DeviceRequest NewExecute() start: " + this.deviceAccess.Address);

                // Clear all caches
                NetworkManager.Instance.ClearAllCaches(new DeviceAddress { HostAddress = deviceAccess.Address });

                // Execute
                this.requestStatus = RequestStatusCode.InProgress;

                // Run if the device is not cloud connected
                if (!DeviceAddress.IsCloudConnected(this.deviceAccess.Address))
                {
                    // PrePing
                    var pingStatus = this.Pinger.GetPingStatus(deviceAccess.Address, options.EnablePrePing);
                    // The ping, credential, discovery and identity steps below repeat Execute's
                    // sequence for addresses that are not cloud-connected.
                    PipelineLog.Debug(String.Format("GetPingStatus: EnablePrePing={0}, result={1}", options.EnablePrePing, pingStatus));
                    deviceAccess.PingStatus = pingStatus;
                    this.UpdateDeviceResponseWithPingStatus(pingStatus);

                    // As in Execute, a failed ping stops the run here only for WPP addresses.
                    if (pingStatus == PingStatus.Failed && DeviceAddress.IsWppDevice(this.deviceAccess.Address))
                    {
                        deviceResponse.Result = DeviceResultCode.DeviceNotReachable;
                        deviceResponse.Details.Add("FailureDetails", "WPP device is not responding to network requests with pingStatus : " + pingStatus);

                        PipelineLog.Warn("Network timeout (pipelines).  Cloud-connected device not responding: " + deviceAccess.Address);
                        return;
                    }

                    // Verify user supplied HTTP and SNMP read credentials
                    bool canDeviceBeResolved;
                    // Same gating as Execute, so credential validation runs only when OAuth does
                    // not take its place.
                    if (this.ShouldValidateCredentials())
                    {
                        var validationResult = new CredentialValidator().Validate(Access, options.SnmpTimeout, options.RetryLimit);
                        this.UpdateAuthenticationResponses(validationResult);

                        bool hasSnmpReadAccess = this.HasSnmpReadAccess(this.deviceResponse.AuthenticationResponses);

                        if (this.deviceResponse.AuthenticationResponses.PingResponse == CredentialAuthenticationResponse.Failed && !hasSnmpReadAccess)
                        {
                            deviceResponse.Result = DeviceResultCode.DeviceNotReachable;
                            deviceResponse.Reason = DeviceResultReason.PingFailed;
                            deviceResponse.Details.Add("FailureDetails", "Device is not responding to ping or SNMP requests.");

                            return;
                        }

                        if (!hasSnmpReadAccess)
                        {
                            this.SetReadAccessFailureResponse(validationResult);

                            return;
                        }

                        // For LEDM proxy support
                        this.Access.Credentials.SetSnmpAccessStatuses(this.deviceResponse.AuthenticationResponses);
                    }

                    // Get the device binding
                    canDeviceBeResolved = false;
                    // A canceled request skips discovery, and the else branch below records
                    // Canceled.
                    if (!this.clientRequest.IsCanceled)
                    {
                        canDeviceBeResolved = this.ExecuteDiscovery();
                    }

                    if (canDeviceBeResolved)
                    {
                        // Check the support status.  For Get operations we do not have to have Set pipelines bound to consider the device supported.
                        if (deviceInstance.SupportStatus == DeviceResultCode.InProcess)
                        {
                            this.SetDeviceSupportBasedOnOperation();
                        }

                        deviceResponse.Result = deviceInstance.SupportStatus;
                        deviceResponse.Reason = deviceInstance.SupportReason;
                        deviceResponse.Details.Add(deviceInstance.Details);
                        deviceResponse.ResolvedDeviceInformation = new ResolvedDeviceInformation
                        {
                            MacAddress = deviceInstance.MacAddress,
                            ModelName = deviceInstance.DeviceModelRaw,
                            SerialNumber = deviceInstance.SerialNumber,
                            Mcid = deviceInstance.Mcid
                        };

                        if (deviceInstance.SupportStatus == DeviceResultCode.DeviceSupported)
                        {
                            if (HasValidIdentity(deviceInstance.DeviceModel, deviceId.SerialNumber))
                            {
                                if (HasValidSerialNumber(deviceId.SerialNumber))
                                {
                                    // Get the instruction set from MPS
                                    var sw = new Stopwatch();
                                    sw.Start();

                                    // Marks the device as valid before validation starts, so
                                    // GetMcoDeviceResponse maps item responses instead of
                                    // returning placeholder results.
                                    isValidDevice = true;

                                    // Must run before the optimizer and list construction, because
                                    // it adds the MCO-derived config items to ciRequests. The
                                    // model name comes from the resolved information filled just
                                    // above.
                                    this.InitialMcoValidation(deviceResponse.ResolvedDeviceInformation.ModelName);
                                    sw.Stop();
                                    EapDatPerformanceLog.Info($"src={nameof(DeviceRequest)} method={nameof(this.NewExecute)} message={string.Format("Retrieved instructions for requested configuration items in {0}ms", sw.ElapsedMilliseconds)}");

                                    // Figure out which ConfigItems to remove from the optimizer ignore list
                                    ICollection<string> excludeList = this.RequestOptimizer.OptimizeFromDeviceInstance(deviceInstance, this.ciRequests, deviceResponse);

                                    // Create construction lists
                                    this.CreatePipelineConstructionLists(excludeList);

                                    PipelineLog.Debug("Pipeline construction lists created: " + this.pipelineConstructionLists.Count + " lists created");

                                    foreach (var pipelineConstructionList in this.pipelineConstructionLists)
                                    {
                                        //To Invoke User defined Request Processor
                                        this.InvokeProcessors(pipelineConstructionList.Value, "RequestProcessor");

                                        // As in Execute, items already Failed are left out of MCO
                                        // batch pipelines but stay in the list passed to the else
                                        // branch.
                                        var configItemRequestsToConstruct = pipelineConstructionList.Value.Where(cir => cir.Response.Result != McoResultCode.Failed).ToList();

                                        // Build pipelines for the pipeline list
                                        if (pipelineConstructionList.Key == WsMcoItemList && pipelineConstructionList.Value.Count > 0)
                                        {
                                            // Build WS_MCO Pipelines
                                            this.ConstructWsMcoPipelines(configItemRequestsToConstruct);
                                        }
                                        else if (pipelineConstructionList.Key == LedmMcoItemList && pipelineConstructionList.Value.Count > 0)
                                        {
                                            // Build LEDM_MCO Pipelines
                                            this.ConstructLedmMcoPipelines(configItemRequestsToConstruct);
                                        }
                                        else if (pipelineConstructionList.Key == SnmpMcoItemList && pipelineConstructionList.Value.Count > 0)
                                        {
                                            // Build SNMP_MCO Pipelines
                                            this.ConstructSnmpMcoPipelines(configItemRequestsToConstruct);
                                        }
                                        else if (pipelineConstructionList.Key == CdmMcoitemList && pipelineConstructionList.Value.Count > 0)
                                        {
                                            // Build CDM_MCO Pipelines
                                            this.ConstructCdmMcoPipelines(configItemRequestsToConstruct);
                                        }
                                        else
                                        {
                                            // Build Whitelist/Blacklist Pipelines
                                            this.ConstructPipelines(pipelineConstructionList.Value);
                                            // Empty MCO lists also reach this branch, and running
                                            // them sets the device result to DeviceSupported
                                            // unless the request was canceled.
                                            PipelineLog.Verbose("Beginning execution for " + pipelineConstructionList.Key + " pipeline construction list");
                                        }

                                        // For debugging, log items going into the list
                                        foreach (var item in pipelineConstructionList.Value)
                                        {
                                            PipelineLog.Verbose("Construction list item: " + item.ConfigItem.ConfigItemId);
                                        }

                                        // Execute the list
                                        this.ExecutePipelines(false);

                                        //To Invoke User defined Response Processor
                                        this.InvokeProcessors(pipelineConstructionList.Value, "ResponseProcessor");
                                    }
                                }
                                else
                                {
                                    deviceResponse.Result = DeviceResultCode.InvalidSerialNumber;
                                    deviceResponse.Reason = DeviceResultReason.None;
                                }
                            }
                            else
                            {
                                deviceResponse.Result = DeviceResultCode.DeviceNotSame;
                                deviceResponse.Reason = DeviceResultReason.None;
                            }
                        }
                        else
                        {
                            // Device not supported
                            foreach (var configItemRequest in this.ciRequests)
                            {
                                configItemRequest.Response.Result = McoResultCode.McoNotSupported;
                                configItemRequest.Response.ResultReason = McoResultReason.None;
                            }
                        }
                    }
                    else
                    {
                        PipelineLog.Info(string.Format("DeviceRequest NewExecute() failed to resolve device with address={0}, result={1}, reason={2}", this.deviceAccess.Address, this.deviceResponse.Result, this.deviceResponse.Reason));
                        if (this.clientRequest.IsCanceled)
                        {
                            this.deviceResponse.Result = DeviceResultCode.Canceled;
                            this.deviceResponse.Reason = DeviceResultReason.None;
                            PipelineLog.Debug("DeviceRequest NewExecute() setting deviceResponse to Canceled for deviceRequest Id=" + this.deviceResponse.DeviceRequest.RequestId + " for clientRequest Id=" + this.clientRequest.RequestId);
                        }

                        // Logged only on the failed-resolution path; every path is timed in the
                        // finally block.
                        PipelineLog.Debug("DeviceRequest NewExecute() end: " + this.deviceAccess.Address);
                    }

                    // Update the IPv4 Address validation response
                    if (deviceResponse.ConfigItemResponses.FirstOrDefault().Value?.Binding != null)
                    {
                        // Same post-Set SNMP re-validation as in Execute, keyed on the first item
                        // response only.
                        if (deviceResponse.ConfigItemResponses.FirstOrDefault().Value.Binding.CausesSnmpV1V2ReadAccessChange && options.VerifyCredentials)
                        {
                            if (deviceResponse.ConfigItemResponses.FirstOrDefault().Value.OperationType == RequestOperationType.Set)
                            {
                                // Clear cache for new IP Address
                                NetworkManager.Instance.ClearAllCaches(new DeviceAddress { HostAddress = this.deviceAccess.Address });
                                var validationResult = new CredentialValidator().Validate(Access, options.SnmpTimeout, 0);

                                deviceResponse.AuthenticationResponses.SnmpV1ReadResponse = validationResult.SnmpV1ReadResponse.AuthenticationResponse;
                                deviceResponse.AuthenticationResponses.SnmpV1ReadWriteReadResponse = validationResult.SnmpV1ReadWriteReadResponse.AuthenticationResponse;
                                deviceResponse.AuthenticationResponses.SnmpV1ReadWriteWriteResponse = new CredentialValidator().CheckSnmpV1ReadWriteWrite(Access, options.SnmpTimeout, DeviceResponse.AuthenticationResponses.SnmpV1ReadWriteReadResponse, 0).AuthenticationResponse;
                            }
                        }
                    }
                }
                else
                {
                    // Cloud-connected addresses skip ping, credential validation, discovery and
                    // the identity and serial checks.
                    PipelineLog.Debug("Begin execution of CloudConnected device");

                    // The binding is resolved directly, and its support status is not checked
                    // before validation and execution.
                    this.deviceInstance = BindingFactory.Instance.GetDeviceBinding(this.Access, this.options);

                    // Execute wpp_mcoinstructionset file.
                    var sw = new Stopwatch();
                    sw.Start();

                    // The cloud path always counts as a valid device, so GetMcoDeviceResponse maps
                    // item responses here too.
                    isValidDevice = true;

                    // Uses the instance's DeviceModel because ResolvedDeviceInformation is not
                    // filled on this path.
                    this.InitialMcoValidation(deviceInstance.DeviceModel);
                    sw.Stop();
                    EapDatPerformanceLog.Info($"src={nameof(DeviceRequest)} method={nameof(this.NewExecute)} message={string.Format("Retrieved instructions for requested configuration items in {0}ms", sw.ElapsedMilliseconds)}");

                    // Figure out which ConfigItems to remove from the optimizer ignore list
                    ICollection<string> excludeList = this.RequestOptimizer.OptimizeFromDeviceInstance(deviceInstance, this.ciRequests, deviceResponse);

                    // Create construction lists
                    this.CreatePipelineConstructionLists(excludeList);

                    PipelineLog.Debug("Pipeline construction lists created: " + this.pipelineConstructionLists.Count + " lists created");

                    // The lists were just built from ciRequests after validation added the MCO
                    // items, so only validated MCOs get pipelines.
                    foreach (var pipelineConstructionList in this.pipelineConstructionLists)
                    {
                        //To Invoke User defined Request Processor
                        this.InvokeProcessors(pipelineConstructionList.Value, "RequestProcessor");

                        var configItemRequestsToConstruct = pipelineConstructionList.Value.Where(cir => cir.Response.Result != McoResultCode.Failed).ToList();

                        // Build pipelines for the pipeline list
                        if (pipelineConstructionList.Key == WsMcoItemList && pipelineConstructionList.Value.Count > 0)
                        {
                            // Build WS_MCO Pipelines
                            this.ConstructWsMcoPipelines(configItemRequestsToConstruct);
                        }
                        else if (pipelineConstructionList.Key == LedmMcoItemList && pipelineConstructionList.Value.Count > 0)
                        {
                            // Build LEDM_MCO Pipelines
                            this.ConstructLedmMcoPipelines(configItemRequestsToConstruct);
                        }
                        else if (pipelineConstructionList.Key == SnmpMcoItemList && pipelineConstructionList.Value.Count > 0)
                        {
                            // Build SNMP_MCO Pipelines
                            this.ConstructSnmpMcoPipelines(configItemRequestsToConstruct);
                        }
                        else if (pipelineConstructionList.Key == CdmMcoitemList && pipelineConstructionList.Value.Count > 0)
                        {
                            // Build CDM_MCO Pipelines
                            this.ConstructCdmMcoPipelines(configItemRequestsToConstruct);
                        }
                        else
                        {
                            // Build Whitelist/Blacklist Pipelines
                            this.ConstructPipelines(pipelineConstructionList.Value);
                            PipelineLog.Verbose("Beginning execution for " + pipelineConstructionList.Key + " pipeline construction list");
                        }

                        // For debugging, log items going into the list
                        foreach (var item in pipelineConstructionList.Value)
                        {
                            PipelineLog.Verbose("Construction list item: " + item.ConfigItem.ConfigItemId);
                        }

                        // Execute the list
                        this.ExecutePipelines(false);

                        //To Invoke User defined Response Processor
                        this.InvokeProcessors(pipelineConstructionList.Value, "ResponseProcessor");
                    }
                }
            }
            catch (EapDeviceTimeoutException)
            {
                // Device timeouts end the run as unreachable; FinalResponseCreation in the finally
                // block still builds an MCO response from whatever item results exist.
                deviceResponse.Result = DeviceResultCode.DeviceNotReachable;
                deviceResponse.Reason = DeviceResultReason.None;
                deviceResponse.Details.Add("FailureDetails", "Device is not responding to network requests.");

                PipelineLog.Warn("Network timeout (pipelines).  Device not responding: " + deviceAccess.Address);
            }
            catch (EapInvalidSnmpV3CredentialsException)
            {
                deviceResponse.Result = DeviceResultCode.SnmpV3AuthenticationFailure;
                deviceResponse.Reason = DeviceResultReason.None;

                PipelineLog.Warn("SNMPv3 network credentials are invalid: " + deviceAccess.Address);
            }
            catch (EapSnmpV3FipsComplianceException)
            {
                deviceResponse.Result = DeviceResultCode.HostSnmpV3FipsComplianceFailure;
                deviceResponse.Reason = DeviceResultReason.SnmpV3NonFipsAlgorithm;

                PipelineLog.Warn("src=DeviceRequest, method=NewExecute, address= " + deviceAccess.Address
                                         + " exception=FIPS compliance error, message=The SNMPv3 credentials include a non-FIPS algorithm and the Windows host is FIPS-enabled ");
            }

            catch (SnmpSocketException snmpSocketException)
            {
                // Same classification as Execute: name resolution errors versus unreachable, using
                // the inner SocketException when present.
                var socketException = snmpSocketException.InnerException as SocketException;
                if (socketException != null)
                {
                    PipelineLog.Error("src=DeviceRequest method=NewExecute" + " address=" + this.Access.Address + " socketException message=" + socketException.Message + " " + "socketErrorCode=" + socketException.SocketErrorCode);

                    if (socketException.SocketErrorCode == SocketError.NoData || socketException.SocketErrorCode == SocketError.HostNotFound)
                    {
                        deviceResponse.Result = DeviceResultCode.NameResolutionFailure;
                        deviceResponse.Reason = DeviceResultReason.None;
                    }
                    else
                    {
                        deviceResponse.Result = DeviceResultCode.DeviceNotReachable;
                        deviceResponse.Reason = DeviceResultReason.None;
                        deviceResponse.Details.Add("SnmpSocketException", string.Format("error={0}, message={1}", socketException.ErrorCode, socketException.Message));
                    }
                }
                else
                {
                    PipelineLog.Error("src=DeviceRequest method=NewExecute" + " address=" + this.Access.Address + "exceptionType=SnmpSocketException message=" + snmpSocketException.Message);
                    
                    deviceResponse.Result = DeviceResultCode.DeviceNotReachable;
                    deviceResponse.Reason = DeviceResultReason.None;
                    deviceResponse.Details.Add("SnmpSocketException", "message=" + snmpSocketException.Message);
                }
            }
            // This catch is needed to capture SocketExceptions that are not wrapped in a custom exception
            // in the Eap Framework, RawSocket is the main offender
            catch (SocketException socketException)
            {
                this.HandleSocketException(socketException);
            }
            // UCDv2.5 - "OAuth: Invalid OAuth Token", if OAuth token is not valid for the device. only MCO item get failed.
            // Rest should work properly
            catch (EapOAuthAccessException e)
            {
                // The exception message is always kept in the details, but the device result
                // becomes OAuthAuthenticationFailure only for an Unauthorized web error or when
                // OAuth is managed.
                PipelineLog.Error("src=DeviceRequest method=NewExecute" + " address=" + this.Access.Address + "exceptionType=EapOAuthAccessException message=" + e.Message);
                deviceResponse.Details.Add("EapOAuthAccessException", "message=" + e.Message);
                if ((e?.InnerException is EapWebProtocolException && ((EapWebProtocolException)e.InnerException).Status.Equals("Unauthorized")) || Access.ManageOAuth)
                {
                    deviceResponse.Result = DeviceResultCode.OAuthAuthenticationFailure;
                    deviceResponse.Reason = DeviceResultReason.None;
                }
            }
            catch (Exception e)
            {
                // Wrapped socket errors are classified as network failures; anything else becomes
                // UnknownException.
                var socketException = e.InnerException as SocketException;
                if (socketException != null)
                {
                    this.HandleSocketException(socketException);
                }
                else
                {
                    PipelineLog.Error("src=DeviceRequest method=NewExecute" + " address= " + this.Access.Address + " " + "message=Caught a general exception" + "exceptionType= " + e.GetType().Name + ", exceptionMessage= " + e.Message);
                    deviceResponse.Result = DeviceResultCode.UnknownException;
                    deviceResponse.Reason = DeviceResultReason.None;
                    deviceResponse.Details.Add("Exception", e.Message);
                }
            }
            finally
            {
                // Builds and attaches the MCO device response before MarkRequestComplete, so it is
                // in place when waiters are released; it catches its own exceptions.
                this.FinalResponseCreation();

                // Make sure any waiters are released
                threadManager?.MarkRequestComplete(this);

                // The Evict permanently removes cache entries per device after failure, timeout or success.
                // It is a No-Op for all the other cache policies.
                try
                {
                    // The cache clearing, timing and logging are wrapped so that an exception
                    // there is logged instead of escaping the finally block.
                    NetworkManager.Instance.ClearAllCaches(new DeviceAddress { HostAddress = this.Access.Address });
                    this.dtFinish = DateTime.Now;
                    this.deviceResponse.ElapsedTime = this.dtFinish - this.dtStart;

                    PipelineLog.DebugFormat("src=DeviceRequest method=NewExecute address={0} message=" + "complete in {1:0.0}ms with  Result {2} and Reason: {3}", deviceAccess.Address, deviceResponse.ElapsedTime.TotalMilliseconds, deviceResponse.Result, deviceResponse.Reason);
                    EapDatPerformanceLog.Info("src=" + "DeviceRequest" + " method=" + "NewExecute" + " address=" + this.Access.Address + " " + string.Format("message=Processed device request in {0}ms", deviceResponse.ElapsedTime.TotalMilliseconds));

                    LogExtraInfoOnFailedNone(this.deviceResponse);
                }
                catch (Exception e)
                {
                    // Exceptions in this tail are only logged; the device result is left as it is.
                    PipelineLog.Error("src=DeviceRequest method=NewExecute"
                                          + " Final block" + " address= " + this.Access.Address + " " + "message=Caught a general exception" + "exceptionType= " + e.GetType().Name + ", exceptionMessage= " + e.Message);
                }
            }
        }

        /// <summary>
        /// Builds the MCO-level response from the item responses, runs the MCO response processors,
        /// and sets the overall result code and reason, then attaches the result to the device
        /// response. Any exception turns the device result into UnknownException.
        /// </summary>
        private void FinalResponseCreation()
        {
            try
            {
                //Merge Valid and InValid ConfigItems for Response
                foreach (var configItem in invalidConfigItemRequest)
                {
                    // Items whose request processor failed are added only now, so they appear in
                    // the response without ever having had a pipeline.
                    this.ciRequests.Add(configItem);
                    this.deviceResponse.Add(configItem.Response);
                }

                //After response is collected
                var mcoDeviceResponse = this.GetMcoDeviceResponse();

                // Each recorded response processor receives the whole MCO device response and this
                // MCO's name.
                foreach (var mcoWithResponseProcessor in this.mcosWithResponseProcessor)
                {
                    var mcoResponseProcessorIsValid = this.ProcessMco(mcoWithResponseProcessor.CustomProcessors.McoResponseProcessorName, mcoDeviceResponse, mcoWithResponseProcessor.Name);
                    if (!mcoResponseProcessorIsValid)
                    {
                        PipelineLog.Error($"DeviceRequest.FinalResponseCreation failed with processing the response for item={mcoWithResponseProcessor.Name} using response processor={mcoWithResponseProcessor.CustomProcessors.McoResponseProcessorName}");
                        // A failed response processor replaces that MCO's result with Failed and
                        // ItemResponseProcessorFailed, which the AnyMcoResponseFailed check below
                        // then counts.
                        mcoDeviceResponse.UpdateMcoResponse(mcoWithResponseProcessor, new McoResponseResult { ResultCode = McoResultCode.Failed, ResultReason = McoResultReason.ItemResponseProcessorFailed });
                        continue;
                    }
                }

                // GetMcoDeviceResponse starts the code at Failed, so this branch applies only if a
                // response processor set Canceled.
                if (this.McoResponseIsCanceled(mcoDeviceResponse))
                {
                    mcoDeviceResponse.responseResultReason = ResponseResultReason.None;

                    mcoDeviceResponse.McoResponses.ToList().ForEach(r =>
                    {
                        // Only MCOs that never got a result (None with reason None) are relabeled
                        // Canceled; finished ones keep their results.
                        if (r.Value.ResultCode == McoResultCode.None && r.Value.ResultReason == McoResultReason.None)
                        {
                            r.Value.ResultCode = McoResultCode.Canceled;
                        }
                    });
                }
                else if (this.AllMcoResponsesSucceeded(mcoDeviceResponse))
                {
                    // AllMcoResponsesSucceeded is true for an empty set, so this count check keeps
                    // an empty response from becoming Success.
                    if (mcoDeviceResponse?.McoResponses?.Count != 0)
                    {
                        mcoDeviceResponse.responseResultCode = ResponseResultCode.Success;
                        mcoDeviceResponse.responseResultReason = ResponseResultReason.None;
                    }
                }

                // MATMOLOCO-2787 - Handle scenario if McoResponses count=0 for the above strategy.
                if (mcoDeviceResponse?.McoResponses?.Count == 0)
                {
                    // An empty response gets a McoValidationFailed detail instead of the
                    // failed-item check below, and its code stays as it was.
                    MelteRoraryLog.Error($"McoResponses count = 0");
                    mcoDeviceResponse.DeviceResultDetails.Add("McoValidationFailed", "Mco Validation Failed");
                }
                else if (this.AnyMcoResponseFailed(mcoDeviceResponse))
                {
                    // For example, results {Success, Failed} give Failed with
                    // AtLeastOneItemFailed. Results {Success, Unknown} match neither branch and
                    // keep the initial Failed code with Unknown reason.
                    McoTranslationLog.Verbose("DeviceRequest.FinalResponseCreation device response contains at least on item response in a failed state.");
                    mcoDeviceResponse.responseResultCode = ResponseResultCode.Failed;
                    mcoDeviceResponse.responseResultReason = ResponseResultReason.AtLeastOneItemFailed;
                }

                // Snapped responses are processed with the validation response kept by
                // InitialMcoValidation, just before the result is attached.
                McoDeviceRequestHandler.ProcessSnappedResponses(mcoDeviceResponse, this.validationResponse);

                this.deviceResponse.mcoDeviceResponse = mcoDeviceResponse;
            }
            catch (Exception ex)
            {
                // An error here also overwrites the device result with UnknownException, with the
                // message under Exception.
                MelteRoraryLog.Error($"Unexpected error occured in FinalResponseCreation:  {ex.Message}");
                deviceResponse.Result = DeviceResultCode.UnknownException;
                deviceResponse.Reason = DeviceResultReason.None;
                deviceResponse.Details.Add("Exception", ex.Message);
            }
        }

        /// <summary>
        /// Validates the client's MCOs against the resolved model and MC info and runs the request
        /// processors. It then splits the valid MCOs into groups and adds them as config items
        /// through AddConfigItems. Failed MCOs are left out of the groups, and those whose request
        /// processor failed become invalid config item requests.
        /// </summary>
        private void InitialMcoValidation(string modelName)
        {
            PipelineLog.Debug("DeviceRequest InitialMcoValidation() -> Start");
            var mcInfo = "";

            // mcoRequest is built from the resolved device information, so it must be in place
            // before request processors change it and before GetMcoDeviceResponse reads it.
            this.mcoRequest = this.GetMcoDeviceRequest();

            if (deviceAccess != null)
            {
                // PC-connected devices use the MCID read through the LEDM proxy; other devices use
                // the MCID of the resolved instance.
                if (deviceAccess.IsPcConnected)
                {
                    mcInfo = deviceAccess.PcConnectedAccess.MCID;
                }
                else
                {
                    mcInfo = deviceInstance.Mcid;
                }
            }

            var validationRequest = new McoValidationRequest
            {
                ModelName = modelName,
                MCInfo = MCInfo.CreateMCInfoFromString(mcInfo)
            };

            validationRequest.AddMcos(this.clientRequest.Mcos);
            // The validation covers Get only for Get requests; any other operation type is
            // validated as Set.
            validationRequest.ValidationFor = this.clientRequest.RequestOperationType == RequestOperationType.Get ?  McoTranslation.Message.ValidationType.Get : McoTranslation.Message.ValidationType.Set;
            validationRequest.EvaluateMcoConstraint = this.clientRequest.EvaluateMcoConstraint;

            var hadler = new McoValidationRequestHandler(validationRequest);
            var sw = new Stopwatch();

            sw.Start();
            // Replaces the empty validation response set at construction; GetMcoDeviceResponse and
            // ProcessSnappedResponses both read the new one.
            this.validationResponse = hadler.GetResponse() as McoValidationResponse;

            sw.Stop();
            
            var mcoNotFoundList = new List<Mco>();

            foreach (var item in validationResponse.McoResponses)
            {
                var mco = item.Key;

                // If valid, process the request and respose processors if available
                if (item.Value.ResultCode == McoResultCode.Success)
                {
                    // Process the request for MCOs
                    if (mco.CustomProcessors?.McoRequestProcessorName != null)
                    {
                        // The request processor receives the whole MCO device request, and a false
                        // result removes the MCO from this request.
                        var mcoRequestProcessorIsValid = this.ProcessMco(mco.CustomProcessors.McoRequestProcessorName, this.mcoRequest, mco.Name);

                        // If request processor fails then validation fails.
                        if (!mcoRequestProcessorIsValid)
                        {
                            PipelineLog.Error($"DeviceRequest.InitialMcoValidation failed with processing the request for item={mco.Name} using request processor={mco.CustomProcessors.McoRequestProcessorName}");
                            mcoNotFoundList.Add(mco);

                            // The failed MCO still gets a config item request marked
                            // ItemRequestProcessorFailed, which FinalResponseCreation later merges
                            // into the response.
                            var configItem = new ConfigItemRequest(mco.ToConfigItem(this.clientRequest.RequestOperationType));
                            configItem.Response.Result = McoResultCode.Failed;
                            configItem.Response.ResultReason = McoResultReason.ItemRequestProcessorFailed;
                            this.invalidConfigItemRequest.Add(configItem);
                        }
                    }

                    if (mco.CustomProcessors?.McoResponseProcessorName != null)
                    {
                        // Response processors run later in FinalResponseCreation, and only for
                        // MCOs that passed validation here.
                        this.mcosWithResponseProcessor.Add(mco);
                    }
                }
                else
                {
                    // MCOs that failed validation are left out of the groups; their validation
                    // results reach the response through GetMcoDeviceResponse.
                    mcoNotFoundList.Add(mco);
                }
            }

            // Removes the rejected MCOs from mcoRequest's list, keeping the rest in their original
            // order.
            var mcoList = this.mcoRequest.Mcos.Except(mcoNotFoundList).ToList();

            // MCOs without attributes are treated as ordinary and go into the shared first group.
            var mcoWithSetValueOneByOneList = mcoList.Where(obj => obj.McoAttributes != null && obj.McoAttributes.Contains(McoAttribute.SetValueOneByOne)).ToList();
            var normalMcoList = mcoList.Except(mcoWithSetValueOneByOneList).ToList();

            var validMcosList = new List<List<Mco>>();

            if (normalMcoList.Any())
            {
                // All ordinary MCOs share one group; each SetValueOneByOne MCO adds groups of its
                // own below.
                validMcosList.Add(normalMcoList.ToList());
            }

            foreach (var mcoWithSetValueOneByOne in mcoWithSetValueOneByOneList)
            {
                // The ValueType capability is compared by name. For Set requests,
                // "McoCollectionSet" yields one group per inner list and "McoCollection" one group
                // per element; any other case yields one group holding a new copy of the whole
                // MCO.
                var collectionType = mcoWithSetValueOneByOne.Metadata.Capabilities["ValueType"].ToString();

                if (this.ClientRequest.RequestOperationType == RequestOperationType.Set && collectionType.Equals("McoCollectionSet"))
                {
                    foreach (List<Mco> collectionSetValue in mcoWithSetValueOneByOne.Value as Collection<List<Mco>>)
                    {
                        var collectionSetArray = new Collection<List<Mco>> { collectionSetValue };
                        // For example, a collection set with three inner lists becomes three
                        // groups, each holding one MCO with the same name, type, metadata,
                        // accessibility and attributes and a single inner list as its value.
                        var splitIndividualMco = new List<Mco> { new Mco(mcoWithSetValueOneByOne.Name, collectionSetArray, mcoWithSetValueOneByOne.Type) { Metadata = mcoWithSetValueOneByOne.Metadata, ClientAccessibility = mcoWithSetValueOneByOne.ClientAccessibility, McoAttributes = mcoWithSetValueOneByOne.McoAttributes } };
                        validMcosList.Add(splitIndividualMco);
                    }
                }
                else if (this.clientRequest.RequestOperationType == RequestOperationType.Set && collectionType.Equals("McoCollection"))
                {
                    foreach (var item in mcoWithSetValueOneByOne.Value as Collection<Mco>)
                    {
                        var collectionMco = new Collection<Mco> { item };
                        // Each element is wrapped in a one-element collection under the original
                        // name, so every element is set in a separate item.
                        var splitIndividualMco = new List<Mco> { new Mco(mcoWithSetValueOneByOne.Name, collectionMco, mcoWithSetValueOneByOne.Type) { Metadata = mcoWithSetValueOneByOne.Metadata, ClientAccessibility = mcoWithSetValueOneByOne.ClientAccessibility, McoAttributes = mcoWithSetValueOneByOne.McoAttributes } };
                        validMcosList.Add(splitIndividualMco);
                    }
                }
                else
                {
                    // Get requests and non-collection values are wrapped without splitting,
                    // keeping the same value object.
                    var validMco = new List<Mco> { new Mco(mcoWithSetValueOneByOne.Name, mcoWithSetValueOneByOne.Value, mcoWithSetValueOneByOne.Type) { Metadata = mcoWithSetValueOneByOne.Metadata, ClientAccessibility = mcoWithSetValueOneByOne.ClientAccessibility, McoAttributes = mcoWithSetValueOneByOne.McoAttributes } };
                     validMcosList.Add(validMco);
                }
            }

            //Add to ConfigurationItems - below function only deal with list of valid Mcos
            this.AddConfigItems(validMcosList);

            // Build the device request
            var deviceRequestOptions = new RequestOptions(this.clientRequest.Options);

            // Since we use the PC connected communication channel for PC connected identity, pre-ping not needed.
            if (this.deviceAccess.PcConnectedAccess != null)
            {
                deviceRequestOptions.EnablePrePing = false;
            }
            PipelineLog.Debug("DeviceRequest InitialMcoValidation() -> End");
        }

        private DeviceInformation GetDeviceInformation()
        {
            // Reads the resolved model, serial and MAC from ResolvedDeviceInformation, so it
            // relies on that object having been set.
            return new DeviceInformation
            {
                DeviceAddress = this.deviceAccess.Address,
                DeviceCredentials = this.deviceAccess.Credentials,
                ModelName = this.deviceResponse.ResolvedDeviceInformation.ModelName,
                PcConnectedAccess = this.deviceAccess.PcConnectedAccess,
                RequestOperationType = this.clientRequest.RequestOperationType,
                SerialNumber = this.deviceResponse.ResolvedDeviceInformation.SerialNumber,
                MacAddress = this.deviceResponse.ResolvedDeviceInformation.MacAddress
            };
        }

        private McoDeviceRequest GetMcoDeviceRequest()
        {
            // The device request carries the client's MCOs, the constraint flag, the MC info, the
            // log id and the options.
            return new McoDeviceRequest((IDeviceInfo)this.GetDeviceInformation(), this.clientRequest.Mcos, this.clientRequest.EvaluateMcoConstraint)
            {
                MCInfo = this.GetMCInfo(),
                UniqueLogId = this.clientRequest.UniqueLogId,
                Options = this.clientRequest.Options
            };
        }

        private McoDeviceResponse GetMcoDeviceResponse()
        {
            // Starts as Failed with reason Unknown; FinalResponseCreation may change these codes
            // once the item responses are in.
            var mcoDeviceResponse = new McoDeviceResponse
            {
                DeviceResultCode = this.deviceResponse.Result,
                DeviceResultReason = this.deviceResponse.Reason,
                DeviceAuthenticationResponse = this.deviceResponse.AuthenticationResponses,
                responseResultCode = ResponseResultCode.Failed,
                responseResultReason = ResponseResultReason.Unknown
            };

            PipelineLog.Debug(String.Format("DAT DeviceAuthenticationResponse AdminResponse =  {0}  OAuthResponse = {1} " +
                                            "SnmpV1ReadOnlyMode= {2} SnmpV1ReadResponse= {3} SnmpV1ReadWriteReadResponse= {4} " +
                                            "SnmpV1ReadWriteWriteResponse = {5} SnmpV3Response= {6}", mcoDeviceResponse.DeviceAuthenticationResponse.AdminResponse, mcoDeviceResponse.DeviceAuthenticationResponse.OAuthResponse,
                                                                                                       mcoDeviceResponse.DeviceAuthenticationResponse.SnmpV1ReadOnlyMode, mcoDeviceResponse.DeviceAuthenticationResponse.SnmpV1ReadResponse, mcoDeviceResponse.DeviceAuthenticationResponse.SnmpV1ReadWriteReadResponse,
                                                                                                       mcoDeviceResponse.DeviceAuthenticationResponse.SnmpV1ReadWriteWriteResponse, mcoDeviceResponse.DeviceAuthenticationResponse.SnmpV3Response));

            //Device Result Details
            mcoDeviceResponse.DeviceResultDetails.Add(this.deviceResponse.Details);

            mcoDeviceResponse.MCInfo = this.GetMCInfo();
            mcoDeviceResponse.ResolvedDeviceInformation = this.deviceResponse.ResolvedDeviceInformation;

            // Device is not supported, return failed response for all client request mcos
            // MCO - Request with modelname should return NotSupported when device is not supported
            if (!this.isValidDevice && this.deviceResponse.Result != DeviceResultCode.DeviceSupported)
            {
                mcoDeviceResponse.responseResultCode = ResponseResultCode.Failed;
                mcoDeviceResponse.responseResultReason = ResponseResultReason.None;

                foreach (var mco in this.clientRequest.Mcos)
                {
                    var mcoResponseResult = new McoResponseResult
                    {
                        ResultCode = McoResultCode.None,
                        ResultReason = McoResultReason.None
                    };

                    mcoDeviceResponse.AddMcoResponse(mco, mcoResponseResult);
                }

                return mcoDeviceResponse;
            }

            //Mco Responses
            foreach (var configItemResponse in this.deviceResponse.ConfigItemResponses)
            {
                // One item response can match several MCOs that share its name, since each split
                // SetValueOneByOne group keeps the original name.
                foreach (var mco in this.mcoRequest.Mcos.Where(o => o.Name == configItemResponse.Key).ToList())
                {
                    if (mco == null)
                    {
                        PipelineLog.Warn("DeviceRequest.GetMcoDeviceResponse encountered a null item in the response item list.");
                        continue;
                    }

                    //ConfigItemResponse to ConfigItem Conversion in Response
                    var mcoResponseResult = new McoResponseResult
                    {
                        ResultCode = McoResultCode.Unknown,
                        ResultReason = McoResultReason.Unknown
                    };

                    // In case response for item is valid
                    if (configItemResponse.Value != null)
                    {
                        if (this.clientRequest.RequestOperationType == RequestOperationType.Get && mco.Metadata != null)
                        {
                            // For Get, MCOs with an EapId identifier take the typed value and all
                            // others take the raw value.
                            mco.Value = mco.Metadata.Identifier.Type == IdentifierType.EapId ? configItemResponse.Value.TypedValue : configItemResponse.Value.Value;
                        }
                        // Update MCO for Set/ReturnValueOnSet case
                        if (this.clientRequest.RequestOperationType == RequestOperationType.Set && mco.Metadata != null)
                        {
                            // For Set, a value is returned only for EapId or CdmPath MCOs carrying
                            // ReturnValueOnSet; all others keep the value they were given.
                            if ((mco.Metadata.Identifier.Type == IdentifierType.EapId || mco.Metadata.Identifier.Type == IdentifierType.CdmPath) && mco.McoAttributes.Contains(McoAttribute.ReturnValueOnSet))
                            {
                                mco.Value = configItemResponse.Value.Value;
                            }
                        }

                        //Normalize Value - NotNull only
                        if (mco.Value != null && mco.Metadata != null)
                        {
                            // Converts device values back into MCO values through PossibleValues,
                            // recursing into complex MCOs.
                            this.NormalizeToMcoValue(mco);
                        }

                        mcoResponseResult.ResultCode = configItemResponse.Value.Result;
                        mcoResponseResult.ResultReason = configItemResponse.Value.ResultReason;

                        //Copy the resultDetails Dictionary from configItemResponse to mcoResponse
                        mcoResponseResult.ResultDetails = configItemResponse.Value.ResultDetails;

                        // To Print the mco parameters that gets returned to Task Manager
                        PipelineLog.Debug(String.Format("DAT mcoresponse RequestOperation {0} mcoName= {1} mcoValue = {2} mcoResultCode= {3} mcoResultReason = {4} ", this.clientRequest.RequestOperationType, mco.Name, new ConfigItem(mco.Name, ConfigItemType.EapItem).ObfuscateLogValue(mco.Value), mcoResponseResult.ResultCode, mcoResponseResult.ResultReason));
                    }
                    else
                    {
                        // A null item response leaves the MCO at Unknown/Unknown but still adds it
                        // below.
                        PipelineLog.Warn("DeviceRequest.GetMcoDeviceResponse encountered an item response with a null value for item=" + mco.Name);
                    }

                    //ConfigItem Spec 2.1 Failure for Mco
                    var existingMco = mcoDeviceResponse.McoResponses.FirstOrDefault(mc => configItemResponse.Value != null && mc.Key.Name == configItemResponse.Value.ConfigItemId && mc.Key.Equals(mco)).Value;
                    if (existingMco != null)
                    {
                        // A later Failed replaces an earlier Success, so one failed group fails
                        // the whole MCO. Any other combination keeps the first result.
                        if (existingMco.ResultCode == McoResultCode.Success && mcoResponseResult.ResultCode == McoResultCode.Failed)
                        {
                            existingMco.ResultCode = McoResultCode.Failed;
                            existingMco.ResultReason = mcoResponseResult.ResultReason;
                            existingMco.ResultDetails = mcoResponseResult.ResultDetails;
                        }
                    }
                    else
                    {
                        mcoDeviceResponse.AddMcoResponse(mco, mcoResponseResult);
                    }
                }
            }

            // MCOs rejected by validation are appended with their validation results, so they
            // appear even though they never ran.
            mcoDeviceResponse.AddMcoResponses(
                    this.validationResponse.McoResponses
                        .Where(o => o.Value.ResultCode != McoResultCode.Success));

            return mcoDeviceResponse;
        }
        
        /// <summary>
        /// True only when some earlier step set the response code to Canceled.
        /// </summary>
        private bool McoResponseIsCanceled(McoDeviceResponse mcoDeviceResponse) => mcoDeviceResponse.responseResultCode == ResponseResultCode.Canceled;

        /// <summary>
        /// True as soon as one MCO result is Failed.
        /// </summary>
        private bool AnyMcoResponseFailed(IMcoResponse mcoDeviceResponse) => mcoDeviceResponse.McoResponses.Any(r => r.Value.ResultCode == McoResultCode.Failed);

        /// <summary>
        /// Counts not-found, not-supported and transform-not-supported as successes; for example
        /// {Success, McoNotSupported} is true, while {Success, Unknown} is false. It is also true
        /// for an empty set.
        /// </summary>
        private bool AllMcoResponsesSucceeded(IMcoResponse mcoDeviceResponse) => mcoDeviceResponse.McoResponses.All(r => r.Value.ResultCode == McoResultCode.Success || r.Value.ResultCode == McoResultCode.McoNotFound || r.Value.ResultCode == McoResultCode.McoNotSupported || r.Value.ResultCode == McoResultCode.TransformNotSupported);

        private void NormalizeToMcoValue(Mco mco)
        {
            // Simple MCOs with PossibleValues get their device value mapped to the matching MCO
            // value; complex MCOs recurse through their sub-MCOs.
            if (mco.Type == McoType.Simple)
            {
                if (mco.Value != null && mco.Metadata.Capabilities.ContainsKey("PossibleValues"))
                {
                    var possibleValues = mco.Metadata.Capabilities["PossibleValues"] as Collection<PossibleValue>;

                    // The lookup is done on the value's string form, so non-string values are
                    // converted with ToString first.
                    mco.Value = possibleValues.GetMcoValue(mco.Value.ToString());
                }
            }
            else if (mco.Type == McoType.Complex)
            {
                this.AssignMcoValuesForSubMcos(mco);
            }
        }

        private void AssignMcoValuesForSubMcos(Mco mco)
        {
            // The ValueType capability is cast directly, so it must hold a ValueType; value types
            // other than the three handled below are left alone.
            var valueType = (ValueType)mco.Metadata.Capabilities["ValueType"];

            switch (valueType)
            {
                case ValueType.McoCollectionSet:
                    var collectionSet = mco.Value as Collection<List<Mco>>;
                    // Every element of every inner list is normalized; a value of the wrong shape
                    // is logged and skipped.
                    if (collectionSet != null)
                    {
                        foreach (var setValue in collectionSet)
                        {
                            foreach (var setElement in setValue)
                            {
                                this.NormalizeToMcoValue(setElement);
                            }
                        }
                    }
                    else
                    {
                        PipelineLog.Warn("DeviceRequest.AssignMcoValuesForSubMcos contained an MCO with name=[" + mco.Name + "] of ValueType McoCollectionSet but its value was not a collection.");
                        return;
                    }

                    break;

                case ValueType.McoCollection:
                case ValueType.McoSet:
                    {
                        var mcoValue = mco.Value as IEnumerable<Mco>;
                        if (mcoValue != null)
                        {
                            // The values are turned into an array once, reusing the value if it
                            // already is one, before each sub-MCO is normalized.
                            var mcoValues = mcoValue as Mco[] ?? mcoValue.ToArray();
                            foreach (var value in mcoValues)
                            {
                                this.NormalizeToMcoValue(value);
                            }
                        }
                        else
                        {
                            PipelineLog.Warn("DeviceRequest.AssignMcoValuesForSubMcos contained an MCO with name=[" + mco.Name + "] of ValueType McoSet but its value was not an enumerable set of Mcos.");
                        }

                        break;
                    }
            }
        }

        private MCInfo GetMCInfo()
        {
            var mcInfo = "";
            // PC-connected devices use the proxy MCID; otherwise the resolved instance's MCID is
            // used, and with neither an empty string is parsed.
            if (this.deviceAccess.IsPcConnected && deviceAccess != null)
            {
                mcInfo = this.deviceAccess.PcConnectedAccess.MCID;
            }
            else if (deviceInstance != null)
            {
                mcInfo = this.deviceInstance.Mcid;
            }

            return MCInfo.CreateMCInfoFromString(mcInfo);
        }

        private bool ProcessMco<T>(string processorName, T paramObject, string mcoName)
        {
            object[] parameters;

            // Only three parameter types are accepted; any other T returns false before any
            // reflection is done.
            if (typeof(T) == typeof(McoDeviceRequest))
            {
                parameters = new object[] { paramObject as McoDeviceRequest, this.clientRequest.RequestOperationType };
            }
            else if (typeof(T) == typeof(McoDeviceResponse))
            {
                parameters = new object[] { paramObject as McoDeviceResponse, this.clientRequest.RequestOperationType };
            }
            else if (typeof(T) == typeof(Mco))
            {
                parameters = new object[] { paramObject as Mco, this.clientRequest.RequestOperationType };
            }
            else
            {
                return false;
            }

            // A null or empty processor name counts as failure.
            if (string.IsNullOrEmpty(processorName))
            {
                return false;
            }

            var currentAssembly = Assembly.GetExecutingAssembly();
            
            // Processors are looked up in this assembly under McoTranslation.CustomProcessors,
            // ignoring case, with a constructor taking the object and the operation type.
            var typeName = "McoTranslation.CustomProcessors." + processorName;

            var processor = currentAssembly.CreateInstance(
                 typeName,
                 true,
                 BindingFlags.CreateInstance,
                 null,
                 parameters,
                 CultureInfo.InvariantCulture,
                 null) as IProcessor;

            bool retVal = false;

            // An unknown type, or one that does not implement IProcessor, counts as failure; only
            // a created processor's own result can give true.
            if (null != processor)
            {
                retVal = processor.Process(mcoName);
            }
            else
            {
                PipelineLog.Error("DeviceRequest.ProcessMco processor is null.  Check the processor definition.");
            }

            return retVal;
        }
        
        /// <summary>
        /// Adds each MCO of every group to the client request as a config item, converting values
        /// to device form for Set requests. It then builds a ConfigItemRequest for every config
        /// item in the client request and adds it to ciRequests and the device response.
        /// </summary>
        private void AddConfigItems(List<List<Mco>> validMcosList)
        {
            foreach (var mcoList in validMcosList)
            {
                var validMcos = mcoList.ToArray();

                if (validMcos.Any())
                {
                    foreach (var mco in validMcos)
                    {
                        try
                        {
                            if (this.clientRequest.RequestOperationType == RequestOperationType.Set)
                            {
                                // For Set requests, MCO values are mapped to device values before
                                // the config item is built.
                                this.NormalizeToDeviceValue(mco);
                            }

                            PipelineLog.VerboseFormat("Adding {0} config item into client request.", mco.Name);
                            this.clientRequest.AddConfigItem(mco.ToConfigItem(this.clientRequest.RequestOperationType));

                        }
                        catch (Exception ex)
                        {
                            // Any failure while converting or adding turns that MCO into a failed
                            // McoValidationFailed response added straight to the device response,
                            // without a ConfigItemRequest in ciRequests.
                            var ciRequest = new ConfigItemRequest(mco.ToConfigItem(this.clientRequest.RequestOperationType));
                            ciRequest.Response.Result = McoResultCode.Failed;
                            ciRequest.Response.ResultReason = McoResultReason.McoValidationFailed;

                            PipelineLog.Error("McoValidationFailed in AddConfigItems. Error : "+ ex?.Message);
                            deviceResponse.Add(ciRequest.Response);
                        }
                    }
                }
            }

            // Create config item requests from the ConfigItemRequests
            foreach (var ci in this.clientRequest.ConfigItems)
            {
                var cir = new ConfigItemRequest(ci);
                var cirResponse = cir.Response;
                cirResponse.DeviceResponse = this.deviceResponse;

                this.ciRequests.Add(cir);
                this.deviceResponse.Add(cirResponse);
            }
        }
        
        private void NormalizeToDeviceValue(Mco mco)
        {
            // Mirror of NormalizeToMcoValue: simple MCOs are mapped through PossibleValues to
            // device values and complex MCOs recurse into their sub-MCOs.
            if (mco.Type == McoType.Simple)
            {
                if (mco.Value != null && mco.Metadata.Capabilities.ContainsKey("PossibleValues"))
                {
                    var possibleValues = mco.Metadata.Capabilities["PossibleValues"] as Collection<PossibleValue>;

                    // The lookup uses the value's string form and replaces the MCO's value in
                    // place.
                    mco.Value = possibleValues.GetDeviceValue(mco.Value.ToString());
                }
            }
            else if (mco.Type == McoType.Complex)
            {
                this.AssignDeviceValuesForSubMcos(mco);
            }
        }

        private void AssignDeviceValuesForSubMcos(Mco mco)
        {
            // Value types other than the three handled below leave the sub-MCOs unchanged.
            var mcoValueType = (ValueType)mco.Metadata.Capabilities["ValueType"];

            switch (mcoValueType)
            {
                case ValueType.McoCollectionSet:
                    var collectionSet = mco.Value as Collection<List<Mco>>;
                    // A collection-set value that is not a collection of lists is logged and left
                    // as it is.
                    if (collectionSet != null)
                    {
                        foreach (var setValue in collectionSet)
                        {
                            foreach (var setElement in setValue)
                            {
                                this.NormalizeToDeviceValue(setElement);
                            }
                        }
                    }
                    else
                    {
                        PipelineLog.Warn("DeviceRequest.AssignDeviceValuesForSubMcos contained an MCO with name=[" + mco.Name + "] of ValueType McoCollectionSet but its value was not a collection.");
                        return;
                    }

                    break;

                case ValueType.McoCollection:
                case ValueType.McoSet:
                    // Here the sub-MCOs are enumerated directly, without first turning them into
                    // an array.
                    var mcoCollection = mco.Value as IEnumerable<Mco>;
                    if (mcoCollection != null)
                    {
                        foreach (var value in mcoCollection)
                        {
                            this.NormalizeToDeviceValue(value);
                        }
                    }
                    else
                    {
                        PipelineLog.Warn("DeviceRequest.AssignDeviceValuesForSubMcos contained an MCO with name=[" + mco.Name + "] of ValueType McoSet but its value was not an enumerable set of Mcos.");
                    }

                    break;
            }
        }

        #endregion

        /// <summary>
        /// Bundles one request with its static item configuration and the list it was placed in,
        /// and is used only while CreatePipelineConstructionLists orders dependencies.
        /// </summary>
        private class ItemPlacementInfo
        {
            #region Properties

            /// <summary>
            /// Static configuration of the item: its access flag, value type and dependency ids
            /// drive the placement rules.
            /// </summary>
            public ItemConfigOz ConfigItem { get; set; }

            /// <summary>
            /// Null until the item is placed. Fips140Enabled keeps null because it is marked
            /// processed before it gets a list.
            /// </summary>
            public string ListName { get; set; }

            /// <summary>
            /// The request itself; list positions are found by looking it up with IndexOf.
            /// </summary>
            public ConfigItemRequest Request { get; set; }
            #endregion
        }
    }
}
