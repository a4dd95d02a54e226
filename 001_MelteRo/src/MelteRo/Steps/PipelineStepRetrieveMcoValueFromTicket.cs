/*
 * Reads values for configuration items out of an XML ticket and fills in each item's Response.
 * Execute parses the ticket from the last result, or from the emptyTicket parameter when the last
 * result is empty, and keeps it in _ticket. It then passes only the McoItems whose metadata names
 * this ticket to SetMcoItemsValueAndResponseResult. That method resolves each item's XPath in the
 * ticket and sets the value, result code and reason. Complex items go to
 * RetrieveComplexMcoValuesFromTicket, which recurses through set, collection and collection-set
 * definitions and evaluates each XPath relative to the element above it, using the ticket's
 * namespace manager.
 */
using System; 
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using McoTranslation.Message;
using EapXmlRepository;

namespace MelteRo.Steps
{
    using MelteRo.Pipes;
    using McoCommonLib.MCObjectModel;

    class PipelineStepRetrieveMcoValueFromTicket : PipelineStep
    {
        /// <summary>
        /// Parsed ticket shared by Execute and the recursive readers; its NsMgr resolves the
        /// prefixes in the metadata XPaths.
        /// </summary>
        private EapXDocument _ticket;
        /// <summary>
        /// Name of the ticket being read, used to select the items and in log messages.
        /// </summary>
        private string _ticketName;

        #region Methods
        protected override bool Execute(out object stepResult)
        {
            // Defaults to the incoming value; only the emptyTicket fallback replaces it.
            stepResult = Pipeline.LastResult;
            string outMessage;
            if(!ValidateInput(typeof(string), out outMessage))
            {
                stepResult = outMessage;
                return false;
            }

            object tempMcoItems;
            Pipeline.Parameters.TryGetValue("McoItems", out tempMcoItems);
            object tempTicketNameKey;
            // The ticket name is found indirectly: listForEachItemValue holds the key of another
            // parameter, and that parameter's value is the ticket name.
            Pipeline.Parameters.TryGetValue("listForEachItemValue", out tempTicketNameKey);
            object tempTicketName;
            Pipeline.Parameters.TryGetValue((string)tempTicketNameKey, out tempTicketName);
            object tempXmlStringInput;
            Pipeline.Parameters.TryGetValue("emptyTicket", out tempXmlStringInput);

            var mcoItems = (List<ConfigItemRequest>)tempMcoItems;
            _ticketName = (string)tempTicketName;

            // An empty last-result string switches to the emptyTicket XML; if that is empty too,
            // the step fails with stepResult still equal to the last result.
            if (string.IsNullOrEmpty(Pipeline.LastResult.ToString()))
            {
                var xmlStringInput = (string)tempXmlStringInput;
                if (!string.IsNullOrEmpty(xmlStringInput))
                {
                    _ticket = EapXDocument.Load(xmlStringInput);
                    stepResult = xmlStringInput;
                }
                else
                {
                    var resultMessage = string.Format("src=RetrieveMcoValueFromTicket, method=Execute, message=No xml input provided for ticket:" + _ticketName);
                    Log.Error(resultMessage); 
                    AddResultDetails (resultMessage);  
                    return false;
                }

            }
            else
            {
                _ticket = EapXDocument.Load(Pipeline.LastResult.ToString());
            }

            

            // Items are matched on the Ticket part of their metadata identifier, so items that
            // belong to other tickets are left untouched by this step.
            var mcoTicketItems = mcoItems.Where(cir => ((McoMetadata)cir.ConfigItem.Parameters["McoMetadata"]).Identifier.Ticket == _ticketName);
            
            SetMcoItemsValueAndResponseResult(mcoTicketItems);
            return true;
        }

