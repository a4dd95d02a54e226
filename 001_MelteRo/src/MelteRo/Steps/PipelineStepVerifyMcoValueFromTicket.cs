/*
 * Checks set values against an XML ticket produced by the previous step. Execute reads the request
 * items and the current group name from pipeline parameters and loads the ticket. It keeps only
 * the items whose metadata names that ticket, and VerifyMcoItemValueAndSetResponseResult writes a
 * result code, a reason and usually a value into each item's response. Simple items compare the
 * text of the element found by the item's XPath with the requested value. Complex items go through
 * VerifyComplexConfigItem, which recurses through collection-set, collection and set shapes to
 * match sub items against child elements. The ticket field is set in Execute before either helper
 * reads it, so the helpers depend on Execute having run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using log4net;
using xml = System.Xml.Linq;
using EapXmlRepository;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using ValueType = McoCommonLib.MCObjectModel.ValueType;

namespace MelteRo.Steps
{
    /// <summary>
    /// Pipeline step to verify the MCO value by retrieving from ticket using XPath and DeviceDataFormatter XML and compare both values.
    /// </summary>
    internal class PipelineStepVerifyMcoValueFromTicket : PipelineStep
    {
        #region fields
        /// <summary>
        /// Loaded in Execute; every XPath in this class is evaluated against it using its namespace
        /// manager.
        /// </summary>
        private EapXDocument ticket;
        /// <summary>
        /// Ticket name of the current group, used both to filter items and in log messages.
        /// </summary>
        private string ticketName;
        #endregion

        /// <summary>
        /// Executes the pipeline step.
        /// </summary>
        /// <param name="stepResult">The result of pipeline step execution.</param>
        /// <returns>True if the pipeline step execution was successful; false if the pipeline step failed.</returns>
        protected override bool Execute(out object stepResult)
        {
            string validationResult;
            // The step expects string input; when validation fails, the validation message becomes
            // the step result and the step reports failure.
            if (!ValidateInput(typeof(string), out validationResult))
            {
                stepResult = validationResult;
                return false;
            }

            object plObject;
            Pipeline.Parameters.TryGetValue("McoItems", out plObject);
            var mcoItems = (List<ConfigItemRequest>)plObject;

            // Get the list of groups associated with this iteration of the pipeline step
            // From block step and block for each step,
            // the group name (instance name of the dynamic list group) will be set in pipeline parameter using unique key,
            // details in PipelineStepBlockForEach and PipelineStepForEachItemInList
            object listOfGroups;
            // The value stored under this key is itself another parameter key; the second lookup
            // below resolves it to the group name, which is compared with each item's ticket name.
            Pipeline.Parameters.TryGetValue("listForEachItemValue", out listOfGroups);

            object groupValue;
            Pipeline.Parameters.TryGetValue((string)listOfGroups, out groupValue);
            ticketName = (string)groupValue;

            // Load Tickets
            ticket = EapXDocument.Load(Pipeline.LastResult.ToString());

            // Items belonging to other tickets are left out, so their responses are not touched in
            // this pass.
            IEnumerable<ConfigItemRequest> filteredMcoItems =
                mcoItems.Where(cir => ((McoMetadata)cir.ConfigItem.Parameters["McoMetadata"]).Identifier.Ticket == ticketName);
            VerifyMcoItemValueAndSetResponseResult(filteredMcoItems);

            // Returns true even when individual items fail, because each outcome is recorded in
            // that item's response; LastResult is passed on unchanged for later steps.
            stepResult = Pipeline.LastResult;
            return true;
        }

        /// <summary>
        /// Verify Mco value and set response status and value
        /// </summary>
        /// <param name="mcoItems">IEnumerable of Mco.</param>
        private void VerifyMcoItemValueAndSetResponseResult(IEnumerable<ConfigItemRequest> mcoItems)
        {
            foreach (var config in mcoItems)
            {
                object mcoMetadataObj;
                config.ConfigItem.Parameters.TryGetValue("McoMetadata", out mcoMetadataObj);

                object mcoAttributesObj;
                config.ConfigItem.Parameters.TryGetValue("McoAttributes", out mcoAttributesObj);

                var mcoMetaData = (McoMetadata) mcoMetadataObj;
                var mcoAttributes = (List<McoAttribute>) mcoAttributesObj;

                object secured;
                mcoMetaData.Capabilities.TryGetValue("IsSecuredValue", out secured);

                object access;
                mcoMetaData.Capabilities.TryGetValue("Access", out access);

                object mcoCapibilityObj;
                mcoMetaData.Capabilities.TryGetValue("ValueType", out mcoCapibilityObj);

                object isComplex;
                config.ConfigItem.Parameters.TryGetValue("IsComplex", out isComplex);

                // Missing capabilities fall back to defaults: not secured, readable and String
                // type. isWriteOnly is inverted, so it is 0 for a write-only item and 1 otherwise.
                bool isSecured = secured != null && (bool) secured;
                int isWriteOnly = access != null && (string) access == "WriteOnly" ? 0 : 1;
                var valueType = mcoCapibilityObj == null ? ValueType.String : (ValueType) mcoCapibilityObj;
                bool isMcoComplex = isComplex != null && Convert.ToBoolean(isComplex);
                // Only complex items of type McoCollectionSet use the parent-path lookup below.
                bool isAdditionalVerificationForComplexRequired = isMcoComplex && valueType == ValueType.McoCollectionSet;

                var xpath = mcoMetaData.Identifier.Id;
                xml.XElement element;
                if (!isAdditionalVerificationForComplexRequired)
                {
                    element = ticket.XPathSelectElement(xpath, ticket.NsMgr);
                }
                else
                {
                    // The identifier of a collection set points at its repeated entries, so the
                    // last path step is cut off to select their parent; for example, "/a/b/c"
                    // becomes "/a/b". VerifyComplexConfigItem later selects the entries from that
                    // element using the full identifier.
                    string complexCollectionXpath = xpath.Substring(0, xpath.LastIndexOf('/'));
                    element = ticket.XPathSelectElement(complexCollectionXpath, ticket.NsMgr);
                }

                // Write-only values cannot be read back, so they succeed with an empty value
                // whether or not an element was found.
                if (isWriteOnly == 0)
                {
                    config.Response.Value = string.Empty;
                    config.Response.Result = McoResultCode.Success;
                    config.Response.ResultReason = McoResultReason.None;
                }
                else if (element == null)
                {
                    PipelineStep.Log.DebugFormat(
                        "  PipelineStepVerifyMcoValueFromTicket - Mco item {0} not found in {1} ticket, xPath={2}.",
                        config.ConfigItem.ConfigItemId, ticketName, xpath);

                    // An XPath that matches nothing in the ticket is reported as unsupported
                    // rather than failed.
                    config.Response.Result = McoResultCode.McoNotSupported;
                    config.Response.ResultReason = McoResultReason.NotSupportedByFirmware;
                }
                else if ((!isMcoComplex && element.Value == config.Value.ToString()) || isSecured || IsSkipSetVerification(new Mco(config.ConfigItem.ConfigItemId, config.ConfigItem.Value, McoType.Simple) { Metadata = mcoMetaData, McoAttributes = mcoAttributes }))
                {
                    PipelineStep.Log.DebugFormat(
                        "  PipelineStepVerifyMcoValueFromTicket - Set verification succeeded. Mco item {0}={1}, ticket={2}, xPath={3}.",
                        config.ConfigItem.ConfigItemId, element.Value, ticketName, xpath);

                    config.Response.Value = element.Value;
                    config.Response.Result = McoResultCode.Success;
                    config.Response.ResultReason = McoResultReason.None;
                }
                else if (isMcoComplex)
                {
                    PipelineStep.Log.DebugFormat(
                        "  PipelineStepVerifyMcoValueFromTicket - Set verification succeeded. Mco item {0}={1}, ticket={2}, xPath={3}.",
                        config.ConfigItem.ConfigItemId, element.Value, ticketName, xpath);

                    // Complex items are checked structurally, not by comparing whole strings; the
                    // result only selects Success or Failed with ValueNotSupported, and the debug
                    // message above is logged before that check.
                    var isComplexValid = VerifyComplexConfigItem(element, new Mco(config.ConfigItem.ConfigItemId, config.ConfigItem.Value, McoType.Complex) { Metadata = mcoMetaData, McoAttributes = mcoAttributes }, valueType);

                    // Ticket complex value will not match Mco Complex config value
                    // so we send the same Mco complex value as response if complex value verification success
                    config.Response.Value = config.ConfigItem.Value;
                    config.Response.Result = isComplexValid ? McoResultCode.Success : McoResultCode.Failed;
                    config.Response.ResultReason = isComplexValid ? McoResultReason.None : McoResultReason.ValueNotSupported;
                }
                else
                {
                    // Reached only for a simple, non-secured, non-skipped item whose ticket text
                    // differs from the requested value; the detail is logged and also added to the
                    // step's result details.
                    var detailedResult = string.Format("  PipelineStepVerifyMcoValueFromTicket - Set verification failed. Mco item {0}={1}, ticket={2}, xPath={3}.", config.ConfigItem.ConfigItemId, config.Value, ticketName, xpath);

                    PipelineStep.Log.Debug(detailedResult);
                    AddResultDetails(detailedResult);

                    config.Response.Result = McoResultCode.Failed;
                    config.Response.ResultReason = McoResultReason.SetVerifyFailed;
                }
                // Every branch, including write-only and not-found, attaches the pipeline's device
                // response.
                config.Response.DeviceResponse = Pipeline.DeviceResponse;
            }
        }

        /// <summary>
        /// Verify complex MCO as per Complex ValueType
        /// </summary>
        /// <param name="mcoElement">xml element for Mco.</param>
        /// <param name="mco">mco which is being verified.</param>
        /// <param name="valueType">The Mco value type.</param>
        /// <returns>True if verification of mco passed; false if verification of mco failed.</returns>
        private bool VerifyComplexConfigItem(xml.XElement mcoElement, Mco mco, ValueType valueType)
        {
            // An item marked SkipSetVerification passes without any element being inspected.
            if (IsSkipSetVerification(mco))            
                return true;            

            switch (valueType)
            {
                // Each list in the collection must match at least one element selected by the
                // identifier XPath, checked as a McoSet. For example, with two lists and three
                // ticket entries, each list needs some entry where all of its sub items match, and
                // both lists may match the same entry.
                case ValueType.McoCollectionSet:
                    var mcoSetCollection = mco.Value as System.Collections.ObjectModel.Collection<List<Mco>>;
                    if (mcoSetCollection == null)
                    {
                        // A value of the wrong shape fails verification instead of throwing.
                        return false;
                    }

                    var elements = mcoElement.XPathSelectElements(mco.Metadata.Identifier.Id, ticket.NsMgr).ToList();

                    return mcoSetCollection.All(mcoList =>
                    {
                        var newMco = new Mco(mco.Name, mcoList, McoType.Complex) { Metadata = mco.Metadata };
                        return elements.Any(element => VerifyComplexConfigItem(element, newMco, ValueType.McoSet));
                    });

                // Sub items are grouped by XPath. For each distinct path, the child elements are
                // selected once, and every sub item with that path must match at least one of
                // them, using the sub item's own ValueType capability.
                case ValueType.McoCollection:
                    var submcos = mco.Value as System.Collections.ObjectModel.Collection<Mco>;
                    if (submcos == null)
                    {
                        return false;
                    }

                    var distinctXpaths = submcos.Select(submco => submco.Metadata.Identifier.Id).Distinct().ToList();

                    return distinctXpaths.All(xpath =>
                    {
                        var filteredMcos = submcos.Where(t => t.Metadata.Identifier.Id == xpath).ToList();

                        var childElements = mcoElement.XPathSelectElements(xpath, ticket.NsMgr).ToList();

                        return filteredMcos.All(submco =>
                        {
                            var subMcoValueType = (ValueType)submco.Metadata.Capabilities["ValueType"];
                            return childElements.Any(element => VerifyComplexConfigItem(element, submco, subMcoValueType));
                        });
                    });

                // Every sub item must match the single element its XPath selects under mcoElement.
                case ValueType.McoSet:

                    var submcoList = mco.Value as List<Mco>;

                    if (submcoList == null)
                    {
                        return false;
                    }

                    return submcoList.All(submco =>
                    {
                        var element = mcoElement.XPathSelectElement(submco.Metadata.Identifier.Id, ticket.NsMgr);

                        // Secured or skipped sub items pass even when no element was found.
                        if ((submco.Metadata.Capabilities.ContainsKey("IsSecuredValue") &&
                             Convert.ToBoolean(submco.Metadata.Capabilities["IsSecuredValue"])) ||
                             IsSkipSetVerification(submco))
                        {
                            return true;
                        }

                        // A missing element fails any sub item that reaches this point; a simple
                        // sub item also fails when the element text differs from its value cast to
                        // string.
                        if (element == null || (submco.Type == McoType.Simple && element.Value != (string)submco.Value))                        
                            return false;                        

                        if (submco.Type == McoType.Simple && element.Value == (string)submco.Value)                        
                            return true;                        

                        // Complex sub items recurse with their own ValueType. Collection sets are
                        // handled here like the top-level case, because they need every matching
                        // entry rather than the single element found above.
                        if (submco.Type == McoType.Complex)
                        {
                            var subMcoValueType = (ValueType)submco.Metadata.Capabilities["ValueType"];

                            if (subMcoValueType == ValueType.McoCollectionSet)
                            {
                                var subMcoSetCollection = submco.Value as System.Collections.ObjectModel.Collection<List<Mco>>;
                                if (subMcoSetCollection == null)
                                {
                                    return false;
                                }

                                return subMcoSetCollection.All(mcoList =>
                                {
                                    // The entries are selected again for each list, from
                                    // mcoElement rather than from the single element found for
                                    // this sub item.
                                    var collectionElements = mcoElement.XPathSelectElements(submco.Metadata.Identifier.Id, ticket.NsMgr).ToList();
                                    var newMco = new Mco(submco.Name, mcoList, McoType.Complex) { Metadata = submco.Metadata };
                                    return collectionElements.Any(_element => VerifyComplexConfigItem(_element, newMco, ValueType.McoSet));
                                });
                            }
                            else if (!VerifyComplexConfigItem(element, submco, subMcoValueType))
                            {
                                return false;
                            }
                        }

                        // Reached when a complex sub item passed, or when its type is neither
                        // Simple nor Complex.
                        return true;
                    });

                default:
                    // Value types without a case here are not inspected and count as verified.
                    return true;
            }
        }

        /// <summary>
        /// A null attribute list means the item is not skipped.
        /// </summary>
        private bool IsSkipSetVerification(Mco mco)
        {
            if (mco.McoAttributes != null && mco.McoAttributes.Contains(McoAttribute.SkipSetVerification))
            {
                return true;
            }
            return false;
        }
    }
}
