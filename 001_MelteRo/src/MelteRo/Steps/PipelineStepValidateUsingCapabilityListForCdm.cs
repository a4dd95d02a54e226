/*
 * Checks each requested config item against the device's advertised capabilities before the
 * pipeline goes on. Execute reads the McoItems list from the shared pipeline parameters. Plain
 * items that carry a CapabilityConstraintValue are checked by CheckInputInCapability. Complex
 * items are wrapped in an Mco and walked recursively by CheckCapabilityForComplexItems, which ends
 * in the same check for each leaf. Each check briefly runs PipelineStepGetCdmUrl on the shared
 * pipeline, fetches a JSON value over REST and then puts Parameters["url"] back. A failed check
 * marks the response Failed with ValueNotSupported and returns false, while any exception reaching
 * Execute is logged and treated as a pass.
 */
namespace MelteRo.Steps
{
    using MelteRo.Pipes;
    using McoCommonLib.MCObjectModel;
    using McoTranslation.Message;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The pipeline step validate using CDM
    /// </summary>
    internal class PipelineStepValidateUsingCapabilityListForCdm : PipelineStep
    {
        /// <summary>Parent Url</summary>
        object parentUrl;

        /// <summary>McoAttribute list</summary>
        List<McoAttribute> mcoAttributeList;

        /// <summary>Parent Mco</summary>
        Mco parentMco;
        /// <summary>
        /// Backing field for JsonRest; while it is null, the JsonRest getter falls back to
        /// NetworkManager, so a test can set its own REST client without changing the step's normal
        /// behaviour.
        /// </summary>
        private INetworkManagerJsonRest jsonRest;

        /// <summary>
        /// Initializes a new instance of the <see cref="PipelineStepValidateUsingCapabilityListForCdm"/> class
        /// </summary>
        public PipelineStepValidateUsingCapabilityListForCdm()
            : base()
        {
        }

        /// <summary>
        /// Gets or sets the options.
        /// </summary>
        /// <value>
        /// The options.
        /// </value>
        public RequestOptions Options { get; private set; }

        /// <summary>
        /// Gets or sets the JSon rest.
        /// </summary>
        /// <value>the JSonRest</value>
        internal INetworkManagerJsonRest JsonRest { private get =>
                this.jsonRest ?? this.NetworkManager;
            set => this.jsonRest = value; }