        /// <summary>
        /// Update the Mco Items value and Response result
        /// </summary>
        /// <param name="mcoItems"></param>
        /// <returns></returns>
        private void SetMcoItemsValueAndResponseResult(IEnumerable<ConfigItemRequest> mcoItems)
        {
            // Each processed item has its Response filled in place; nothing is returned.
            foreach (var ticketItem in mcoItems)
            {
                object tempMcoMetadata;
                ticketItem.ConfigItem.Parameters.TryGetValue("McoMetadata", out tempMcoMetadata);
                object tempComplex;
                ticketItem.ConfigItem.Parameters.TryGetValue("IsComplex", out tempComplex);

                object tempSubMcoHierarchy;
                ticketItem.ConfigItem.Parameters.TryGetValue("SubMcoHierarchy", out tempSubMcoHierarchy);

                var mcoMetadata = (McoMetadata)tempMcoMetadata;

                // Missing metadata marks this item Failed/NotImplemented and returns from the
                // method, so items after it in the sequence are not processed.
                if(mcoMetadata == null)
                {
                    var resultMessage = string.Format("  PipelineStepRetrieveMcoValueFromTicket - Mco item {0} does not have associated metadata information", ticketItem.ConfigItem.ConfigItemId);
                    Log.Debug(resultMessage);  
                    AddResultDetails (resultMessage);  
                    ticketItem.Response.Result = McoResultCode.Failed;
                    ticketItem.Response.ResultReason = McoResultReason.NotImplemented;
                    ticketItem.Response.DeviceResponse =  Pipeline.DeviceResponse;
                    return;
                    
                }
                 
                object tempAccess;
                mcoMetadata.Capabilities.TryGetValue("Access", out tempAccess); 
                // Only an Access capability of exactly "WriteOnly" gives 0; a missing capability
                // or any other value counts as readable (1).
                int readWrite = tempAccess != null && (string)tempAccess == "WriteOnly" ?  0 : 1; 

                var mcoName = mcoMetadata.Identifier.Id;
                var mcoValueType = (McoCommonLib.MCObjectModel.ValueType)mcoMetadata.Capabilities["ValueType"];
                var isComplex = tempComplex != null && Convert.ToBoolean(tempComplex);
                // For a complex collection-set, the parent of the last path segment is selected,
                // because the collection-set reader selects that last segment again beneath it;
                // for example, Id "a:Ports/a:Port" selects "a:Ports" here and each "a:Port" later.
                var mcoElement = isComplex && mcoValueType == McoCommonLib.MCObjectModel.ValueType.McoCollectionSet
                                            ? _ticket.XPathSelectElement(mcoName.Substring(0, mcoName.LastIndexOf('/')), _ticket.NsMgr)
                                            : _ticket.XPathSelectElement(mcoName, _ticket.NsMgr);

                // Write-only items succeed with an empty value, whatever the ticket element holds.
                if (readWrite == 0)
                {
                    ticketItem.Response.Value = string.Empty;
                    ticketItem.Response.Result = McoResultCode.Success;
                    ticketItem.Response.ResultReason = McoResultReason.None;
                } 
                else if(mcoElement == null)
                {
                    Log.DebugFormat("  PipelineStepRetrieveMcoValueFromTicket - Mco item {0} not found in {1} ticket, xPath={2}.",
                                        ticketItem.ConfigItem.ConfigItemId, _ticketName, mcoName);
                    // An absent element is reported as not supported by the firmware.
                    ticketItem.Response.Result = McoResultCode.McoNotSupported;
                    ticketItem.Response.ResultReason = McoResultReason.NotSupportedByFirmware;
                }
                else
                {
                    Log.DebugFormat("  PipelineStepRetrieveMcoValueFromTicket - Mco item {0}={1}, ticket={2}, xPath={3}.",
                                    ticketItem.ConfigItem.ConfigItemId, mcoElement.Value, _ticketName, mcoName);
                    //get mco translated and complex object value
                    var mco = new Mco(ticketItem.ConfigItem.ConfigItemId, tempSubMcoHierarchy, McoType.Complex) { Metadata = mcoMetadata };
                    // Simple items take the element's text; complex ones take the structure built
                    // from the child definitions, which RetrieveComplexMcoValuesFromTicket reads
                    // from mco.Value.
                    ticketItem.Response.Value = !isComplex ? mcoElement.Value : RetrieveComplexMcoValuesFromTicket(mcoElement, mco, (McoCommonLib.MCObjectModel.ValueType)mcoMetadata.Capabilities["ValueType"]);
                    //if nothing has failed so far, the item was succesfully retrieved
                    ticketItem.Response.Result = McoResultCode.Success;
                    ticketItem.Response.ResultReason = McoResultReason.None;
                }

                // DeviceResponse is attached to every item that reaches this point, whatever its
                // outcome.
                ticketItem.Response.DeviceResponse = Pipeline.DeviceResponse;
            }
        }


