/*
 * Turns the device's firewall service template results into the FirewallServiceTemplate collection
 * Mco after a Set, and classifies failed Sets. When a FirewallServiceTemplatesDummy response is
 * present, its key's value is parsed as XML. Each ServiceTemplate element becomes a row of child
 * Mcos copied from the model FirewallServiceTemplate entry and filled from that element. The rows
 * are added as a new response carrying the dummy's result, and the dummy response is removed.
 * Otherwise the response named by mcoName is marked Failed with InvalidInput according to its
 * parameters or failure details. Get responses are left untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EapNetworkLib;
using McoTranslation.Utility;
using System.Xml.Linq;
using System.Xml.Schema;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoCommonLib;
using MelteRo;

namespace McoTranslation.CustomProcessors.Firewall
{
    public class FirewallServiceTemplatesResponseProcessorLedm : McoResponseProcessor
    {
        private static readonly IEapLogger PipelineLog = EapLog.PipelineLog;

        public FirewallServiceTemplatesResponseProcessorLedm(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            // Both lookups yield a default pair with a null Value when nothing matches, which is
            // what the checks below test.
            KeyValuePair<Mco, McoResponseResult> mcoResult = mcoResponse.McoResponses.FirstOrDefault(kvp => kvp.Key.Name.Equals(mcoName));
            KeyValuePair<Mco, McoResponseResult> dummyResult = mcoResponse.McoResponses.FirstOrDefault(kvp => kvp.Key.Name.Equals("FirewallServiceTemplatesDummy"));

            if (operationType == RequestOperationType.Set)
            {
                if (dummyResult.Value != null)
                {
                    // The dummy Mco carries the raw XML payload as its value; XDocument.Parse
                    // throws on malformed text, and nothing here catches it.
                    string payload = dummyResult.Key.Value.ToString();
                    var sTemplates = XDocument.Parse(payload);
                    XNamespace ns = "http://www.hp.com/schemas/imaging/con/firewall/2011/01/05";
                    // Elements are matched by local name in the firewall namespace, so
                    // ServiceTemplate elements in any other namespace are not counted.
                    int serviceTemplateCount = sTemplates.Descendants(ns + "ServiceTemplate").Count();
                    Mco fwServiceTemplateMcoCollection = FirewallHelperMethod.FrameMco("FirewallServiceTemplate", null, McoType.Complex, CapabilityValueType.McoCollectionSet, "ledm-xpath:FirewallServiceTemplates:/fwdyn:ServiceTemplates/fw:ServiceTemplate", null);
                    // The model entry for the DistributedEnterpriseInkMfp family supplies the
                    // child layout of every row; Single throws unless exactly one model Mco has
                    // this name.
                    Mco fwServiceTemplate = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("FirewallServiceTemplate"));
                    var fwServiceTemplateObj = fwServiceTemplate.Value as List<Mco>;
                    fwServiceTemplate.Value = fwServiceTemplateObj;

                    // With zero templates, the collection Mco keeps a null value but is still
                    // added to the response below.
                    if (serviceTemplateCount > 0)
                    {
                        List<List<Mco>> parentMco = new List<List<Mco>>();
                        // Take is given the count from the same query, so it keeps every element
                        // and one row is built per ServiceTemplate.
                        foreach (var serviceTemplate in sTemplates.Descendants(ns + "ServiceTemplate").Take(serviceTemplateCount))
                        {
                            var serviceTemplateObj = new List<Mco>();
                            // Each template fills copies of the model entry's child Mcos. An
                            // element missing from a template leaves that child with the model's
                            // value.
                            foreach (Mco modelMco in fwServiceTemplateObj)
                            {
                                // A new Mco is built from the model for each row and given the
                                // model's metadata. Assigning values to it therefore changes
                                // neither the model Mco nor the Mco objects of other rows.
                                Mco eachMco = new Mco(modelMco) { Metadata = modelMco.Metadata };
                                if (eachMco.Name.Equals("ID"))
                                {
                                    var id = serviceTemplate.Element(ns + "ID");
                                    if (id != null)
                                        eachMco.Value = id.Value;
                                }
                                if (eachMco.Name.Equals("Name"))
                                {
                                    var name = serviceTemplate.Element(ns + "Name");
                                    if (name != null)
                                        eachMco.Value = name.Value;
                                }
                                if (eachMco.Name.Equals("ServiceIdList"))
                                {
                                    var eachServiceIdList = serviceTemplate.Element(ns + "ServiceIdList");
                                    if (eachServiceIdList != null)
                                    {
                                        // Each ServiceID element becomes its own ServiceID Mco
                                        // holding the element text. For example, ServiceID
                                        // elements 3 and 7 give a two-entry list with values '3'
                                        // and '7', and an empty ServiceIdList gives an empty list.
                                        var serviceIdLst = eachServiceIdList.Elements(ns + "ServiceID");
                                        if (serviceIdLst != null)
                                        {
                                            List<Mco> lstsrvID = new List<Mco>();
                                            foreach (var srvID in serviceIdLst)
                                            {
                                                var serviceBlock = FirewallHelperMethod.FrameMco("ServiceID", null, McoType.Simple, CapabilityValueType.Integer, "ledm-xpath:FirewallServiceTemplates:/fwdyn:ServiceTemplates/fw:ServiceTemplate/ServiceIdList/ServiceID");
                                                if (serviceBlock != null)
                                                    serviceBlock.Value = srvID.Value;
                                                lstsrvID.Add(serviceBlock);
                                            }
                                            eachMco.Value = lstsrvID;
                                        }
                                    }
                                }
                                if (eachMco.Name.Equals("Type"))
                                {
                                    var type = serviceTemplate.Element(ns + "Type");
                                    if (type != null)
                                        eachMco.Value = type.Value;
                                }
                                serviceTemplateObj.Add(eachMco);
                            }
                            parentMco.Add(serviceTemplateObj);
                        }
                        fwServiceTemplateMcoCollection.Value = parentMco;
                    }
                    // The new collection reports the dummy's code, reason and details. Removing
                    // the dummy afterwards leaves only FirewallServiceTemplate for later steps,
                    // and the early return skips the failure checks below.
                    mcoResponse.AddMcoResponse(fwServiceTemplateMcoCollection, new McoResponseResult { ResultCode = dummyResult.Value.ResultCode, ResultReason = dummyResult.Value.ResultReason, ResultDetails = dummyResult.Value.ResultDetails });
                    mcoResponse.RemoveMcoResponse(dummyResult.Key);
                    return true;
                }

                else if (mcoResult.Value != null)
                {
                    string failureDetails = mcoResult.Value.ResultDetails?["FailureDetails"];
                    // The three checks are independent, so more than one can apply to the same
                    // result. A ServiceTemplate parameter on the Mco gives the duplicate-name
                    // reason.
                    if (mcoResult.Key.ParametersDictionary.Keys.Contains("ServiceTemplate"))
                    {
                        mcoResult.Value.ResultCode = McoResultCode.Failed;
                        mcoResult.Value.ResultReason = McoResultReason.InvalidInput;
                        mcoResult.Value.ResultDetails.Add("ResultReason", "The provided Name is already present on device");
                        PipelineLog.Debug(string.Format("DAT mcoresponse RequestOperation {0} mcoName= {1} mcoResultCode= {2} mcoResultReason = {3}",
                         RequestOperationType.Set, mcoName, mcoResult.Value.ResultCode, mcoResult.Value.ResultReason));
                    }
                    // A serviceTemplateID parameter on the Mco gives the reason about the
                    // ten-template limit.
                    if (mcoResult.Key.ParametersDictionary.Keys.Contains("serviceTemplateID"))
                    {
                        mcoResult.Value.ResultCode = McoResultCode.Failed;
                        mcoResult.Value.ResultReason = McoResultReason.InvalidInput;
                        mcoResult.Value.ResultDetails.Add("ResultReason", "max length is 10, Cannot add more than 10 ServicesTemplates.");
                        PipelineLog.Debug(string.Format("DAT mcoresponse RequestOperation {0} mcoName= {1} mcoResultCode= {2} mcoResultReason = {3}",
                         RequestOperationType.Set, mcoName, mcoResult.Value.ResultCode, mcoResult.Value.ResultReason));
                    }
                    // A BadRequest failure from the device is also mapped to Failed and
                    // InvalidInput, but without an added ResultReason detail.
                    if (failureDetails != null && failureDetails.Contains("BadRequest"))
                    {
                        mcoResult.Value.ResultCode = McoResultCode.Failed;
                        mcoResult.Value.ResultReason = McoResultReason.InvalidInput;
                        PipelineLog.Debug(string.Format("DAT mcoresponse RequestOperation {0} mcoName= {1} mcoResultCode= {2} mcoResultReason = {3}",
                        RequestOperationType.Set, mcoName, mcoResult.Value.ResultCode, mcoResult.Value.ResultReason));
                    }
                }
            }
            return true;
        }
    }
}
