/*
 * Turns a firewall address-template Set response into a structured collection result. When a
 * response for the helper MCO named FirewallAddressTemplatesDummy is present, its value is parsed
 * as XML. Each AddressTemplate element is mapped onto copies of the FirewallAddressTemplate model
 * rows, and the resulting collection MCO replaces the helper in the shared response, taking over
 * its result code, reason and details. Without the helper, the response for the named MCO is
 * marked Failed with InvalidInput when its parameters or failure details point to a duplicate
 * name, too many templates or a bad request. Other operation types pass through untouched, and
 * every path returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using EapNetworkLib;
using MelteRo;

using McoCommonLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;

namespace McoTranslation.CustomProcessors.Firewall
{
    /// <summary>
    /// This Response Processor is used to process the response of the MCO-Commands : FirewallAddressTemplates and provides the corresponding dynamic MCO-Command
    /// </summary>
    public class FirewallAddressTemplatesResponseProcessorLedm : McoResponseProcessor
    {
        #region PRIVATE MEMBER VARIABLE
        /// <summary>
        /// Shared pipeline logger, written to only when a Set response for the named MCO is
        /// downgraded to a failure.
        /// </summary>
        private static readonly IEapLogger PipelineLog = EapLog.PipelineLog;
        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// This is constructor of the class FirewallAddressTemplatesResponseProcessorLedm, that accepts two parameters
        ///  mcoResponses as type of McoDeviceResponse and operationType as enum of RequestOperationType
        /// </summary>
        /// <param name="mcoResponses">mcoResponse as type McoDeviceResponse</param>
        /// <param name="operationType">operationType as type RequestOperationType</param>
        public FirewallAddressTemplatesResponseProcessorLedm(McoDeviceResponse mcoResponses, RequestOperationType operationType)
            : base(mcoResponses, operationType)
        {
        }
        #endregion

        /// <summary>
        /// <para>
        /// Method which processes the response of the MCO- Commands : FirewallAddressTemlates and provides the corresponding Dynamic MCO - Commands on a ResponseData
        /// Which is recieved from the device through the EWS/LEDM protocol
        /// </para>
        /// <param name="mcoName">MCO Name</param>
        /// </summary>
        /// <returns>True or False</returns>
        public override bool Process(string mcoName)
        {
            // Looked up by the name the pipeline passes in. When no entry matches, FirstOrDefault
            // yields a pair with null key and value, and the null check on Value further down
            // relies on this.
            KeyValuePair<Mco,McoResponseResult> responseMcoData = mcoResponse.McoResponses.FirstOrDefault(kvp => kvp.Key.Name.Equals(mcoName));
            // The helper entry is found by a fixed name, independent of mcoName. Whichever MCO is
            // being processed, a present helper entry takes the XML path first.
            KeyValuePair<Mco, McoResponseResult> dummyMcoData = mcoResponse.McoResponses.FirstOrDefault(kvp => kvp.Key.Name.Equals("FirewallAddressTemplatesDummy"));

            if (operationType == RequestOperationType.Set)
            {
                // The XML path returns early, so a call that finds the helper never runs the
                // failure checks on the named MCO below.
                if(dummyMcoData.Value!=null)
                {
                    // The helper MCO's own value carries the XML text, not its response result.
                    // XDocument.Parse throws on malformed text, and nothing in this method catches
                    // it.
                    string xmlString = dummyMcoData.Key.Value.ToString();
                    XDocument xmlDoc = XDocument.Parse(xmlString);
                    XNamespace ns = "http://www.hp.com/schemas/imaging/con/firewall/2011/01/05";
                    // Elements are matched only in this namespace; AddressTemplate elements in any
                    // other namespace are neither counted nor mapped.
                    int addressTemplates = xmlDoc.Descendants(ns + "AddressTemplate").Count();
                    
                    // New collection MCO whose xpath points at the custom rules node; it receives
                    // the rows built below.
                    Mco addressTemplateMco = FirewallHelperMethod.FrameMco("FirewallAddressTemplate", null, McoType.Complex, CapabilityValueType.McoCollectionSet, "ledm-xpath:FirewallRules:/fwdyn:Rules/fw:Custom", null);
                    // The row model comes from the DistributedEnterpriseInkMfp family definitions.
                    // Single throws unless exactly one MCO there has this name.
                    Mco baseMco = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("FirewallAddressTemplate"));
                    List<Mco> baseMcoValue = baseMco.Value as List<Mco>;
                    baseMco.Value = baseMcoValue;
                    // With no templates, the new MCO keeps the value FrameMco gave it, but it
                    // still replaces the helper in the response.
                    if (addressTemplates > 0)
                    {
                        // Holds one inner list per template, in document order. For example, two
                        // AddressTemplate elements produce two lists, each holding one copy of
                        // every model row.
                        List<List<Mco>> objList = new List<List<Mco>>();

                        // Take uses the count found above, so every matching element is visited.
                        IEnumerable<XElement> nodes = XDocument.Parse(xmlString).Descendants(ns + "AddressTemplate").Take(addressTemplates);
                        foreach (var noderow in nodes)
                        {
                            List<Mco> mcoList = new List<Mco>();
                            foreach (var baseRow in baseMcoValue)
                            {
                                // Each template fills copies of the model's rows. A row whose name
                                // matches a child element takes that element's text when the element
                                // exists.
                                Mco mcoRow = new Mco(baseRow) { Metadata = baseRow.Metadata };
                                // Rows whose names are not among the nine handled below are copied
                                // with the model's value unchanged.
                                if(mcoRow.Name.Equals("ID"))
                                {
                                    XElement id = noderow.Element(ns + "ID");
                                    if (id != null)
                                    {
                                        mcoRow.Value = id.Value;
                                    }
                                }
                                if (mcoRow.Name.Equals("Name"))
                                {
                                    XElement name = noderow.Element(ns + "Name");
                                    if (name != null)
                                    {
                                        mcoRow.Value = name.Value;
                                    }
                                }
                                if (mcoRow.Name.Equals("LocalAddressType"))
                                {
                                    XElement local = noderow.Element(ns + "LocalAddressType");
                                    if (local != null)
                                    {
                                        mcoRow.Value = local.Value;
                                    }
                                }
                                if (mcoRow.Name.Equals("LocalAddressStart"))
                                {
                                    XElement localStart = noderow.Element(ns + "LocalAddressStart");
                                    // Unlike the ID, Name and type fields, empty address start and
                                    // end values are not copied, so the row keeps the model's
                                    // value.
                                    if (localStart != null && localStart.Value != string.Empty)
                                    {
                                        mcoRow.Value = localStart.Value;
                                    }
                                }
                                if(mcoRow.Name.Equals("LocalAddressEnd"))
                                {
                                    XElement localEnd = noderow.Element(ns + "LocalAddressEnd");
                                    if (localEnd != null && localEnd.Value != string.Empty)
                                    {
                                        mcoRow.Value = localEnd.Value;
                                    }
                                }
                                if (mcoRow.Name.Equals("RemoteAddressType"))
                                {
                                    XElement remote = noderow.Element(ns + "RemoteAddressType");
                                    if (remote != null)
                                    {
                                        mcoRow.Value = remote.Value;
                                    }
                                }
                                if (mcoRow.Name.Equals("RemoteAddressStart"))
                                {
                                    XElement remoteStart = noderow.Element(ns + "RemoteAddressStart");
                                    if (remoteStart != null && remoteStart.Value != string.Empty)
                                    {
                                        mcoRow.Value = remoteStart.Value;
                                    }
                                }
                                if (mcoRow.Name.Equals("RemoteAddressEnd"))
                                {
                                    XElement remoteEnd = noderow.Element(ns + "RemoteAddressEnd");
                                    if (remoteEnd != null && remoteEnd.Value != string.Empty)
                                    {
                                        mcoRow.Value = remoteEnd.Value;
                                    }
                                }
                                if (mcoRow.Name.Equals("Type"))
                                {
                                    XElement type = noderow.Element(ns + "Type");
                                    if (type != null)
                                    {
                                        mcoRow.Value = type.Value;
                                    }
                                }
                                mcoList.Add(mcoRow);
                            }
                            objList.Add(mcoList);
                        }

                        // Assigned only when at least one template exists.
                        addressTemplateMco.Value = objList;
                    }
                    
                    // The helper's result is copied field by field, so the new entry reports the
                    // same outcome as the raw response.
                    mcoResponse.AddMcoResponse(addressTemplateMco, new McoResponseResult
                    {
                        ResultCode = dummyMcoData.Value.ResultCode,
                        ResultReason = dummyMcoData.Value.ResultReason,
                        ResultDetails = dummyMcoData.Value.ResultDetails
                    });
                    // Removed after the add, so the caller sees only the structured
                    // FirewallAddressTemplate entry.
                    mcoResponse.RemoveMcoResponse(dummyMcoData.Key);
                    return true;
                }

                // Reached only when no helper response exists. The three checks below are
                // independent, so one response can be rewritten by more than one of them.
                if (responseMcoData.Value != null)
                {
                    // With no details dictionary, failDetails is null and the BadRequest check
                    // below is skipped.
                    string failDetails = responseMcoData.Value.ResultDetails?["FailureDetails"];
                    // A parameter keyed Addresstemplate is taken as a sign that the name already
                    // exists on the device.
                    if (responseMcoData.Key.ParametersDictionary.Keys.Contains("Addresstemplate"))
                    {
                        responseMcoData.Value.ResultCode = McoResultCode.Failed;
                        responseMcoData.Value.ResultReason = McoResultReason.InvalidInput;
                        responseMcoData.Value.ResultDetails.Add("ResultReason", "The provided Name is already present on device");


                        PipelineLog.Debug(string.Format("DAT mcoresponse RequestOperation {0} mcoName= {1} mcoResultCode= {2} mcoResultReason = {3}",
                            RequestOperationType.Set, mcoName, responseMcoData.Value.ResultCode, responseMcoData.Value.ResultReason));
                    }
                    // A parameter keyed AddresstemplateID is taken as a sign that the limit of 14
                    // templates has been reached.
                    if (responseMcoData.Key.ParametersDictionary.Keys.Contains("AddresstemplateID"))
                    {
                        responseMcoData.Value.ResultCode = McoResultCode.Failed;
                        responseMcoData.Value.ResultReason = McoResultReason.InvalidInput;
                        responseMcoData.Value.ResultDetails.Add("ResultReason", "max length is 14, Cannot add more than 14 Addresstemplates.");

                        PipelineLog.Debug(string.Format("DAT mcoresponse RequestOperation {0} mcoName= {1} mcoResultCode= {2} mcoResultReason = {3}",
                            RequestOperationType.Set, mcoName, responseMcoData.Value.ResultCode, responseMcoData.Value.ResultReason));
                    }
                    // This is a substring match, so any failure text containing BadRequest counts.
                    // Unlike the two checks above, it adds no explanatory detail.
                    if(failDetails != null && failDetails.Contains("BadRequest"))
                    {
                        responseMcoData.Value.ResultCode = McoResultCode.Failed;
                        responseMcoData.Value.ResultReason = McoResultReason.InvalidInput;
                        PipelineLog.Debug(string.Format("DAT mcoresponse RequestOperation {0} mcoName= {1} mcoResultCode= {2} mcoResultReason = {3}",
                            RequestOperationType.Set, mcoName, responseMcoData.Value.ResultCode, responseMcoData.Value.ResultReason));
                    }
                }
            }
            // True is returned whatever was found, including for Get and every other operation.
            return true;
        }
    }
}
