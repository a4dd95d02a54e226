/*
 * Runs an ordered chain of steps that serves one config item request against a device, and writes
 * the outcome into that request's response. Steps are registered with AddStep under increasing
 * order numbers, optionally with labels. Execute walks them from order number 0, following each
 * step's GetNextStep until none remains or one fails. The pipeline holds state the steps share:
 * Parameters, the list, dictionary and XML stores, the last step result, the condition code and
 * the current order number. Device and network exceptions become result codes and reasons; most of
 * them push the error count to the attempt limit, so later Execute calls stop at once. When a run
 * ends without success, pending batched items in the McoItems parameter are updated or run again.
 */
namespace MelteRo.Pipes
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using System.Xml;
    using System.Xml.Linq;
    using MelteRo.Steps;
    using EapNetworkLib;
    using McoCommonLib.MCObjectModel;
    using McoTranslation.Message;

    internal class Pipeline : IPipeline
    {
        private static readonly IEapLogger Log = EapLog.PipelineLog;
        private static readonly IEapLogger LogResult = EapLog.ResultsLog;
        /// <summary>
        /// Maps each step label to the order number it was registered under, so GetStep(label) can
        /// turn a jump target into a key of stepsList.
        /// </summary>
        private readonly Dictionary<string, int> labelsDictionary = new Dictionary<string, int>();

        /// <summary>
        /// Steps keyed by order number; AddStep assigns keys 0, 1, 2 and so on in call order, and
        /// Execute always starts from key 0.
        /// </summary>
        private readonly SortedList<int, PipelineStep> stepsList = new SortedList<int, PipelineStep>();
        /// <summary>
        /// Total runs allowed; Execute refuses to start once errorCount reaches it. The constructor
        /// sets it from RetryLimit + 1, and Execute(int) can replace it.
        /// </summary>
        private int attemptLimit;
        /// <summary>
        /// Counts failed attempts through UpdateErrorCount; most exception handlers in Execute set
        /// it straight to attemptLimit, so every later Execute call returns null at once.
        /// </summary>
        private int errorCount;
        private IPipelineExceptionHandler exceptionHandler;
        /// <summary>
        /// Result of the latest step. It starts as the requested value (see ResetPipeline), becomes
        /// the response value for a successful Get, and is what Execute returns.
        /// </summary>
        private object lastStepResult;
        /// <summary>
        /// Next key AddStep will use; it also advances when a duplicate label is rejected.
        /// </summary>
        private int parsingNextStepOrderNumber;
        private ConfigItemResponse parentItemResponse;

        // Parameters used during Xfroms execution
        internal const string DeviceAddressParmName = "PipelineDeviceAddress";
        internal const string ConfigItemRequestedValue = "ConfigItemRequestedValue";
        internal const string PipelineInputValue = "PipelineInputValue";
        internal const string CurrentPipelineInputValue = "_CurrentPipelineInputValue";

        public int ListNextStepOrderNumber { get; set; }
        public int ListIterator { get; set; }

        public int DictionaryNextStepOrderNumber { get; set; }
        public int DictIterator { get; set; }

        public Dictionary<string, XDocument> XmlDocDictionary { get; } = new Dictionary<string, XDocument>();

        public Dictionary<string, Dictionary<string, object>> DictDictionary { get;  } =  new Dictionary<string, Dictionary<string, object>>();

        public NameValueCollection ExecutionDetails { get; set; } = new NameValueCollection();

        public Dictionary<string, List<object>> ListDictionary { get; } = new Dictionary<string, List<object>>();

        public Dictionary<string, object> Parameters { get; } = new Dictionary<string, object>();

        public Dictionary<string, object> GlobalVariables { get; set; } = new Dictionary<string, object>();

        public OrderedDictionary EventParameters { get; } = new OrderedDictionary();

        /// <summary>
        /// Links the request back to this pipeline and copies the listed option values into a new
        /// RequestOptions, so later property assignments on the caller's object leave this
        /// pipeline's Options unchanged.
        /// </summary>
        internal Pipeline(DeviceAccess access, ConfigItemRequest ci, RequestOptions options)
        {
            ci.Pipeline = this;
            Access = access;
            this.ConfigItemRequest = ci;
            this.ConfigItemResponse = ci.Response;
            Options = new RequestOptions
            {
                BlackListSetting = options.BlackListSetting,
                EnablePrePing = options.EnablePrePing,
                EnableVarbindDiscovery = options.EnableVarbindDiscovery,
                IgnoreDSSManagementServer = options.IgnoreDSSManagementServer,
                NetworkTimeoutSleepDelay = options.NetworkTimeoutSleepDelay,
                RetryLimit = options.RetryLimit,
                SnmpTimeout = options.SnmpTimeout,
                WhiteListSetting = options.WhiteListSetting,
                VerifyCredentials = options.VerifyCredentials,
            };

            // Seeds the parameters steps can read; the requested value goes in twice, as the
            // original and as the pipeline input. Fingerprint skips the device address entry.
            Parameters.Add(DeviceAddressParmName, access.Address);
            Parameters.Add(ConfigItemRequestedValue, this.ConfigItemRequest.Value);
            Parameters.Add(PipelineInputValue, this.ConfigItemRequest.Value);
            // One first attempt plus the retries; for example, RetryLimit 2 allows 3 attempts.
            this.attemptLimit = this.Options.RetryLimit + 1;
            Log.Debug("Pipeline has the following request options:");
            Log.Debug($"---- EnablePrePing = {this.Options.EnablePrePing}");
            Log.Debug($"---- EnableVarbindDiscovery = {this.Options.EnableVarbindDiscovery}");
            Log.Debug($"---- IgnoreDSSManagementServer = {this.Options.IgnoreDSSManagementServer}");
            Log.Debug($"---- RetryLimit = {this.Options.RetryLimit}");
            Log.Debug($"---- SnmpTimeout = {this.Options.SnmpTimeout}");
            Log.Debug($"---- NetworkTimeoutSleepDelay = {this.Options.NetworkTimeoutSleepDelay}");

            // errorCount is still 0 here, so the reset also gives the response a fresh
            // ResultDetails collection.
            this.ResetPipeline();
            if (ci.ConfigItemId.Length == 0)
            {
                Log.Debug($"Pipeline created for ConfigItemId: (none)");
            }
            else
            {
                Log.Debug($"Pipeline created for ConfigItemId: {ci.ConfigItemId}");
            }
        }

        /// <summary>
        /// Adds entries to Parameters by reference. A key already present makes Dictionary.Add
        /// throw ArgumentException; entries added before it stay, the offending key is logged and
        /// the exception is rethrown to the caller.
        /// </summary>
        public void AddParameters(Dictionary<string, object> parameters)
        {
            // avoid copying the parameters because we don't want to clone the WppObject
            var key = string.Empty;
            try
            {
                foreach (KeyValuePair<string, object> p in parameters)
                {
                    key = p.Key;
                    this.Parameters.Add(p.Key, p.Value);
                }
            }
            catch (ArgumentException)
            {
                Log.Debug($"Pipeline.AddParameters: Internal error, duplicate key \"{key}\"");
                throw;
            }
        }

        /// <summary>
        /// A duplicate label makes labelsDictionary.Add throw after the step is already in
        /// stepsList, so the step stays but the label is dropped; the order number is still
        /// advanced so later steps keep their own order numbers.
        /// </summary>
        internal void AddStep(PipelineStep step)
        {
            try
            {
                var label = string.Empty;
                this.stepsList.Add(this.parsingNextStepOrderNumber, step);
                if (step.LabelName != null)
                {
                    this.labelsDictionary.Add(step.LabelName, this.parsingNextStepOrderNumber);
                    label = $"(Label = '{step.LabelName}')";
                }

                var str = step.GetType().ToString();
                str = str.Replace("MelteRo.Steps.PipelineStep", string.Empty);
                Log.DebugFormat("{0}PipelineStep #{1} added: {2} {3}", "  ", this.parsingNextStepOrderNumber, str, label);
                this.parsingNextStepOrderNumber++;
            }
            catch (ArgumentException ae)
            {
                Log.Error("Duplicate Label specified: " + step.LabelName + " : exceptionType= " + ae.GetType().Name + ", exceptionMessage= " + ae.Message);
                this.parsingNextStepOrderNumber++;
            }
        }

        /// <summary>
        /// Looks up by order number, which is a SortedList key. The Count guard makes any number
        /// past the last step yield null instead of throwing.
        /// </summary>
        public PipelineStep GetStep(int nextStepOrderNumber)
        {
            if (nextStepOrderNumber < this.stepsList.Count)
            {
                return this.stepsList[nextStepOrderNumber];
            }

            return null;
        }

        /// <summary>
        /// Resolves a label to its step and hands back the order number through stepNumber; an
        /// unknown label throws EapException rather than returning null.
        /// </summary>
        public PipelineStep GetStep(string stepLabelName, out int stepNumber)
        {
            if (!this.labelsDictionary.TryGetValue(stepLabelName, out stepNumber))
            {
                throw new EapException("XML Pipeline Error:  LabelName not found: " + stepLabelName);
            }

            return this.GetStep(stepNumber);
        }

        /// <summary>
        /// True only when a parent response has been assigned.
        /// </summary>
        internal bool IsNestedItem => this.parentItemResponse != null;

        public ConfigItemResponse ParentItemResponse
        {
            get
            {
                return this.parentItemResponse;
            }

            set
            {
                this.parentItemResponse = value;
            }
        }

        /// <summary>
        /// Result and ResultReason read and write the response object directly; the pipeline keeps
        /// no copy of either.
        /// </summary>
        public McoResultCode Result
        {
            get
            {
                return this.ConfigItemResponse.Result;
            }

            set
            {
                this.ConfigItemResponse.Result = value;
            }
        }

        public McoResultReason ResultReason
        {
            get
            {
                return this.ConfigItemResponse.ResultReason;
            }

            set
            {
                this.ConfigItemResponse.ResultReason = value;
            }
        }

        public ConfigItemRequest ConfigItemRequest { get; }

        public ConfigItemResponse ConfigItemResponse { get; }

        public DeviceResponse DeviceResponse => this.ConfigItemResponse.DeviceResponse;

        /// <summary>
        /// Each call counts one failed attempt toward attemptLimit; ResetPipeline does not reset
        /// this count.
        /// </summary>
        public void UpdateErrorCount()
        {
            this.errorCount++;
        }

        /// <summary>
        /// The override replaces attemptLimit for this call and all later ones, not only this one.
        /// </summary>
        public object Execute(int attemptLimitOverride)
        {
            this.attemptLimit = attemptLimitOverride;
            return this.Execute();
        }

        public object Execute()
        {
                // An empty pipeline counts as a failure, not a no-op.
                if (this.stepsList.Count == 0)
                {
                    Log.Warn($"Pipeline.Execute() started, but the pipeline is empty!  No work to do for {this.ConfigItemRequest.ConfigItemId}");
                    this.ConfigItemResponse.Result = McoResultCode.Failed;
                    return null;
                }

                // Gate for retries: once the error count reaches the limit, the run is skipped and
                // marked Failed. For example, limit 3 with errorCount 3 returns null without
                // touching any step.
                if (this.errorCount >= this.attemptLimit)
                {
                    Log.WarnFormat("Pipeline.Execute() failed after {0} attempts.  Giving up. ({1})", this.errorCount, this.XFormId);
                    this.ConfigItemResponse.Result = McoResultCode.Failed;
                    Log.InfoFormat(
                        "Pipeline.Execute() failed. ({0}) CI={1}  Result={2}  ResultCode={3}  ResultReason={4}", 
                        this.ConfigItemRequest.XFormType,
                        this.ConfigItemRequest.ConfigItemId,
                        this.ConfigItemRequest.ConfigItem.ObfuscateLogValue(this.lastStepResult),
                        this.ConfigItemResponse.Result,
                        this.ConfigItemResponse.ResultReason);

                    return null;
                }

                var returnOk = false;
                try
                {
                    Log.Debug($"Pipeline.Execute() started: {this.ConfigItemRequest.ConfigItemId}");

                    // A Set is refused without running any step only when all of these hold: DSS
                    // checks are not disabled, a device response exists, the binding is DSS
                    // managed and the device request reports DSS management.
                    if (!this.Options.IgnoreDSSManagementServer && this.DeviceResponse != null && this.ConfigItemResponse.Binding.IsManagedByDss  && this.ConfigItemRequest.XFormType == RequestOperationType.Set 
                        && this.DeviceResponse.DeviceRequest.IsDeviceManagedByDss())
                    {
                        this.ConfigItemResponse.Result = McoResultCode.Failed;
                        this.ConfigItemResponse.ResultReason = McoResultReason.ManagedByDSS;
                        Log.InfoFormat(
                            "Pipeline.Execute() did not execute.  DSS item is managed by DSS. ({0}) CI={1}  Result={2}  ResultCode={3}  ResultReason={4}",
                            this.ConfigItemRequest.XFormType,
                            this.ConfigItemRequest.ConfigItemId,
                            this.lastStepResult,
                            this.ConfigItemResponse.Result,
                            this.ConfigItemResponse.ResultReason);

                        return null;
                    }

                    try
                    {
                        try
                        {
                            // The walk starts at order number 0 whatever ExecuteNextOrderNumber
                            // holds; each step picks its successor through GetNextStep, which is
                            // how jumps and branches are followed.
                            var step = this.stepsList[0];
                            do
                            {
                                returnOk = false;
                                // Every step writes lastStepResult, so after a failing step it
                                // holds that step's output, which is logged and returned.
                                returnOk = step.ExecuteStep(out this.lastStepResult);
                                // On a failing step its details are added under FailureDetails and
                                // the loop stops; returnOk stays false, so the finally block below
                                // marks the item Failed.
                                if (!returnOk)
                                {
                                    var failedStepType = step.GetType().Name;
                                    foreach (var val in step.StepResultDetails)
                                    {
                                        this.ConfigItemResponse.ResultDetails.Add("FailureDetails", val);
                                    }

                                    Log.Error($"Pipeline execution halted due to step failure, address={this.Access.Address}, failed step={failedStepType}, failed transform={this.XFormId}, failed with step result={this.lastStepResult?.ToString()}");
                                    break;
                                }

                                // Incremented once per successful step here; ResetPipeline and
                                // SetMcoItemsResponse set it back to 0.
                                this.ExecuteNextOrderNumber++;

                                // Details from successful steps are also filed under the
                                // FailureDetails key; NameValueCollection.Add appends, so values
                                // from every step accumulate under that one key.
                                foreach (var val in step.StepResultDetails)
                                {
                                    this.ConfigItemResponse.ResultDetails.Add("FailureDetails", val);
                                }

                                step = step.GetNextStep();
                            }
                            while (step != null);
                        }
                        catch (EapTlsCertificateInvalidException)
                        {
                            // The error count jumps to the limit so no further attempt runs.
                            // Result is left to the finally block, which sets Failed because
                            // returnOk is false.
                            this.errorCount = this.attemptLimit;
                            returnOk = false;
                            this.ConfigItemResponse.ResultReason = McoResultReason.TlsCertificateValidationFailed;
                            this.ConfigItemResponse.DeviceResponse.AuthenticationResponses.AdminConnectionResponse = CredentialAuthenticationResponse.Failed;
                            this.ConfigItemResponse.ResultDetails.Add("Message", "The device TLS certificate failed communication requirements.  Check the certificate state.");
                            Log.Error($"Pipeline.Execute(): TLS certificate validation failed, address={this.Access.Address}");
                        }
                        catch (EapUnauthorizedAccessException)
                        {
                            this.errorCount = this.attemptLimit;
                            returnOk = false;
                            this.ConfigItemResponse.Result = McoResultCode.Failed;
                            this.ConfigItemResponse.ResultReason = McoResultReason.HttpAuthorizationFailed;
                            Log.Error($"Pipeline.Execute(): HTTP authorization failed, address={this.Access.Address}");
                        }
                        catch (EapConnectionRefusedException)
                        {
                            this.errorCount = this.attemptLimit;
                            returnOk = false;
                            this.ConfigItemResponse.Result = McoResultCode.Failed;
                            this.ConfigItemResponse.ResultReason = McoResultReason.NetworkConnectionRefused;
                            this.ConfigItemResponse.ResultDetails.Add("Message", "Cannot establish a connection with the device.  Check network connectivity.");
                            Log.Error($"Pipeline.Execute(): Network connection refused, address={this.Access.Address}");
                        }
                        catch (EapHttpTimeoutException)
                        {
                            var timeoutmessage = "An HTTP request timed out after 60 seconds.";

                            this.errorCount = this.attemptLimit;
                            returnOk = false;
                            this.ConfigItemResponse.Result = McoResultCode.Failed;
                            this.ConfigItemResponse.ResultReason = McoResultReason.NetworkTimeout;
                            this.ConfigItemResponse.ResultDetails.Add("HttpTimeout", timeoutmessage);
                            EapLog.PipelineLog.Info(timeoutmessage + "in Pipeline.cs");
                        }
                        catch (EapSnmpOverHttpTimeoutException)
                        {
                            var timeoutmessage = "An SNMP over HTTP request timed out after 60 seconds.";

                            this.errorCount = this.attemptLimit;
                            returnOk = false;
                            this.ConfigItemResponse.Result = McoResultCode.Failed;
                            this.ConfigItemResponse.ResultReason = McoResultReason.NetworkTimeout;
                            this.ConfigItemResponse.ResultDetails.Add("SnmpOverHttpTimeout", timeoutmessage);
                            EapLog.PipelineLog.Info(timeoutmessage);
                        }
                        catch (EapSnmpOverWppNotSupportedException)
                        {
                            var timeoutmessage = "An SNMP over Wpp request failed.";

                            this.errorCount = this.attemptLimit;
                            returnOk = false;
                            this.ConfigItemResponse.Result = McoResultCode.Failed;
                            this.ConfigItemResponse.ResultReason = McoResultReason.ItemNotSupportedByCurrentDeviceConfiguration;
                            this.ConfigItemResponse.ResultDetails.Add("SnmpOverWppFailed", timeoutmessage);
                            EapLog.PipelineLog.Info(timeoutmessage);

                            // After the reason is recorded, a new exception of the same type is
                            // thrown; it skips the remaining catches here, runs the finally below,
                            // then reaches the outer catch and ExceptionHandler.
                            throw new EapSnmpOverWppNotSupportedException(timeoutmessage);
                        }
                        catch (EapSnmpTimeoutException)
                        {
                            // The message lists one timeout per attempt, built by GetSnmpTimeouts.
                            var timeoutmessage = string.Format(
                                "An SNMP request timed out after {0} total attempts with timeout values {1}",
                                this.Options.RetryLimit + 1,
                                this.GetSnmpTimeouts(this.Options));

                            // If the response already holds Success, McoNotFound or
                            // McoNotSupported from earlier steps, the timeout counts as a
                            // successful run, and the finally block applies the Get or Set success
                            // branch. This handler does not raise errorCount.
                            if (this.ConfigItemResponse.Result == McoResultCode.Success || this.ConfigItemResponse.Result == McoResultCode.McoNotFound
                                    || this.ConfigItemResponse.Result == McoResultCode.McoNotSupported)
                            {
                                // ignore timeout when some steps of the pipeline already succeeded
                                returnOk = true;
                            }
                            else
                            {
                                returnOk = false;
                                // An SNMP authorization or verification reason already on the
                                // response is kept rather than replaced by NetworkTimeout; in that
                                // case nothing is thrown and the inner finally marks the item
                                // Failed.
                                if ((this.ConfigItemResponse.ResultReason != McoResultReason.SnmpSetAuthorizationFailed) && (this.ConfigItemResponse.ResultReason != McoResultReason.SnmpV1V2ReadAuthorizationFailed) && (this.ConfigItemResponse.ResultReason != McoResultReason.SnmpV3VerificationFailed))
                                {
                                    this.ConfigItemResponse.Result = McoResultCode.Failed;
                                    this.ConfigItemResponse.ResultReason = McoResultReason.NetworkTimeout;
                                    this.ConfigItemResponse.ResultDetails.Add("SnmpTimeout", timeoutmessage);
                                    EapLog.PipelineLog.Info(timeoutmessage);
                                    // Rethrown as EapDeviceTimeoutException, which reaches the
                                    // outer catch and ExceptionHandler after the inner finally has
                                    // set Failed.
                                    throw new EapDeviceTimeoutException(timeoutmessage);
                                }
                            }

                            EapLog.PipelineLog.Info(timeoutmessage);
                        }
                        catch (EapInternalServerErrorException)
                        {
                            this.errorCount = this.attemptLimit;
                            returnOk = false;
                            this.ConfigItemResponse.Result = McoResultCode.Failed;
                            this.ConfigItemResponse.ResultReason = McoResultReason.DeviceError;
                            this.ConfigItemResponse.ResultDetails.Add("Message", "The device reported an InternalServerError.  This often means it is in an unexpected state.  Consider powercycling.");
                        }
                        catch (EapConnectionException ece)
                        {
                            this.errorCount = this.attemptLimit;
                            returnOk = false;
                            this.ConfigItemResponse.Result = McoResultCode.Failed;
                            this.ConfigItemResponse.ResultReason = McoResultReason.NetworkError;
                            Log.Error($"Pipeline.Execute(): Connection failed for address {this.Access.Address}, CI={this.ConfigItemRequest.ConfigItemId}, message={ece.Message}");
                        }
                    }
                    finally
                    {
                        // Success is decided here from returnOk alone: a Get reports the last step
                        // result and a Set echoes the requested value. Other operation types leave
                        // Result unchanged.
                        if (returnOk)
                        {
                            switch (this.ConfigItemRequest.XFormType)
                            {
                                case RequestOperationType.Get:
                                    this.ConfigItemResponse.Value = this.lastStepResult;
                                    this.ConfigItemResponse.Result = McoResultCode.Success;
                                    this.ConfigItemResponse.ResultReason = McoResultReason.None;
                                    Log.DebugFormat("  Pipeline.Execute() finally block (op = Get) Result={0}  Reason={1}", this.ConfigItemResponse.Result, this.ConfigItemResponse.ResultReason);

                                    break;
                                case RequestOperationType.Set:
                                    this.ConfigItemResponse.Value = this.ConfigItemRequest.Value;
                                    this.ConfigItemResponse.Result = McoResultCode.Success;
                                    this.ConfigItemResponse.ResultReason = McoResultReason.None;
                                    Log.DebugFormat("  Pipeline.Execute() finally block (op = Set) Result={0}  Result={1}", this.ConfigItemResponse.Result, this.ConfigItemResponse.ResultReason);
                                    break;
                            }
                        }
                        else
                        {
                            this.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception not handled above goes to the handler, including the ones
                    // thrown by the WPP and SNMP timeout handlers; the handler is created on
                    // demand if none was set.
                    this.ExceptionHandler.Handle(ex, this);
                }
                finally
                {
                    // A run that did not end in Success passes its outcome to the batched
                    // McoItems, which may start a nested Execute before the completion log below.
                    if (this.ConfigItemResponse.Result != McoResultCode.Success)
                    {
                        this.SetMcoItemsResponse(this.ConfigItemResponse);
                    }

                    Log.DebugFormat(
                        "Pipeline.Execute() complete. ({0}) CI={1}  Result={2}  ResultCode={3}  ResultReason={4}", 
                        this.ConfigItemRequest.XFormType, 
                        this.ConfigItemRequest.ConfigItemId,
                        this.ConfigItemRequest.ConfigItem.ObfuscateLogValue(this.lastStepResult),  
                        this.ConfigItemResponse.Result,
                        this.ConfigItemResponse.ResultReason);

                    LogResult.Debug($"{this.ConfigItemRequest.ConfigItemId} = {this.ConfigItemRequest.ConfigItem.ObfuscateLogValue(this.lastStepResult)?.ToString()}");
                }

            return this.lastStepResult;
        }

        /// <summary>
        /// Prepares for another run. It clears the result and reason, the condition code, the order
        /// counter and the list and dictionary stores, and restores the last result to the
        /// requested value. errorCount, Parameters, XmlDocDictionary and GlobalVariables are left
        /// untouched.
        /// </summary>
        public void ResetPipeline()
        {
            this.ConfigItemResponse.Result = McoResultCode.None;
            this.ConfigItemResponse.ResultReason = McoResultReason.None;
            // Once the attempt limit is reached, ResultDetails is kept, so the messages of the
            // final failure survive the reset.
            if (this.errorCount < this.attemptLimit)
            {
                this.ConfigItemResponse.ResultDetails = new NameValueCollection();
            }

            this.ConditionCode = false;
            this.ExecuteNextOrderNumber = 0;
            this.ListDictionary.Clear();
            this.DictDictionary.Clear();
            this.lastStepResult = this.ConfigItemRequest.Value;
        }

        public DeviceAccess Access { get; }

        public object LastResult
        {
            get
            {
                return this.lastStepResult;
            }

            set
            {
                this.lastStepResult = value;
            }
        }

        public int ExecuteNextOrderNumber { get; set; }

        public bool ConditionCode { get; set; }

        public RequestOptions Options { get; }

        /// <summary>
        /// Builds one string from the transform id, every parameter except the device address, and
        /// for each step its order number, ToString, label and operand, plus the fingerprint of any
        /// nested pipeline. It then hashes that string with SHA-1, so pipelines built alike for
        /// different addresses share a fingerprint.
        /// </summary>
        private byte[] Fingerprint
        {
            get
            {
                var buffer = string.Empty;
                buffer += this.XFormId;
                foreach (var parm in this.Parameters)
                {
                    if (parm.Key != DeviceAddressParmName)
                    {
                        buffer += parm.Key;
                        // The as cast gives null for non-string values, and appending null adds
                        // nothing, so only string values count; the key itself is still added.
                        buffer += parm.Value as string;
                    }
                }

                foreach (var s in this.stepsList)
                {
                    buffer += s.Key.ToString();

                    buffer += s.Value.ToString();
                    buffer += s.Value.LabelName;
                    buffer += s.Value.Operand;

                    var p = s.Value as PipelineStepPipeline;
                    if (p != null)
                    {
                        buffer += p.NestedPipeline.FingerprintString;
                    }
                }

                // ASCII encoding turns each non-ASCII character into '?', so strings that differ
                // only in such characters hash the same.
                var b = Encoding.ASCII.GetBytes(buffer);
                using (var sha1 = new SHA1CryptoServiceProvider())
                {
                    return sha1.ComputeHash(b).ToArray();
                }
            }
        }

        /// <summary>
        /// Base64 of the 20-byte SHA-1 hash, which gives a 28-character string.
        /// </summary>
        public string FingerprintString => Convert.ToBase64String(this.Fingerprint);

        internal string XFormId { get; set; }

        /// <summary>
        /// The getter creates a DefaultPipelineExceptionHandler on first use, and assigning null
        /// installs a new default, so Execute always has a handler.
        /// </summary>
        internal IPipelineExceptionHandler ExceptionHandler
        {
            private get
            {
                // create a default exception handler if one wasn't provided
                return this.exceptionHandler ?? (this.exceptionHandler = new DefaultPipelineExceptionHandler());
            }

            set
            {
                this.exceptionHandler = value ?? new DefaultPipelineExceptionHandler();
            }
        }

        /// <summary>
        /// Lists the SNMP timeout for each attempt as a multiple of the base value. For example,
        /// RetryLimit 2 with 1000 ms gives "1000,2000,3000 milliseconds".
        /// </summary>
        private string GetSnmpTimeouts(RequestOptions options)
        {
            var timeouts = new List<string>();
            for (int i = 1, attempts = options.RetryLimit + 1; i <= attempts; i++)
            {
                timeouts.Add($"{i * options.SnmpTimeout.TimeoutMillis}");
            }

            return string.Join(",", timeouts) + " milliseconds";
        }

        /// <summary>
        /// Applies this pipeline's unsuccessful outcome to a batch of requests stored in Parameters
        /// under McoItems, matched by the ticket in each item's McoMetadata.
        /// </summary>
        private void SetMcoItemsResponse(ConfigItemResponse itemResponse)
        {
            List<ConfigItemRequest> reqQueue = new List<ConfigItemRequest>();
            string completedMcoTicket = string.Empty;

            object itemList;
            this.Parameters.TryGetValue("McoItems", out itemList);

            object ticketName;
            this.Parameters.TryGetValue("ticketName", out ticketName);

            object instanceName;
            this.Parameters.TryGetValue("snmpMcoGroupName", out instanceName);

            if (itemList != null)
            {
                foreach (ConfigItemRequest requestItem in (List<ConfigItemRequest>)itemList)
                {
                    var ticket = ((McoMetadata)requestItem.ConfigItem.Parameters["McoMetadata"]).Identifier.Ticket;

                    // ticketName takes precedence over snmpMcoGroupName; when neither is present,
                    // each ticket is compared with an empty string.
                    if (ticketName != null)
                    {
                        completedMcoTicket = ticketName.ToString();
                    }
                    else if (instanceName != null)
                    {
                        completedMcoTicket = instanceName.ToString();
                    }

                    if (ticket == completedMcoTicket)
                    {
                        // A matching item takes this response's result, reason, details and device
                        // response when it has no result yet, or when this run ended
                        // McoNotSupported. The details collection is shared by reference, not
                        // copied.
                        if (requestItem.Response.Result == McoResultCode.None || this.ConfigItemResponse.Result == McoResultCode.McoNotSupported)
                        {
                            requestItem.Response.Result = itemResponse.Result;
                            requestItem.Response.ResultReason = itemResponse.ResultReason;
                            requestItem.Response.ResultDetails = itemResponse.ResultDetails;
                            requestItem.Response.DeviceResponse = itemResponse.DeviceResponse;
                        }
                    }
                    else
                    {
                        // Items with other tickets that still lack a result are queued for a
                        // rerun; items that already have a result are dropped.
                        if (requestItem.Response.Result == McoResultCode.None)
                        {
                            reqQueue.Add(requestItem);
                        }
                    }
                }

                // The queue replaces McoItems and the pipeline runs again from the start without
                // ResetPipeline, so Result, errorCount and lastStepResult carry over into that
                // run.
                if (reqQueue.Count > 0)
                {
                    this.Parameters.Remove("McoItems");
                    this.Parameters.Add("McoItems", reqQueue);
                    this.ExecuteNextOrderNumber = 0;
                    this.ListIterator = 0;
                    this.Execute();
                }
            }
        }

        /// <summary>
        /// Unwraps a device reply of the form &lt;string xmlns="..."&gt;Value&lt;/string&gt; into
        /// Value when the access is not marked as not PC connected. Anything else, including null,
        /// comes back unchanged.
        /// </summary>
        public string ParsePCConnectedDeviceResponse(string response)
        {
            // Peer Connected device specific response parsing
            // parse ModelName, ModelNumber, SerialNumber and FWRev
            // response is: <string xmlns="...">Value</string>
            if (this.Access.IsPcConnected != false && response != null && response.StartsWith("<string xmlns"))
            {
                // A null XmlResolver stops external resources from being resolved while loading.
                // Because the text starts with the string element, FirstChild is that element and
                // its InnerText is the value.
                XmlDocument parseXmlString = new XmlDocument { XmlResolver = null };
                parseXmlString.LoadXml(response);
                return parseXmlString.FirstChild.InnerText;
            }

            return response;
        }
    }
}
