namespace IXVEVO.Ralvidor.Connector.Base
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Net.Http;
    using System.Net.NetworkInformation;
    using System.Net.Security;
    using System.Net.Sockets;
    using System.Security.Cryptography.X509Certificates;
    using System.ServiceModel;
    using System.Text;
    using System.Threading.Tasks;
    using System.Timers;
    using System.Web.Http;
    using IXVEVO.Ralvidor.Common.Api.Proxy;
    using IXVEVO.Ralvidor.Common.Code.EventRouter;
    using IXVEVO.Ralvidor.Common.Diagnostic;
    using IXVEVO.Ralvidor.Common.Utility;
    using IXVEVO.Ralvidor.Connector.Base.GetSettings;
    using IXVEVO.Ralvidor.Connector.Base.Web;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// The connector that registers with the cloud and keeps it informed.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class Connector : IConnector, IConnectorModule, IDisposable, ICloudConnector, IEventListener
    {
        /// <summary>
        /// InstanceContextMode.Single means one instance serves every WCF call. The status, timer
        /// and run state are shared by service calls, timer callbacks and event handlers.
        /// </summary>
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(Connector));
        private readonly ICloudProxyData proxyData;
        private readonly ICloudProxyAuditLogger log;
        private readonly IValidator connectorValidator;
        private readonly IServerCertificateValidator certificateValidator;
        private readonly IConnectorDiagnostics connectorDiagnostics;
        private readonly IRalvidorJsonClient ralvidorJsonClient;
        private readonly ISettingsSynchronizer settingsSynchronizer;
        private readonly IWorkResultResponder workResultResponder;
        private readonly IJamServicesClient jamServicesClient;
        private readonly IConnectorStateQuery connectorStateQuery;
        private readonly IConnectorHost connectorHost;
        private System.Timers.Timer cleanupRegistrationTimer;

        internal Task runTask;
        private TaskCompletionSource<int> taskCompletionSource;
        private const string DefaultRalvidorLocation = "https://management.fleet.example"; // Default RALVIDOR production location
        private const string DefaultResourceId = "jacc";
        private const string CompName = "IXVEVO.Ralvidor.Proxy.CloudProxy";
        private DateTime lastJamUpdate = DateTime.Now - TimeSpan.FromDays(1.0);
        private readonly TimeSpan defaultJamUpdate = TimeSpan.FromMinutes(10.0);
        private readonly string RunReasonStartup = "run_startup";
        private readonly string RunReasonStartRegistrationTimer = "run_start_registration_timer";
        private readonly string RunReasonRegistrationKeyChange = "run_registration_key_change";
        private readonly string RunReasonRegisterOrUnregister = "run_register_or_unregister";
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="Connector"/> class.
        /// </summary>
        /// <param name="cloudProxyData">The configuration Settings.</param>
        /// <param name="log">The audit log.</param>
        /// <param name="connectorValidator">The proxy validator object.</param>
        /// <param name="certificateValidator">The certificate validator for checking certificate revocation.</param>
        /// <param name="setupCertificateValidation">Responsible for setting up certificate validation.</param>
        /// <param name="connectorDiagnostics">Fault or Diagnostics IConnectorDiagnostics.</param>
        /// <param name="ralvidorJsonClient">The Json client used to communicate with ralvidor.</param>
        /// <param name="settingsSynchronizer">The settings synchronizer.</param>
        /// <param name="workResultResponder">The work result responder.</param>
        /// <param name="connectorStateQuery">The connector state query.</param>
        /// <param name="jamServicesClient">Provides ability to contact JAM.</param>
        /// <param name="connectorHost">Provides connectorHost operations</param>
        public Connector(ICloudProxyData cloudProxyData,
                         ICloudProxyAuditLogger log,
                         IValidator connectorValidator,
                         IServerCertificateValidator certificateValidator,
                         ISetupCertificateValidation setupCertificateValidation,
                         IConnectorDiagnostics connectorDiagnostics,
                         IRalvidorJsonClient ralvidorJsonClient,
                         ISettingsSynchronizer settingsSynchronizer,
                         IWorkResultResponder workResultResponder,
                         IJamServicesClient jamServicesClient,
                         IConnectorStateQuery connectorStateQuery,
                         IConnectorHost connectorHost)
        {
            Guard.ArgumentNotNull(cloudProxyData, nameof(cloudProxyData));
            Guard.ArgumentNotNull(log, nameof(log));
            Guard.ArgumentNotNull(connectorValidator, nameof(connectorValidator));
            Guard.ArgumentNotNull(certificateValidator, nameof(certificateValidator));
            Guard.ArgumentNotNull(setupCertificateValidation, nameof(setupCertificateValidation));
            Guard.ArgumentNotNull(connectorDiagnostics, nameof(connectorDiagnostics));
            Guard.ArgumentNotNull(ralvidorJsonClient, nameof(ralvidorJsonClient));
            Guard.ArgumentNotNull(settingsSynchronizer, nameof(settingsSynchronizer));
            Guard.ArgumentNotNull(workResultResponder, nameof(workResultResponder));
            Guard.ArgumentNotNull(jamServicesClient, nameof(jamServicesClient));
            Guard.ArgumentNotNull(connectorStateQuery, nameof(connectorStateQuery));
            Guard.ArgumentNotNull(connectorHost, nameof(connectorHost));

            this.proxyData = cloudProxyData;
            this.log = log;
            this.connectorValidator = connectorValidator;
            this.certificateValidator = certificateValidator;
            this.ConnectorStatus = ConnectorStatus.Unavailable;
            this.ExternalConnectorStatus = ConnectorStatus.Unavailable;
            this.connectorDiagnostics = connectorDiagnostics;
            this.ralvidorJsonClient = ralvidorJsonClient;
            this.settingsSynchronizer = settingsSynchronizer;
            this.workResultResponder = workResultResponder;
            this.jamServicesClient = jamServicesClient;
            this.connectorStateQuery = connectorStateQuery;
            this.connectorHost = connectorHost;

            this.ResourceId = DefaultResourceId;
            setupCertificateValidation.SetupServicePointManager(this.CloudProxyServerCertificateValidationCallback);
            // Framework-level revocation checking is turned off. Revocation is checked only
            // through VerifyCRL, and only when CheckCertificateRevocations is set.
            ServicePointManager.CheckCertificateRevocationList = false;
            Tracer.DebugMsg("Ctor");
        }

        public IConnectorDiagnostics ConnectorDiagnostics
        {
            get { return this.connectorDiagnostics; }
        }

        /// <summary>
        /// Gets or sets ResourceId.
        /// </summary>
        public string ResourceId { get; set; }

        public bool IsRunning
        {
            get
            {
                // False before the first StartAsync, when the source is still null, and false
                // again once Stop completes the task.
                return this.taskCompletionSource?.Task != null && !this.taskCompletionSource.Task.IsCompleted;
            }
        }

        public bool ValidateCertificates
        {
            get
            {
                // With no proxy data, certificate checks default to on.
                return this.proxyData == null || this.proxyData.ValidateCertificates;
            }
        }

        public bool CheckCertificateRevocations
        {
            get
            {
                return this.proxyData == null || this.proxyData.CheckCertificateRevocations;
            }
        }

        /// <summary>
        /// Checks SSL policy errors first and revocation second. When setStatus is false, the
        /// outcome is returned without changing either status property.
        /// </summary>
        private bool ValidateCertificate(X509Certificate certificate, SslPolicyErrors sslPolicyErrors, bool setStatus)
        {
            this.log.LogInfo(CompName, "Validating Certificate: " + ((certificate != null ? certificate.ToString() : null) ?? "(null)"));

            if (!this.VerifySslPolicyErrors(sslPolicyErrors))
            {
                if (setStatus)
                {
                    this.ConnectorStatus = ConnectorStatus.InvalidCertificate;
                    this.ExternalConnectorStatus = ConnectorStatus.InvalidCertificate;
                }

                return false;
            }

            if (this.CheckCertificateRevocations)
            {
                if (!this.VerifyCRL(certificate, setStatus))
                {
                    if (setStatus)
                    {
                        this.ConnectorStatus = ConnectorStatus.InvalidCertificate;
                        this.ExternalConnectorStatus = ConnectorStatus.InvalidCertificate;
                    }

                    return false;
                }
            }
            else
            {
                this.log.LogInfo(CompName, "Not validating Certificate revocation list");
            }

            this.log.LogInfo(CompName, "TROUBLESHOOTING PASS - Certificates - Valid Certificate");
            return true;
        }

        private bool VerifySslPolicyErrors(SslPolicyErrors sslPolicyErrors)
        {
            if (sslPolicyErrors != SslPolicyErrors.None)
            {
                // Every flag that is set gets its own log line before the combined value is
                // logged.
                if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNotAvailable) == SslPolicyErrors.RemoteCertificateNotAvailable)
                {
                    this.log.LogError(CompName, "TROUBLESHOOTING FAIL - Certificates - RemoteCertificateNotAvailable");
                }

                if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNameMismatch) == SslPolicyErrors.RemoteCertificateNameMismatch)
                {
                    this.log.LogError(CompName, "TROUBLESHOOTING FAIL - Certificates - RemoteCertificateNameMismatch");
                }

                if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateChainErrors) == SslPolicyErrors.RemoteCertificateChainErrors)
                {
                    this.log.LogError(CompName, "TROUBLESHOOTING FAIL - Certificates - RemoteCertificateChainErrors");
                }

                this.log.LogError(CompName, "TROUBLESHOOTING FAIL - Certificates - Invalid Certificate: " + sslPolicyErrors);
                return false;
            }

            return true;
        }

        private bool VerifyCRL(X509Certificate certificate, bool setStatus)
        {
            this.log.LogInfo(CompName, "Validating Certificate revocation list");

            if (certificate != null)
            {
                ValidationResult hasServerBeenRevoked = this.certificateValidator.HasCertificateBeenRevoked(certificate, this.proxyData.WebProxy);

                if (setStatus)
                {
                    // A certificate check can only replace the status when it is Offline or
                    // InvalidCertificate, so a passing check never moves Online or Registering. A
                    // failed revocation check below always overwrites the status.
                    if (this.ConnectorStatus == ConnectorStatus.Offline ||
                        this.ConnectorStatus == ConnectorStatus.InvalidCertificate)
                    {
                        this.ConnectorStatus = this.certificateValidator.Status;
                        this.ExternalConnectorStatus = this.certificateValidator.Status;
                    }
                }

                if (!hasServerBeenRevoked.Result)
                {
                    if (setStatus)
                    {
                        this.ConnectorStatus = this.certificateValidator.Status;
                        this.ExternalConnectorStatus = this.certificateValidator.Status;
                    }

                    this.log.LogError(CompName, "TROUBLESHOOTING FAIL - Certificates - Certificate failed CRL validation");
                    return false;
                }
            }
            else
            {
                this.log.LogError(CompName, "TROUBLESHOOTING FAIL - Certificates - Invalid Certificate.  Certificate is NULL");
                return false;
            }

            return true;
        }

        /// <summary> Validates and sets certificates. internal to allow unit test cases. </summary>
        internal bool CloudProxyServerCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            if (this.ValidateCertificates)
            {
                this.log.LogInfo(CompName, "CloudProxyServerCertificateValidationCallback: CertificateValidation is enabled.  Validating Certificate");

                var request = sender as HttpWebRequest;

                if (!string.IsNullOrEmpty(this.proxyData?.RalvidorLocation))
                {
                    // new Uri throws UriFormatException if RalvidorLocation is not an absolute URI, and
                    // that throw happens inside the TLS validation callback.
                    var ralvidorServerUri = new Uri(this.proxyData.RalvidorLocation);

                    // Only the RALVIDOR host may change ConnectorStatus. The remote EWS hosts below are
                    // checked with the same rules but leave the status alone.
                    if (request != null && request.RequestUri.Host == ralvidorServerUri.Host)
                    {
                        // Communication is with the JAM Server so update connector status
                        this.log.LogInfo(CompName, "JAM - Server Certificate Verification");
                        return this.ValidateCertificate(certificate, sslPolicyErrors, true);
                    }

                    if (request != null && MemoryCache.RemoteEwsRequestUriHost.Contains(request.RequestUri.Host))
                    {
                        // Communication is with a 3rd Party EWS Printer so don't update connector status
                        this.log.LogInfo(CompName, "RemoteEws - Server Certificate Verification");
                        return this.ValidateCertificate(certificate, sslPolicyErrors, false);
                    }
                }

                // Any other host gets the platform's default certificate validation result.
                return sslPolicyErrors == SslPolicyErrors.None;
            }
            else
            {
                this.log.LogInfo(CompName, "CloudProxyServerCertificateValidationCallback: CertificateValidation is disabled.  Not Validating Certificate");
            }

            // With validation disabled, every host's certificate is accepted, including when
            // sslPolicyErrors is not None.
            return true;
        }

        /// <summary>
        /// Publish an event to the router
        /// </summary>
        /// <param name="status">Current status when an event is published.</param>
        private static void PublishEvent(ConnectorStatus status)
        {
            Tracer.DebugMsg("Starting PublishEvent with status: " + status);
            ConnectorContext.EventRouter.PublishEvent(new ConnectorStatusChangedEvent(status));
            Tracer.DebugMsg("Ending PublishEvent with status: " + status);
        }

        /// <summary>
        /// Starts a registration timer for the configured interval to
        /// retry registration.
        /// </summary>
        internal void StartRegistrationTimer()
        {
            // Set a timer here that will call Run() again in X minutes.
            // Note that we are currently using the Run() method to cover both this registration retry functionality
            // as well as handling Registration Key changes and Unregistration. This allows us to make
            // the registration logic reasonably simple to avoid timing issues.
            Tracer.DebugMsg("Starting timer to retry registration in {0} minutes.", null, this.proxyData.RegistrationRetryDelay);
            this.StopRegistrationTimer();
            // StopRegistrationTimer above disposes any earlier timer first, so at most one retry
            // is ever pending.
            this.cleanupRegistrationTimer = new System.Timers.Timer();
            if (this.cleanupRegistrationTimer != null)
            {
                this.cleanupRegistrationTimer.Stop();
                // RegistrationRetryDelay is in minutes, for example 5 gives 300000 ms.
                // Timer.Interval throws ArgumentException for values of zero or less, so the delay
                // must be positive.
                this.cleanupRegistrationTimer.Interval = TimeSpan.FromMinutes(this.proxyData.RegistrationRetryDelay).TotalMilliseconds;
                // One-shot timer. RunAsync's finally starts a new one when another attempt is
                // needed.
                this.cleanupRegistrationTimer.AutoReset = false;

                // The handler is async void. RunAsync's body catches its own exceptions.
                this.cleanupRegistrationTimer.Elapsed += async (sender, e) =>
                {
                    await this.RunAsync(this.RunReasonStartRegistrationTimer);
                };

                this.cleanupRegistrationTimer.Enabled = true;
                this.cleanupRegistrationTimer.Start();
            }
        }

        /// <summary>
        /// Stops a registration timer for the configured interval.
        /// </summary>
        internal void StopRegistrationTimer()
        {
            if (this.cleanupRegistrationTimer != null)
            {
                Tracer.DebugMsg("Stopping registration timer.");
                this.cleanupRegistrationTimer.Stop();
                this.cleanupRegistrationTimer.AutoReset = false;
                this.cleanupRegistrationTimer.Enabled = false;
                this.cleanupRegistrationTimer.Dispose();
                this.cleanupRegistrationTimer = null;
            }
        }

        /// <summary>
        /// Handles a RalvidorEvent as a Connector.
        /// </summary>
        /// <param name="ralvidorEvent">The event.</param>
        public void OnEvent(RalvidorEvent ralvidorEvent)
        {
            Tracer.DebugMsg("Connector.OnEvent called");
            Guard.ArgumentNotNull(ralvidorEvent, nameof(ralvidorEvent));

            var @event = ralvidorEvent as ConfigItemChangedEvent;

            if (@event != null)
            {
                Tracer.InfoMsg("Received ConfigItemChangedEvent: " + @event.Key);

                // RalvidorLocation changes only trigger validation, not a new registration run.
                if (@event.Key == nameof(this.RalvidorLocation))
                {
                    Tracer.WarningMsg("RalvidorLocation changed - calling validation logic");
                    this.ValidateRalvidorLocation();
                    return;
                }

                if (@event.Key == nameof(this.RegistrationKey))
                {
                    // Ensure reregistration attempts only happen on a single thread.
                    Tracer.DebugMsg("RegistrationKeyChangedEvent - Calling Run()");
                    // Wait blocks the event router's thread until the whole run, including network
                    // calls, has finished.
                    this.RunAsync(this.RunReasonRegistrationKeyChange).Wait();
                    return;
                }

                // An AuthorizationKey event triggers a run only when its value is null. A new
                // non-null key is ignored here.
                if (@event.Key == nameof(this.proxyData.AuthorizationKey) && @event.Value == null)
                {
                    Tracer.WarningMsg("Received event indicating AuthKey is null. Calling Run() to unregister.");
                    this.RunAsync(this.RunReasonRegisterOrUnregister).Wait();
                    return;
                }
            }
            else
            {
                var updatingEvent = ralvidorEvent as ConnectorRestartOrUpgradeTimeoutEvent;
                if (updatingEvent != null)
                {
                    Tracer.InfoMsg("Received ConnectorUpgradeTimeoutEvent");
                    this.CheckForConnectorUpgrade();
                    this.CheckForCloudInitiatedRestart();
                    // Both flags are cleared after the checks even if no upgrade or restart data
                    // was pending.
                    this.connectorStateQuery.IsUpgradingConnector = false;
                    this.connectorStateQuery.IsRestartingConnector = false;
                    Tracer.InfoMsg("Cleared IsUpgradingConnector and IsRestartingConnector flag");
                }
            }
        }

        /// <summary>
        /// Start up notification handling for connector.
        /// </summary>
        public void StartupNotification()
        {
            if (this.proxyData.IsRegistered)
            {
                this.SplunkConnectorMessage("JAMCUP1", "JAMC Startup");
            }
        }

        /// <summary>
        /// Shut down notification handling for connector.
        /// </summary>
        public void ShutdownNotification()
        {
            if (this.proxyData.IsRegistered)
            {
                this.SplunkConnectorMessage("JAMCUP2", "JAMC Shutdown");
            }
        }

        /// <summary>
        /// Handles changes to the IP address.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event.</param>
        private void AddressChangedCallback(object sender, EventArgs e)
        {
            // Do nothing if recently changed Jam.
            if ((DateTime.Now - this.lastJamUpdate) > this.defaultJamUpdate)
            {
                // The time is stamped before the IsRunning and IsRegistered checks, so a skipped
                // change also starts a new 10-minute window. The field starts one day back so the
                // first change always passes.
                this.lastJamUpdate = DateTime.Now;
            }
            else
            {
                return;
            }

            if (this.IsRunning && this.proxyData.IsRegistered)
            {
                Tracer.InfoMsg("IP Address change: updating server.");

                try
                {
                    var information = this.Configuration.CloudProxyInformation;
                    information.UpdateReason = "ip_change";

                    // Result blocks the network-change notification thread until the server
                    // replies.
                    var replyCode = this.UpdateServerAsync(information).Result;
                    if (replyCode != HttpStatusCode.NoContent)
                    {
                        Tracer.ErrorMsg("IP Address change: Failed to update server. ReturnCode={0}", null, replyCode);
                    }
                }
                catch (Exception ex)
                {
                    Tracer.ErrorMsg("IP Address change exceptioned & failed to update server, status={0}", ex, ex.GetType().Name);
                }
            }
        }

        public ConnectorModuleStatus Status { get; private set; }

        /// <summary>Provides start functionality.</summary>
        public Task StartAsync()
        {
            Tracer.DebugMsg("CloudProxy.StartAsync() entered.");
            List<Task> tasks = new List<Task>();

            // These names must match the keys OnEvent compares through nameof: "RegistrationKey",
            // "AuthorizationKey" and "RalvidorLocation". Renaming a property without updating the
            // filter makes its events stop arriving, or arrive and be ignored.
            EventFilter regKeyEvent = EventFilter.Equals("name", "RegistrationKey");
            EventFilter authKeyEvent = EventFilter.Equals("name", "AuthorizationKey");
            EventFilter ralvidorLocationEvent = EventFilter.Equals("name", nameof(RalvidorLocation));
            var authRegKeyEvent = EventFilter.Or(regKeyEvent, authKeyEvent);
            var configFilter = EventFilter.Or(ralvidorLocationEvent, authRegKeyEvent);

            if (!this.IsRunning)
            {
                // Subscribe to Event through EventRouter
                ConnectorContext.EventRouter.SubscribeEvent(this, typeof(ConfigItemChangedEvent), configFilter);
                ConnectorContext.EventRouter.SubscribeEvent(this, typeof(ConnectorRestartOrUpgradeTimeoutEvent));

                this.taskCompletionSource = new TaskCompletionSource<int>();
                tasks.Add(this.taskCompletionSource.Task);
                Tracer.DebugMsg("StartAsync() - TaskCompletionSource.ID: " + this.taskCompletionSource.Task.Id.ToString());

                this.Status = ConnectorModuleStatus.Starting;
                this.ConnectorStatus = ConnectorStatus.Starting;
                this.ExternalConnectorStatus = ConnectorStatus.Starting;
                this.log.LogInfo(CompName, "CloudProxy Starting");

                this.connectorValidator.ValidateNetwork();

                this.CheckDefaultConfigItems();
                // runTask wraps an async lambda as a plain Action, so it completes once the lambda
                // reaches its first incomplete await or returns, not when RunAsync finishes. An
                // exception escaping the lambda is not stored on runTask. The Task.WhenAll below
                // is held open only by taskCompletionSource, which Stop completes.
                this.runTask = new Task(async () =>
                {
                    this.ValidateRalvidorLocation();
                    await this.RunAsync(this.RunReasonStartup);
                });
                tasks.Add(this.runTask);
                this.runTask.Start();

                NetworkChange.NetworkAddressChanged += new NetworkAddressChangedEventHandler(this.AddressChangedCallback);

                this.Status = ConnectorModuleStatus.Running;
                this.log.LogInfo(CompName, "CloudProxy Running");
            }

            var task = Task.WhenAll(tasks);
            foreach (var t in tasks)
            {
                Tracer.DebugMsg("StartAsync() - Task status IsCompleted: " + t.IsCompleted.ToString());

                if (t.Exception != null)
                {
                    Tracer.DebugMsg("StartAsync() - Exception in Task: " + t.Exception);
                }
            }

            Tracer.DebugMsg("StartAsync() - Waiting Task IsCompleted is:  " + task.IsCompleted.ToString());

            // The continuation runs once both tasks finish, which happens only after Stop
            // completes taskCompletionSource.
            return task.ContinueWith(t =>
            {
                this.Status = ConnectorModuleStatus.Stopped;
                this.log.LogInfo(CompName, "CloudProxy Stopped");
                Tracer.InfoMsg("ConnectorModuleStatus=stopped");
            });
        }

        public void Stop()
        {
            Tracer.DebugMsg("ConnectorModuleStatus=stopping");
            this.log.LogInfo(CompName, "CloudProxy Stopping");

            try
            {
                if (this.IsRunning)
                {
                    this.StopRegistrationTimer();
                    ConnectorContext.EventRouter.UnsubscribeEvent(this, typeof(ConfigItemChangedEvent));
                    ConnectorContext.EventRouter.UnsubscribeEvent(this, typeof(ConnectorRestartOrUpgradeTimeoutEvent));
                    // A new delegate with the same target and method removes the handler added in
                    // StartAsync.
                    NetworkChange.NetworkAddressChanged -= new NetworkAddressChangedEventHandler(this.AddressChangedCallback);

                    this.Status = ConnectorModuleStatus.Stopping;
                    // IsRunning guards this, because SetResult throws if the task has already
                    // completed. Completing it releases the WhenAll in StartAsync, whose
                    // continuation sets Status to Stopped.
                    this.taskCompletionSource.SetResult(0);
                }
            }
            catch (Exception ex)
            {
                Tracer.WarningMsg("Connector experienced an error. We may not stop correctly.", ex);
            }

            // Set even when Stop was called while not running or after an error above.
            this.ConnectorStatus = ConnectorStatus.Unavailable;
            this.ExternalConnectorStatus = ConnectorStatus.Unavailable;
        }

        public NetworkInformation NetworkInformation
        {
            get
            {
                return this.proxyData.NetworkInformation;
            }
        }

        public string RegistrationKey
        {
            get
            {
                return this.proxyData.RegistrationKey;
            }

            set
            {
                this.proxyData.RegistrationKey = value;
            }
        }

        public string RalvidorLocation
        {
            get
            {
                return this.proxyData.RalvidorLocation;
            }

            set
            {
                this.proxyData.RalvidorLocation = value;
            }
        }

        public string RalvidorVersion
        {
            get
            {
                return this.proxyData.RalvidorVersion;
            }
        }

        public string ProxyVersion
        {
            get
            {
                return this.proxyData.Version;
            }
        }

        public Guid ConnectorGuid
        {
            get
            {
                return this.proxyData.ConnectorGuid;
            }
        }

        private async Task<HttpStatusCode> UpdateServerAsync(CloudProxyInformation information)
        {
            HttpStatusCode retVal;

            Guard.ArgumentNotNull(information, nameof(information));

            information.IntrinsicId = this.connectorHost.GetIntrinsicId(information.CloudProxyType);

            // When not Online, nothing is sent and NoContent is returned as if the update
            // succeeded. Every caller treats NoContent as success. IntrinsicId above is written
            // into the caller's object either way.
            if (this.IsConnectorInRegisteredState())
            {
                Tracer.VerboseMsg("Updating server with cloud proxy information, connectorStatus={0}", null, this.ConnectorStatus.ToString());
                var response = await this.ralvidorJsonClient.PutAsync("/ProxyAPI/Proxies/CloudProxyInformation", information);
                if (response?.StatusCode == HttpStatusCode.NoContent)
                {
                    retVal = response.StatusCode;
                }
                else
                {
                    this.log.LogError(CompName, "CloudProxyInformationUpdate failed: " + response?.StatusCode.ToString());
                    // A missing response is reported as InternalServerError, so callers always get
                    // a status code.
                    retVal = response?.StatusCode ?? HttpStatusCode.InternalServerError;
                }
            }
            else
            {
                // Allow the CPIU to succeed even if the connector is not registered currently, the caller can decide
                // what to do. This allows information to get posted to RALVIDOR during unregister.
                retVal = HttpStatusCode.NoContent;
            }

            return retVal;
        }

        /// <summary>
        /// We are considered registered only while the connector is online.
        /// </summary>
        /// <returns>True if we are registered (in our definition), false otherwise.</returns>
        private bool IsConnectorInRegisteredState()
        {
            return this.ConnectorStatus == ConnectorStatus.Online;
        }

        public async Task<string> RegisterIsvCustomerAsync(string registrationKey, string isvApiKey, string version)
        {
            Guard.ArgumentNotNull(registrationKey, nameof(registrationKey));
            Guard.ArgumentNotNull(isvApiKey, nameof(isvApiKey));

            var information = this.proxyData.CloudProxyIdentificationData;

            if (this.IsConnectorInRegisteredState())
            {
                Tracer.WarningMsg("The connector is already registered. Throwing an Invalid Operation Exception.");
                // Only the Online state blocks this call. Registering, NotRegistered and the other
                // states allow it.
                throw new InvalidOperationException("The connector is already registered.");
            }

            Tracer.DebugMsg("Updating server with isv information, connectorStatus={0}", null, this.ConnectorStatus.ToString());
            if (information.CloudProxyInformation != null)
            {
                information.CloudProxyInformation.IntrinsicId = this.connectorHost.GetIntrinsicId(information.CloudProxyInformation.CloudProxyType);
            }

            information.RegistrationKey = registrationKey;
            information.IsvApiKey = isvApiKey;
            if (version != null)
            {
                // A null version keeps the version already in the identification data.
                information.Version = version;
            }

            this.ConnectorStatus = ConnectorStatus.Registering;
            this.ExternalConnectorStatus = ConnectorStatus.Registering;

            CloudProxyConfiguration registration;

            try
            {
                registration = await this.ralvidorJsonClient.PostAsync<CloudProxyIdentification, CloudProxyConfiguration>("/ProxyAPI/Proxies", information);
            }
            catch (Exception)
            {
                Tracer.DebugMsg("Isv registration failed");
                this.ConnectorStatus = ConnectorStatus.NotRegistered;
                this.ExternalConnectorStatus = ConnectorStatus.NotRegistered;
                throw;
            }

            this.proxyData.CloudProxyConfigurationData = registration;
            this.proxyData.IsvApiKey = information.IsvApiKey;
            this.proxyData.RegistrationKey = information.RegistrationKey;

            Tracer.DebugMsg("Isv registration successful on server.");

            // Get the current server version and pre-enable if necessary.
            await this.settingsSynchronizer.SyncSettingsAsync(null);

            // If SyncSettingsAsync throws, the configuration and keys are already stored, and the
            // status stays Registering.
            this.ConnectorStatus = ConnectorStatus.Online;
            this.ExternalConnectorStatus = ConnectorStatus.Online;

            return registration.ProxyApiKey;
        }

        public Task UpdateCustomerPreferencesAsync(Dictionary<string, JToken> customerPreferences)
        {
            Guard.ArgumentNotNull(customerPreferences, "customerPreference");

            try
            {
                // The catch only sees exceptions thrown before PutAsync returns its task. Failures
                // of the request itself surface when the caller awaits.
                return this.ralvidorJsonClient.PutAsync("/ProxyAPI/CustomerPreferences", customerPreferences);
            }
            catch (Exception)
            {
                Tracer.DebugMsg("Updating Customer Preferences failed");
                throw;
            }
        }

        public async Task<HttpResponseMessage> QueueUpgradeConnectorAsync(QueueUpgradeConnectorData data)
        {
            Guard.ArgumentNotNull(data, nameof(data));

            try
            {
                var resource = string.Format(CultureInfo.InvariantCulture,
                                             "/ProxyAPI/v2/Connectors/{0}/Operations/UpgradeConnector",
                                             this.proxyData.ConnectorId);
                Tracer.DebugMsg("Posting to: {0}.", null, resource);
                // Any OriginalVersion sent by the caller is replaced with the version running
                // here.
                data.OriginalVersion = this.proxyData.Version;
                var response = await this.jamServicesClient.PostJsonAsync(resource, data);
                return response;
            }
            catch (RalvidorJsonClientException e)
            {
                Tracer.WarningMsg("QueueUpgradeConnectorAsync failed, statusCode={0}", null, e.StatusCode);
                // Rethrown as HttpResponseException so Web API answers with the same status code
                // the server returned.
                throw new HttpResponseException(e.StatusCode);
            }
        }

        /// <summary>
        /// Sets the RalvidorLocation after verifying if we can reach the DNS location.
        /// </summary>
        private void ValidateRalvidorLocation()
        {
            string ralvidorLocationValue = string.Empty;

            // With no RalvidorLocation, nothing is validated.
            if (!string.IsNullOrEmpty(this.proxyData.RalvidorLocation))
            {
                Tracer.InfoMsg("Setting ralvidorLocation to proxyInfo.RalvidorLocation = " + this.proxyData.RalvidorLocation);
                ralvidorLocationValue = this.proxyData.RalvidorLocation;

                this.connectorValidator.ValidateRalvidorServer(ralvidorLocationValue);
            }
            else
            {
                Tracer.DebugMsg("Did not set ralvidorLocation from proxyInfo.RalvidorLocation. Current ralvidorLocation = " + ralvidorLocationValue);
            }
        }

        /// <summary>
        /// Initiate a Connector notification to JAM
        /// </summary>
        /// <param name="title">Title of the JAM message</param>
        /// <param name="description">Description of the JAM message</param>
        private void SplunkConnectorMessage(string title, string description)
        {
            // create a CorrelationId for all the server log messages, this will be stored with the SPIU CorrelationId
            Guid correlationId = Guid.NewGuid();
            // A new CorrelationId is made for each message, so startup and shutdown messages are
            // not linked.
            Dictionary<string, string> workResultData = new Dictionary<string, string> { { "CorrelationId", correlationId.ToString() } };

            // build the server log message response for the SPIU work result
            ServerLogMessageResponse logResponse = ServerLogMessageResponseBuilder.CreateServerLogMessageResponse(title, description);

            // set custom template data items
            logResponse.AddCustomData("conn_guid", this.proxyData.ConnectorGuid.ToString());
            logResponse.AddCustomData("conn_type", System.Environment.OSVersion.Platform.ToString());
            logResponse.AddCustomData("conn_version", this.proxyData.Version);
            logResponse.AddCustomData("conn_system_uptime", OSPlatform.GetSystemUptime().ToString());

            // build the work result
            WorkResult result = new WorkResult("wr.server_log_msg.default", workResultData, logResponse);

            // Post the work result
            this.workResultResponder.PostResult(result);
        }

        /// <summary>
        /// The run.
        /// </summary>
        /// <param name="runReason">
        /// The run reason.
        /// </param>
        private async Task RunAsync(string runReason)
        {
            try
            {
                {
                    Tracer.InfoMsg("Run() - Entering Run method:{0}", null, runReason);
                    try
                    {
                        {
                            // An already-registered connector moves to Online only from Starting,
                            // after settings are synced. Any other state is left as it is.
                            if (this.proxyData.IsRegistered) // this means we have an authentication key so we are properly online
                            {
                                // Pass ConnectorStatus to online. Only do if not already online.
                                if (this.ConnectorStatus == ConnectorStatus.Starting)
                                {
                                    // Get the current server version and pre-enable if necessary.
                                    await this.settingsSynchronizer.SyncSettingsAsync(null);

                                    // Pass ConnectorStatus to online.
                                    this.ConnectorStatus = ConnectorStatus.Online;
                                    this.ExternalConnectorStatus = ConnectorStatus.Online;
                                }
                            }
                            else
                            {
                                Tracer.DebugMsg("Run() - Not Registered - AuthenticationKey == null");
                                // RegistrationFailed is kept so a rejected key stays visible until
                                // another outcome replaces it.
                                if (this.ConnectorStatus != ConnectorStatus.RegistrationFailed)
                                {
                                    this.ConnectorStatus = ConnectorStatus.NotRegistered;
                                    this.ExternalConnectorStatus = ConnectorStatus.NotRegistered;
                                }

                                // Registration is attempted only with a non-empty key and when
                                // OkToRegister allows it.
                                if (!string.IsNullOrEmpty(this.proxyData.RegistrationKey) && this.proxyData.OkToRegister)
                                {
                                    Tracer.DebugMsg("Run() - Registration Key exists - attempting registration");

                                    // get the local proxy id to call RALVIDOR to register
                                    var information = this.proxyData.CloudProxyIdentificationData;
                                    Tracer.DebugMsg("Run() - Set proxy id");

                                    this.ConnectorStatus = ConnectorStatus.Registering;
                                    this.ExternalConnectorStatus = ConnectorStatus.Registering;
                                    Tracer.DebugMsg("Run() - Connector status: " + this.ConnectorStatus);

                                    try
                                    {
                                        // A null identity is still posted below. The stored
                                        // configuration is cleared first so an earlier one cannot
                                        // count as success.
                                        if (information == null)
                                        {
                                            this.log.LogInfo(CompName, "Null Identity in Register");
                                            this.proxyData.CloudProxyConfigurationData = null;
                                        }
                                        else if (information.CloudProxyInformation != null)
                                        {
                                            // Refresh IntrinsicId before registering.
                                            information.CloudProxyInformation.IntrinsicId = this.connectorHost.GetIntrinsicId(information.CloudProxyInformation.CloudProxyType);
                                        }

                                        Tracer.InfoMsg("Run() - Attempting Registration with Key: " + "[redacted]" + " " + (string.IsNullOrEmpty(information?.CloudProxyInformation?.IntrinsicId) ? string.Empty : "and IntrinsicId: " + information.CloudProxyInformation?.IntrinsicId));
                                        var result = await this.ralvidorJsonClient.PostAsync("/ProxyAPI/Proxies", information);

                                        switch (result?.StatusCode)
                                        {
                                            case HttpStatusCode.Created:
                                                // Registration Success!
                                                this.log.LogAction(CompName, "CloudProxy registered");

                                                // Rewinding requires a seekable content stream.
                                                // Content buffered by HttpClient can be read again
                                                // from the start.
                                                Stream stream = await result.Content.ReadAsStreamAsync();
                                                stream.Position = 0;
                                                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                                                {
                                                    string jsonData = reader.ReadToEnd();

                                                    // RALVIDOR doesn't use attributes for CloudProxyConfiguration, but Json.Net requires them.
                                                    // Remove non-essential attributes
                                                    jsonData = jsonData.Replace("Field", null);

                                                    // Passing null as the new value to String.Replace
                                                    // deletes every "Field" in the JSON, in property
                                                    // names and values alike. For example,
                                                    // "ProxyApiKeyField" becomes "ProxyApiKey" so it
                                                    // binds to the CloudProxyConfiguration property.
                                                    this.proxyData.CloudProxyConfigurationData = JsonConvert.DeserializeObject<CloudProxyConfiguration>(jsonData);
                                                }

                                                break;

                                            case HttpStatusCode.BadRequest:
                                                // This ArgumentException is not an
                                                // RalvidorJsonClientException or a WebException, so the
                                                // handlers below skip it and the general catch
                                                // further out logs it. The key is kept, the status
                                                // stays Registering, and the finally re-arms the
                                                // retry timer.
                                                throw new ArgumentException("Invalid Registration Key");

                                            case HttpStatusCode.ProxyAuthenticationRequired:
                                                // Caught below.
                                                Tracer.DebugMsg("Register() Status Code 407, Proxy credentials needed.");
                                                // Caught by the WebException handler below, which
                                                // only logs it. The status stays Registering and the
                                                // finally re-arms the timer.
                                                throw new WebException("HttpStatusCode=ProxyAuthenticationRequired", WebExceptionStatus.ProtocolError);
                                        }

                                        // Any response other than 201, including none at all,
                                        // discards the stored configuration.
                                        if ((result == null) || (result.StatusCode != HttpStatusCode.Created))
                                        {
                                            this.log.LogError(CompName, "CloudProxy registration failed: " + result?.StatusCode);
                                            this.proxyData.CloudProxyConfigurationData = null;
                                        }

                                        // Success needs both a stored configuration and
                                        // IsRegistered. A 201 alone does not make the connector
                                        // Online.
                                        if ((this.proxyData.CloudProxyConfigurationData != null) && this.proxyData.IsRegistered)
                                        {
                                            Tracer.DebugMsg("Run() - Registration Succeeded");

                                            // here we are registered and have a ProxyKey so get the settings, if Server Settings are applicable
                                            this.StopRegistrationTimer();
                                            this.SplunkConnectorMessage("JAMCUP1", "JAMC Startup");

                                            // Get the current server version and pre-enable if necessary.
                                            await this.settingsSynchronizer.SyncSettingsAsync(null);

                                            this.ConnectorStatus = ConnectorStatus.Online;
                                            this.ExternalConnectorStatus = ConnectorStatus.Online;
                                        }
                                        else
                                        {
                                            // here we are not registered
                                            Tracer.WarningMsg("Run() - Registration Failed");
                                            this.ConnectorStatus = ConnectorStatus.NotRegistered;
                                            this.ExternalConnectorStatus = ConnectorStatus.NotRegistered;
                                        }
                                    }
                                    catch (RalvidorJsonClientException e)
                                    {
                                        if (e.StatusCode == HttpStatusCode.BadRequest)
                                        {
                                            Tracer.WarningMsg("Run() - Argument Exception - Registration Failed: Invalid Registration Key");
                                            this.ConnectorStatus = ConnectorStatus.RegistrationFailed;
                                            this.ExternalConnectorStatus = ConnectorStatus.RegistrationFailed;

                                            // remove invalid RegistrationKey otherwise it will keep hitting this block of code
                                            Tracer.DebugMsg("Run method - remove the reg key that just failed. Set it to empty string");
                                            // Emptying the key also stops the retry loop, because
                                            // the finally only restarts the timer while
                                            // RegistrationKey is non-empty. A new key arrives as a
                                            // RegistrationKey ConfigItemChangedEvent, which runs
                                            // this method again.
                                            this.proxyData.RegistrationKey = string.Empty;

                                            // remove invalid ConnectorID otherwise it will keep hitting this block of code
                                            Tracer.DebugMsg("Run method - remove the connector id that just failed. Set it to empty string");
                                            this.proxyData.ConnectorId = null;
                                        }
                                        else if (e.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                                        {
                                            Tracer.InfoMsg("Run() -  ProtocolError. Possible invalid proxy settings.");
                                            // This path is for a 407 raised as an
                                            // RalvidorJsonClientException. The 407 returned as a
                                            // response is turned into a WebException above
                                            // instead.
                                            this.ConnectorStatus = ConnectorStatus.ConnectionError;
                                            this.ExternalConnectorStatus = ConnectorStatus.ConnectionError;
                                        }
                                        else
                                        {
                                            // Other status codes reach the general catch, which
                                            // logs them and returns. The finally still decides
                                            // whether to retry.
                                            throw;
                                        }
                                    }
                                    catch (WebException e)
                                    {
                                        Tracer.InfoMsg("Run(): WebException message = " + e.Message);
                                    }
                                }
                                else
                                {
                                    Tracer.DebugMsg("Run() - Registration Key does not exist - skipping attempt to register");
                                }
                            }

                            // Only update IXVEVO JAM if we are already registered. Otherwise handled through registration process.
                            if (this.proxyData.IsRegistered)
                            {
                                // This also runs in the same pass right after a successful
                                // registration. The update is sent only while the status is
                                // Online.
                                Tracer.InfoMsg("Sending cloud proxyinformation to the RALVIDOR server on startup.");
                                var information = this.Configuration.CloudProxyInformation;
                                information.UpdateReason = runReason;
                                var replyCode = await this.UpdateServerAsync(information);
                                if (replyCode != HttpStatusCode.NoContent)
                                {
                                    Tracer.ErrorMsg("Run() - Posted update to RALVIDOR did not succeed on start of service. Return code: " + replyCode);
                                    // Only a 407 changes the status. Other failed replies are
                                    // logged and the status stays as it is.
                                    if (replyCode == HttpStatusCode.ProxyAuthenticationRequired)
                                    {
                                        this.ConnectorStatus = ConnectorStatus.ConnectionError;
                                        this.ExternalConnectorStatus = ConnectorStatus.ConnectionError;
                                    }
                                }

                                this.CheckForConnectorUpgrade();
                                this.CheckForCloudInitiatedRestart();
                            }

                            return;
                        }
                    }
                    catch (Exception e)
                    {
                        Tracer.ErrorMsg("Run() - Unexpected exception ", e);
                        this.log.LogError(CompName, "Caught Exception in Run method.", e);
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                // The inner catch handles everything thrown by the run body, so this catch only
                // sees exceptions thrown while logging there.
                this.log.LogError(CompName, "FATAL: Caught Exception in Run method. Exiting the loop.", e);
                return;
            }
            finally
            {
                // This runs after every exit, including the returns in the catches above. The
                // timer is re-armed only while a key exists and the connector is not registered,
                // so each failed attempt schedules exactly one more. Example: with
                // RegistrationRetryDelay 5, a failed run retries after 5 minutes, and again 5
                // minutes after that, until registration succeeds or the key is cleared.
                if (!string.IsNullOrEmpty(this.proxyData.RegistrationKey) && !this.proxyData.IsRegistered)
                {
                    this.StartRegistrationTimer();
                }

                Tracer.InfoMsg("Run() - Exiting Run method");
            }
        }

        /// <summary>
        /// Checks to see if we just completed a Cloud Initiated restart. If so,
        /// send Work Result to JAM
        /// </summary>
        private void CheckForCloudInitiatedRestart()
        {
            string restartOperationId = this.proxyData.RestartOperationId;
            string restartCorrelationId = this.proxyData.RestartCorrelationId;
            string workResultType = this.proxyData.RestartDescriptor;

            Tracer.InfoMsg("CheckForCloudInitiatedRestart called");
            // All three restart fields must be present. A partial set is left in place and not
            // reported.
            if (restartOperationId != null && restartCorrelationId != null && workResultType != null)
            {
                ConnectorRestartResponse restartResponse = new ConnectorRestartResponse();
                Dictionary<string, string> restartData = new Dictionary<string, string>
                {
                    { "ConnectorOperationId", restartOperationId },
                    { "CorrelationId", restartCorrelationId }
                };

                restartResponse.OperationResult = "Success";

                WorkResult result = new WorkResult(workResultType, restartData, restartResponse);
                string status = "Success";
                try
                {
                    this.workResultResponder.PostResult(result);
                }
                catch (Exception e)
                {
                    Tracer.ErrorMsg("CheckForCloudInitiatedRestart: exception thrown when trying to update JAM", e);
                    status = "Failed";
                }
                finally
                {
                    Tracer.InfoMsg(
                        "CheckForCloudInitiatedRestart WorkResult: {0}, OperationResult:{1}, ConnectorOperationId:{2}, CorrelationId:{3}",
                        null,
                        status,
                        restartResponse.OperationResult,
                        restartOperationId,
                        restartCorrelationId);

                    // Cleared in finally, even when posting failed, so each restart result gets
                    // one posting attempt and is never repeated on a later run.
                    this.proxyData.RestartOperationId = null;
                    this.proxyData.RestartCorrelationId = null;
                    this.proxyData.RestartDescriptor = null;
                }
            }
        }

        private void CheckForConnectorUpgrade()
        {
            string upgradeConnectorOperationId = this.proxyData.UpgradeConnectorOperationId;
            string upgradeCorrelationId = this.proxyData.UpgradeCorrelationId;
            string upgradeOriginalVersion = this.proxyData.UpgradeOriginalVersion;
            string upgradeTargetVersion = this.proxyData.UpgradeTargetVersion;
            string ralvidorProxyVersion = this.proxyData.Version;
            string workResultType = this.proxyData.UpgradeDescriptor;

            Tracer.InfoMsg("CheckForConnectorUpgrade called");
            if (upgradeConnectorOperationId != null &&
                upgradeCorrelationId != null &&
                upgradeOriginalVersion != null &&
                upgradeTargetVersion != null)
            {
                ConnectorUpgradeV2Response upgradeResponse = new ConnectorUpgradeV2Response();
                Dictionary<string, string> upgradeData = new Dictionary<string, string>
                {
                    { "ConnectorOperationId", upgradeConnectorOperationId },
                    { "CorrelationId", upgradeCorrelationId },
                    { "OriginalVersion", upgradeOriginalVersion },
                    { "TargetVersion", upgradeTargetVersion },
                    { "FinalVersion", ralvidorProxyVersion }
                };

                if (ralvidorProxyVersion.Equals(upgradeTargetVersion))
                {
                    upgradeResponse.OperationResult = "Success";
                }
                else
                {
                    upgradeResponse.OperationResult = "VersionMismatch";
                    upgradeResponse.Details = new ErrorDetails();
                    upgradeResponse.Details.Parameters.Add(
                        "VersionMismatch",
                        "running version not the request version");
                }
                
                // UpgradeDescriptor is optional. Without it the result type falls back to
                // WorkType.ConnectorUpgradeV2, while the four fields checked above are required.
                WorkResult result = workResultType != null ? new WorkResult(workResultType, upgradeData, upgradeResponse) : new WorkResult(WorkType.ConnectorUpgradeV2, upgradeData, upgradeResponse);
                string status = "Success";
                try
                {
                    this.workResultResponder.PostResult(result);
                }
                catch (Exception e)
                {
                    Tracer.ErrorMsg("CheckForConnectorUpgrade: exception thrown when trying to update JAM", e);
                    status = "Failed";
                }
                finally
                {
                    Tracer.InfoMsg(
                        "CheckForConnectorUpgrade WorkResult: {0}, OperationResult:{1}, ConnectorOperationId:{2}, CorrelationId:{3}, OriginalVersion:{4}, TargetVersion:{5}, FinalVersion:{6}, StartedConnectorUpgrade:{7}",
                        null,
                        status,
                        upgradeResponse.OperationResult,
                        upgradeConnectorOperationId,
                        upgradeCorrelationId,
                        upgradeOriginalVersion,
                        upgradeTargetVersion,
                        ralvidorProxyVersion,
                        this.connectorStateQuery.StartedRestartOrUpgradeTime);

                    // Cleared in finally whether or not the post succeeded, so each upgrade
                    // outcome is posted at most once.
                    this.proxyData.UpgradeConnectorOperationId = null;
                    this.proxyData.UpgradeCorrelationId = null;
                    this.proxyData.UpgradeOriginalVersion = null;
                    this.proxyData.UpgradeTargetVersion = null;
                    this.proxyData.UpgradeDescriptor = null;
                }
            }
        }

        private void CheckDefaultConfigItems()
        {
            // guid
            if (this.proxyData.ConnectorGuid == Guid.Empty)
            {
                this.proxyData.ConnectorGuid = Guid.NewGuid();
            }

            // ralvidor location
            if (string.IsNullOrEmpty(this.proxyData.RalvidorLocation))
            {
                this.proxyData.RalvidorLocation = DefaultRalvidorLocation;
            }

            // String.Contains is ordinal and case-sensitive, so only the lowercase "jamtempeu" is
            // redirected.
            if(this.proxyData?.RalvidorLocation != null && this.proxyData.RalvidorLocation.Contains("jamtempeu"))
            {
                this.proxyData.RalvidorLocation = "https://eu.fleet.example"; // Temp EU for announcement pages
            }

            // Default value for CloudProxyType. Legacy devices will not have this so it needs to default to EWS.
            if (!this.proxyData.CloudProxyType.HasValue)
            {
                // CloudProxyType is set only when it has no value. A stored type is never
                // overwritten.
                this.proxyData.CloudProxyType = CloudProxyInformationCloudProxyType.EWS;
            }

            Tracer.InfoMsg("CheckDefaultConfigItems: proxyData.CloudProxyType={0}", null, this.proxyData.CloudProxyType.ToString());
            if (this.proxyData.ConnectorGuid != Guid.Empty)
            {
                // Process-scope variables are seen by this process and by child processes started
                // afterwards.
                Environment.SetEnvironmentVariable("CONNECTOR_GUID", this.proxyData.ConnectorGuid.ToString(), EnvironmentVariableTarget.Process);
            }

            // double.ToString uses the current culture. A 2.5-second delay is written as "2,5"
            // under a comma-decimal culture, so readers of WPP_RETRY_DELAY must parse it the same
            // way.
            Environment.SetEnvironmentVariable("WPP_RETRY_DELAY", this.proxyData.WppRetryDelay.TotalSeconds.ToString(), EnvironmentVariableTarget.Process);
            Environment.SetEnvironmentVariable("WPP_RETRIES", this.proxyData.WppRetries.ToString(), EnvironmentVariableTarget.Process);
            Environment.SetEnvironmentVariable("WPP_RETRY_POLICY", this.proxyData.WppRetryPolicy, EnvironmentVariableTarget.Process);

            if (this.proxyData.AuthorizationKey != null)
            {
                // AuthorizationKey is stored as bytes and exported as Base64 text. With no key,
                // the variable is left as it was.
                var authKeyAsB64 = Convert.ToBase64String(this.proxyData.AuthorizationKey);
                Environment.SetEnvironmentVariable("AUTHORIZATION_KEY", authKeyAsB64, EnvironmentVariableTarget.Process);
            }

            if (!string.IsNullOrWhiteSpace(this.proxyData.JamServicesUri))
            {
                Tracer.DebugMsg("Setting environment variable JAM_SERVICES_URI=" + this.proxyData.JamServicesUri);
                Environment.SetEnvironmentVariable("JAM_SERVICES_URI", this.proxyData.JamServicesUri, EnvironmentVariableTarget.Process);
                Tracer.DebugMsg("Set environment variable JAM_SERVICES_URI=" + Environment.GetEnvironmentVariable("JAM_SERVICES_URI", EnvironmentVariableTarget.Process));
            }
            else
            {
                Tracer.DebugMsg("Setting environment variable JAM_SERVICES_URI=null");
            }
        }

        /// <summary>
        /// Disposes the class.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes some resources.
        /// </summary>
        /// <param name="disposing">True if disposing.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                {
                    if (disposing && (this.runTask != null))
                    {
                        // Task.Dispose throws InvalidOperationException if runTask has not
                        // completed, so Dispose belongs after the run has finished.
                        this.runTask.Dispose();
                        this.runTask = null;
                    }

                    this.disposed = true;
                }
            }
        }

        private ConnectorStatus connectorStatus;

        public ConnectorStatus ConnectorStatus
        {
            get
            {
                return this.connectorStatus;
            }

            internal set
            {
                var lastValue = this.connectorStatus;
                this.connectorStatus = value;

                if (lastValue != value)
                {
                    // Subscribers are notified only on an actual change. Setting the same value
                    // again publishes nothing.
                    PublishEvent(this.connectorStatus);
                }
            }
        }

        /// <summary>
        /// Has no change event. Each status assignment in this class sets both properties together
        /// to keep them equal.
        /// </summary>
        public ConnectorStatus ExternalConnectorStatus { get; set; }

        public CloudProxyIdentification Configuration
        {
            get
            {
                return this.proxyData.CloudProxyIdentificationData;
            }
        }

        public void UpdateConfigurationWithoutServerUpdate(string regKey, CloudProxyInformation info)
        {
            Guard.ArgumentNotNullOrWhiteSpace(regKey, nameof(regKey));
            Guard.ArgumentNotNull(info, nameof(info));

            this.proxyData.InstallInfo = info.InstallInfo;
            Tracer.DebugMsg("UpdateConfiguration set RegistrationKey to value = [redacted]");
            this.proxyData.RegistrationKey = regKey;
        }

        public async Task UpdateConfigurationWithServerUpdateAsync(string regKey, CloudProxyInformation info)
        {
            Guard.ArgumentNotNullOrWhiteSpace(regKey, nameof(regKey));
            Guard.ArgumentNotNull(info, nameof(info));

            this.proxyData.InstallInfo = info.InstallInfo;
            Tracer.DebugMsg("UpdateConfiguration set RegistrationKey to value = [redacted]");
            // The key is stored before the server update, so it is kept even if the update throws.
            this.proxyData.RegistrationKey = regKey;

            try
            {
                HttpStatusCode serverUpdateCode = await this.UpdateServerAsync(info);
                // When the connector is not Online, UpdateServerAsync returns NoContent without
                // sending anything, so this call succeeds.
                if (serverUpdateCode != HttpStatusCode.NoContent)
                {
                    Tracer.DebugMsg("Update Server() Status code: " + serverUpdateCode);
                    Tracer.DebugMsg("Posted update to RALVIDOR cloud did not succeed. Invalid connector.");
                    throw new ArgumentException("Invalid connector. No data returned.");
                }
            }
            catch (WebException e)
            {
                Tracer.DebugMsg("UpdateServer() Failed to connect: " + e.Status);
                switch (e.Status)
                {
                    case WebExceptionStatus.NameResolutionFailure:
                        Tracer.DebugMsg("Service could not update settings. Check your network connection. Returning fault status: Network unavailable.");
                        break;
                    case WebExceptionStatus.ConnectFailure:
                        Tracer.DebugMsg("Service could not update settings. Service unavailable. Returning fault status: No server contact.");
                        break;
                    default:
                        Tracer.DebugMsg("Posted update to RALVIDOR cloud did not succeed. Returning fault status: Invalid connector");
                        break;
                }

                // The cases above only change the log line. Every WebException reaches the caller.
                throw;
            }
        }

        public WebProxyInformation WebProxyInformation
        {
            get
            {
                return this.proxyData.WebProxyInformation;
            }

            set
            {
                this.proxyData.WebProxyInformation = value;
            }
        }

        public IList<ConnectionDiagnosisResult> ConfigurationResults
        {
            get
            {
                // Each read runs the test again, so the properties are not cached snapshots.
                return this.connectorDiagnostics.ConfigurationTest();
            }
        }

        public IList<ConnectionDiagnosisResult> ConnectionResults
        {
            get
            {
                return this.connectorDiagnostics.ConnectionTest();
            }
        }

        public IList<ConnectionDiagnosisResult> RegistrationResults
        {
            get
            {
                return this.connectorDiagnostics.RegistrationTest();
            }
        }
    }
}