        /// <summary>
        /// Executes this method.
        /// </summary>
        /// <param name="stepResult">step result</param>
        /// <returns>The result as a boolean</returns>
        protected override bool Execute(out object stepResult)
        {
            // Any exception in this block, including casts of missing parameters or failed REST
            // calls, ends in the catch below, which reports success.
            try
            {
                // TryGetValue leaves mcoItems null when the key is missing, so the foreach cast
                // then throws and the step passes through the catch.
                this.Pipeline.Parameters.TryGetValue("McoItems", out object mcoItems);
                this.Pipeline.Parameters.TryGetValue("listForEachItemValue", out object listForEachItemValue);
                this.Pipeline.Parameters.TryGetValue((string)listForEachItemValue, out object testValue);
                object isComplex;

                foreach (ConfigItemRequest item in ((List<ConfigItemRequest>)mcoItems))
                {
                    var value = item.Value;
                    // McoMetadata must be present; a null cast here fails at the Capabilities
                    // lookup and is absorbed by the catch.
                    item.ConfigItem.Parameters.TryGetValue("McoMetadata", out object mcoMetadataObj);
                    item.ConfigItem.Parameters.TryGetValue("McoAttributes", out object mcoAttributes);
                    item.ConfigItem.Parameters.TryGetValue("IsComplex", out isComplex);
                    McoMetadata mcoMetadata = (McoMetadata)mcoMetadataObj;
                    this.mcoAttributeList = mcoAttributes as List<McoAttribute>;
                    if (this.mcoAttributeList == null)
                    {
                        mcoAttributeList = new List<McoAttribute>();
                    }

                    // A missing IsComplex flag means a plain item; Convert.ToBoolean accepts
                    // either a bool or a string such as "true".
                    bool isItemComplex = isComplex != null && System.Convert.ToBoolean(isComplex);
                    ValueType type = (ValueType)mcoMetadata.Capabilities["ValueType"];

                    if (!isItemComplex)
                    {
                        // A plain item passes when no constraint is declared or when its value is
                        // found in the capability, and the loop moves on to the next item.
                        if (!mcoMetadata.Capabilities.ContainsKey("CapabilityConstraintValue") || this.CheckInputInCapability(mcoMetadata, value))
                        {
                            continue;
                        }

                        // The first unsupported item stops the whole step, so items after it are
                        // never checked.
                        this.Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                        this.Pipeline.ConfigItemResponse.ResultReason = McoResultReason.ValueNotSupported;
                        PipelineStep.Log.Info($"Value {value} is not supported by the device");
                        this.AddResultDetails($"Value {value} is not supported by the device");
                        stepResult = this.Pipeline.LastResult;
                        return false;
                    }

                    // Wraps the complex item in an Mco that carries its metadata, so the recursive
                    // walk can read nested values and their ValueType.
                    this.parentMco = new Mco(item.ConfigItem.ConfigItemId, item.ConfigItem.Value, McoType.Complex)
                    {
                        Metadata = mcoMetadata
                    };
                    var featureSupported = this.CheckCapabilityForComplexItems(this.parentMco, (ValueType)mcoMetadata.Capabilities["ValueType"]);
                    if (featureSupported.Equals(false))
                    {
                        this.Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                        this.Pipeline.ConfigItemResponse.ResultReason = McoResultReason.ValueNotSupported;
                        stepResult = this.Pipeline.LastResult;
                        return false;
                    }
                }

                stepResult = this.Pipeline.LastResult;
                return true;
            }
            catch (System.Exception)
            {
                // Keeps the current url in parentUrl before logging the caught exception.
                this.parentUrl = this.Pipeline.Parameters["url"];
                // Validation errors are treated as non-fatal: the step returns true with the last
                // result so the pipeline runs on.
                PipelineStep.Log.Info("Caught exception in PipelineStepValidateUsingCapabilityList, ignoring and proceeding to next primitive");
                stepResult = this.Pipeline.LastResult;
                return true;
            }
        }