        /// <summary>
        /// Returns Collection&lt;List&lt;Mco&gt;&gt; for a collection-set, Collection&lt;Mco&gt;
        /// for a collection and List&lt;Mco&gt; for a set; any other value type yields null.
        /// </summary>
        private object RetrieveComplexMcoValuesFromTicket(XElement mcoElement, Mco mco, McoCommonLib.MCObjectModel.ValueType mcoValueType)
        {
            object returnValue = null;
            switch ((mcoValueType))
            {
                case (McoCommonLib.MCObjectModel.ValueType.McoCollectionSet):
                    //retrieve last node from xpath to get first set element
                    var mcoValueXPath = mco.Metadata.Identifier.Id;
                    // Takes the text after the last '/', for example "a:Item" from
                    // "a:List/a:Item", or the whole Id when it has no '/', since LastIndexOf then
                    // gives -1 and the start becomes 0.
                    var currentNodeXPath = mcoValueXPath.Substring(mcoValueXPath.LastIndexOf('/') + 1);
                    var currentMcoElements = mcoElement.XPathSelectElements(currentNodeXPath, _ticket.NsMgr).ToList();
                    var mcoValuesCollection = new Collection<List<Mco>>();

                    // Each matched row element is read as a set with the same child definitions,
                    // giving one List<Mco> per row in document order.
                    foreach (var eachMcoValueList in currentMcoElements.Select(element => RetrieveComplexMcoValuesFromTicket((XElement)element, mco, McoCommonLib.MCObjectModel.ValueType.McoSet) as List<Mco>))
                    {
                        mcoValuesCollection.Add(eachMcoValueList);
                    }
                    returnValue = mcoValuesCollection;
                    break;

                case (McoCommonLib.MCObjectModel.ValueType.McoCollection):

                    var mcoList = mco.Value as List<Mco>;
                    var mcoValuesList = new Collection<Mco>();

                    // The result is flat: each element matching a child definition becomes one
                    // entry, grouped by definition order rather than document order.
                    foreach (var mcoNode in mcoList)
                    {
                        foreach (var mcoListElement in mcoElement.XPathSelectElements(mcoNode.Metadata.Identifier.Id, _ticket.NsMgr).ToList()) 
                        {
                            // Simple children take the element text; complex ones recurse with the
                            // child's own ValueType.
                            mcoValuesList.Add(new Mco(mcoNode.Name, null, mcoNode.Type) { 
                                Metadata = mcoNode.Metadata, 
                                Value = mcoNode.Type == McoType.Simple 
                                        ? mcoListElement.Value 
                                        : RetrieveComplexMcoValuesFromTicket(mcoListElement, mcoNode, (McoCommonLib.MCObjectModel.ValueType)mcoNode.Metadata.Capabilities["ValueType"])});
                        }
                    }
                    returnValue = mcoValuesList;
                    break;


                case (McoCommonLib.MCObjectModel.ValueType.McoSet):
                
                    var mcoSetList = mco.Value as List<Mco>;
                    var returnMcoSetList = new List<Mco>();
                    foreach (var mcoNode in mcoSetList)
                    {
                        //handle the mcoset here
                        var mcoSetValueXPath = mcoNode.Metadata.Identifier.Id;
                        // Only the first element matching each definition is used, and a
                        // definition with no match is left out of the list entirely.
                        var mcoSetElement= mcoElement.XPathSelectElement(mcoSetValueXPath, _ticket.NsMgr);
                        var mcoSetItem = new Mco(mcoNode.Name, null, mcoNode.Type);
                        if (mcoSetElement != null)
                        {
                            mcoSetItem.Metadata = mcoNode.Metadata;
                            // A simple value that holds child elements is kept as its full XML
                            // markup; otherwise it is kept as the element text.
                            if (mcoNode.Type == McoType.Simple)
                            {
                                //hack for ticket-based nodes (accessing external 
                                //tickets as string)
                                mcoSetItem.Value = mcoSetElement.HasElements
                                                ? mcoSetElement.ToString()
                                                : mcoSetElement.Value;
                            }
                            else
                            {

                                var mcoMetadataValueType = (McoCommonLib.MCObjectModel.ValueType)mcoNode.Metadata.Capabilities["ValueType"];
                                //internal check wrt the type of the mco, to make sure that the xpath selector for required type is not selected from the base ticket
                                if (mcoMetadataValueType != McoCommonLib.MCObjectModel.ValueType.McoSet)
                                {
                                    // For complex children that are not sets, the lookup moves up
                                    // one level, so a collection-set child "a:Ports/a:Port"
                                    // re-selects "a:Ports" and the recursive call selects each
                                    // "a:Port" beneath it; a collection-set Id without '/' uses
                                    // the current element as that parent.
                                    if (mcoSetValueXPath.Contains('/'))
                                    {
                                        mcoSetValueXPath = mcoSetValueXPath.Substring(0, mcoSetValueXPath.LastIndexOf('/'));
                                        mcoSetElement = mcoElement.XPathSelectElement(mcoSetValueXPath, _ticket.NsMgr);
                                    }
                                    else if (mcoMetadataValueType == McoCommonLib.MCObjectModel.ValueType.McoCollectionSet)
                                    {
                                        mcoSetElement = mcoElement;
                                    }                                   
                                }
                                // McoSet children keep the element found above and recurse into it
                                // directly.
                                mcoSetItem.Value = RetrieveComplexMcoValuesFromTicket(mcoSetElement, mcoNode, mcoMetadataValueType);
                            }
                            returnMcoSetList.Add(mcoSetItem);
                        }
                    }
                    returnValue = returnMcoSetList;
                    break;     
            }
            return returnValue;
        }
        #endregion
    }
}