        /// <summary>
        /// Check input in capability
        /// </summary>
        /// <param name="mcoMetadata">The MCoMetadata</param>
        /// <param name="inputVal">The input value</param>
        /// <returns>the result</returns>
        private bool CheckInputInCapability(McoMetadata mcoMetadata, object inputVal)
        {
            bool result = true;
            var capabilityValue = string.Empty;
            // A missing or null constraint leaves capabilityValue empty, and the method then
            // returns true.
            if (mcoMetadata.Capabilities.ContainsKey("CapabilityConstraintValue") &&
                mcoMetadata.Capabilities["CapabilityConstraintValue"] != null)
            {
                capabilityValue = mcoMetadata.Capabilities["CapabilityConstraintValue"].ToString();
            }

            if (string.IsNullOrEmpty(capabilityValue))
            {
                return result;
            }

            // The constraint uses colon-separated fields, where index 1 is the check type, index 2
            // the service path and index 3 the JSON path; for example
            // "k:PossibleValueCheck:svc/path:$.list" gives those three parts, and a value with
            // fewer than four fields throws.
            var capability = capabilityValue.Split(':');
            // PipelineStepGetCdmUrl works on the shared Parameters["url"], so the parent url is
            // saved here and restored in the finally block.
            this.parentUrl = this.Pipeline.Parameters["url"];
            this.Pipeline.Parameters["serviceUrlPath"] = capability[2];
            var resultType = capability[1];
            var stepGetUrl = new PipelineStepGetCdmUrl() { JsonRest = this.jsonRest };
            stepGetUrl.Initialize(this.Pipeline);
            string value;
            try
            {
                stepGetUrl.ExecuteStep(out object outcome);
                var url = this.Pipeline.Parameters["url"]?.ToString();
                // Reads whatever url the child step left in the parameters and fetches the value
                // found at the constraint's JSON path.
                value = this.JsonRest.GetJsonRestValue(this.Pipeline, url, new JsonSelectionParams() { JsonPath = capability[3] }, null, string.Empty);
            }
            finally
            {
                // Runs even if the fetch throws, so later items and steps start from the parent
                // url again.
                this.Pipeline.Parameters["url"] = this.parentUrl;
            }
            // For PossibleValueCheck, the fetched value is a pipe-separated list; with
            // "on|off|auto", an input of "off" matches and "eco" gives false.
            if (resultType.Equals("PossibleValueCheck"))
            {
                if (!value.Split('|').Contains(inputVal))
                {
                    result = false;
                }
            }
            else if (resultType.Equals("NodeSupportedCheck") && JToken.Parse(value.ToString()).ToString().Equals("false", System.StringComparison.OrdinalIgnoreCase))
            {
                // For NodeSupportedCheck, only a JSON value whose text is "false" (any case)
                // fails; any other check type leaves the result true.
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Check capability for complex items
        /// </summary>
        /// <param name="mco">The MCo object</param>
        /// <param name="mcoValueType">MCo value type</param>
        /// <returns>The result</returns>
        private bool CheckCapabilityForComplexItems(Mco mco, ValueType mcoValueType)
        {
            // Only JsonException is caught here, logged and rethrown; other exceptions go straight
            // up to Execute's catch.
            try
            {
                bool result = true;
                switch (mcoValueType)
                {
                    // Each element of a collection set is wrapped in an Mco with the parent's
                    // name, type and metadata and checked as an McoSet, and the first failing
                    // element stops the walk.
                    case ValueType.McoCollectionSet:
                        // A value that is not an IEnumerable<object> skips the check, and the case
                        // passes.
                        if (mco.Value is System.Collections.Generic.IEnumerable<object> mcoSetList)
                        {
                            foreach (object itemValue in mcoSetList)
                            {
                                var mco1 = new Mco(mco.Name, itemValue, mco.Type) { Metadata = mco.Metadata };
                                result = this.CheckCapabilityForComplexItems(mco1, ValueType.McoSet);
                                if (result.Equals(false))
                                {
                                    return false;
                                }
                            }
                        }

                        break;
                    // Every element must be an Mco, because the foreach cast throws otherwise;
                    // each element is checked against its own metadata, not the parent's.
                    case ValueType.McoCollection:
                        if (mco.Value is IEnumerable<object> mcoCollectionList)
                        {
                            foreach (Mco mcoItem in mcoCollectionList)
                            {
                                if (!this.CheckInputInCapability(mcoItem.Metadata, mcoItem.Value))
                                {
                                    PipelineStep.Log.Info($"The submco {mcoItem.Name} has been provided with value which is not present in capability");
                                    this.AddResultDetails($"Value {mcoItem.Name} is not supported by the device");
                                    return false;
                                }
                            }
                        }

                        break;
                    // Simple members are checked directly. Complex members are walked recursively
                    // only when they declare a constraint, with dispatch on their own ValueType.
                    case ValueType.McoSet:
                        if (mco.Value is IEnumerable<object> mcoList)
                        {
                            foreach (Mco mcoItem in mcoList)
                            {
                                if (mcoItem.Type == McoType.Simple)
                                {
                                    result = this.CheckInputInCapability(mcoItem.Metadata, mcoItem.Value);
                                    if (!result)
                                    {
                                        PipelineStep.Log.Info($"The submco {mcoItem.Name} has been provided with value which is not present in capability");
                                        this.AddResultDetails($"Value {mcoItem.Name} is not supported by the device");
                                        return false;
                                    }
                                }

                                if (mcoItem.Type == McoType.Complex && mcoItem.Metadata.Capabilities.ContainsKey("CapabilityConstraintValue"))
                                {
                                    result = this.CheckCapabilityForComplexItems(mcoItem, (ValueType)mcoItem.Metadata.Capabilities["ValueType"]);
                                    if (result.Equals(false))
                                    {
                                        return false;
                                    }
                                }
                            }
                        }

                        break;
                    // Other value types carry nothing to check here and pass.
                    default:
                        break;
                }

                return true;
            }
            catch (JsonException e)
            {
                // The full exception goes to the log, while the result details get only the inner
                // message, or the message itself when there is no inner exception.
                var exceptionString = $"The method CheckCapabilityForComplexItems in ValidateUsingCapabilityListForCdm failed: {e}";
                PipelineStep.Log.Error(exceptionString);
                this.AddResultDetails(
                    $"The method CheckCapabilityForComplexItems in ValidateUsingCapabilityListForCdm failed: {((e.InnerException != null) ? e.InnerException.Message : e.Message)}");
                throw;
            }
        }
    }
}
