/*
 * For a Set response, this rebuilds a FirewallServices item from the XML held by the
 * FirewallServicesDummy response. It puts that item in place of the dummy, carrying over the
 * dummy's result code, reason and details. Each fw:Service element becomes a list of copies of the
 * family model's FirewallServices fields, filled from that element's children. When there is no
 * dummy response but the response named by mcoName exists, it is marked Failed with InvalidInput
 * for a services or servicesID parameter, or for failure details that mention BadRequest. Every
 * path that completes returns true.
 */
using McoCommonLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using EapNetworkLib;


namespace McoTranslation.CustomProcessors.Firewall
{
    public class FirewallServicesMcoResponseProcessorLedm : McoResponseProcessor
    {
        /// <summary>
        /// This is a shared static logger, used only to record the failure results set below.
        /// </summary>
        private static readonly IEapLogger PipelineLog = EapLog.PipelineLog;

        #region Constructors

        public FirewallServicesMcoResponseProcessorLedm(McoDeviceResponse mcoResponse, MelteRo.RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        #endregion

        #region McoResponseProcessorMethods

        public override bool Process(string mcoName)
        {
            // If no response matches, FirstOrDefault returns a default KeyValuePair, whose Key and
            // Value are both null. The null checks below rely on this.
            KeyValuePair<Mco, McoResponseResult> dummyMcoResponse = mcoResponse.McoResponses.FirstOrDefault(kvp => kvp.Key.Name.Equals(mcoName));
            KeyValuePair<Mco, McoResponseResult> mcoRes = mcoResponse.McoResponses.FirstOrDefault(kvp => kvp.Key.Name.Equals("FirewallServicesDummy"));

            if (operationType == MelteRo.RequestOperationType.Set)
            {
                // This tests whether a FirewallServicesDummy response was found at all.
                if (mcoRes.Value != null)
                {
                    string value = mcoRes.Key.Value.ToString();
                    // The dummy's Value is parsed as XML, and Service elements in the fw namespace
                    // are then counted at any depth.
                    XDocument doc = XDocument.Parse(value);

                    XNamespace ledmWsNameSpaces = "http://www.hp.com/schemas/imaging/con/firewall/2011/01/05";
                    int servicesCount = doc.Descendants(ledmWsNameSpaces + "Service").Count();

                    // The new item's value is set below only when at least one Service element
                    // exists. With none, it is added to the response exactly as framed here.
                    Mco mco = FirewallHelperMethod.FrameMco("FirewallServices", null, McoCommonLib.MCObjectModel.McoType.Complex, CapabilityValueType.McoCollectionSet, "ledm-xpath:FirewallServices:/fwdyn:Services/fw:Service", null);

                    
                    // The Value of the family model's FirewallServices item is used as the list of
                    // field templates. Single throws unless exactly one such item exists.
                    List<Mco> mcofwService = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("FirewallServices")).Value as List<Mco>;
                    
                    if (servicesCount > 0)
                    {
                        List<List<Mco>> customRules = new List<List<Mco>>();

                        // The text is parsed again. Take(servicesCount) keeps every element,
                        // because the count came from the same query.
                        foreach (XElement cusRules in XDocument.Parse(value).Descendants(ledmWsNameSpaces + "Service").Take(servicesCount))
                        {
                            List<Mco> mcoCustomRules = new List<Mco>();
                            {
                                // Only template fields appear in a rule list, and XML children
                                // with no matching template name are dropped. A missing element
                                // leaves that field with the template's value.
                                foreach (Mco modelMco in mcofwService)
                                {
                                    // Each rule fills its own copy, so the rules and the family
                                    // model do not share one set of field values.
                                    Mco mCustomRules = new Mco(modelMco) { Metadata = modelMco.Metadata };
                                    // Values are taken as element text, so every field read back
                                    // is a string. For example, fw:LocalPortStart with text 80
                                    // gives "80", not a number.
                                    if (mCustomRules.Name.Equals("ID"))
                                    {
                                        XElement Id = cusRules.Element(ledmWsNameSpaces + "ID");

                                        if (Id != null)
                                        {
                                            mCustomRules.Value = Id.Value;
                                        }
                                    }

                                    if (mCustomRules.Name.Equals("Name"))
                                    {
                                        XElement Name = cusRules.Element(ledmWsNameSpaces + "Name");
                                        if (Name != null)
                                        {
                                            mCustomRules.Value = Name.Value;
                                        }
                                    }

                                    if (mCustomRules.Name.Equals("TransportType"))
                                    {
                                        XElement TransportType = cusRules.Element(ledmWsNameSpaces + "TransportType");
                                        if (TransportType != null)
                                        {
                                            mCustomRules.Value = TransportType.Value;
                                        }
                                    }

                                    if (mCustomRules.Name.Equals("Type"))
                                    {
                                        XElement Type = cusRules.Element(ledmWsNameSpaces + "Type");
                                        if (Type != null)
                                        {
                                            mCustomRules.Value = Type.Value;
                                        }
                                    }

                                    if (mCustomRules.Name.Equals("LocalPortType"))
                                    {
                                        XElement LocalPortType = cusRules.Element(ledmWsNameSpaces + "LocalPortType");
                                        if (LocalPortType != null)
                                        {
                                            mCustomRules.Value = LocalPortType.Value;
                                        }
                                    }

                                    if (mCustomRules.Name.Equals("LocalPortStart"))
                                    {
                                        XElement LocalPortStart = cusRules.Element(ledmWsNameSpaces + "LocalPortStart");
                                        if (LocalPortStart != null)
                                        {
                                            mCustomRules.Value = LocalPortStart.Value;
                                        }
                                    }

                                    if (mCustomRules.Name.Equals("LocalPortEnd"))
                                    {
                                        XElement LocalPortEnd = cusRules.Element(ledmWsNameSpaces + "LocalPortEnd");
                                        if (LocalPortEnd != null)
                                        {
                                            mCustomRules.Value = LocalPortEnd.Value;
                                        }
                                    }

                                    if (mCustomRules.Name.Equals("RemotePortType"))
                                    {
                                        XElement RemotePortType = cusRules.Element(ledmWsNameSpaces + "RemotePortType");
                                        if (RemotePortType != null)
                                        {
                                            mCustomRules.Value = RemotePortType.Value;
                                        }
                                    }

                                    if (mCustomRules.Name.Equals("RemotePortStart"))
                                    {
                                        XElement RemotePortStart = cusRules.Element(ledmWsNameSpaces + "RemotePortStart");
                                        if (RemotePortStart != null)
                                        {
                                            mCustomRules.Value = RemotePortStart.Value;
                                        }
                                    }

                                    if (mCustomRules.Name.Equals("RemotePortEnd"))
                                    {
                                        XElement RemotePortEnd = cusRules.Element(ledmWsNameSpaces + "RemotePortEnd");
                                        if (RemotePortEnd != null)
                                        {
                                            mCustomRules.Value = RemotePortEnd.Value;
                                        }
                                    }

                                    if (mCustomRules.Name.Equals("ConfiguredBy"))
                                    {
                                        XElement ConfiguredBy = cusRules.Element(ledmWsNameSpaces + "ConfiguredBy");
                                        if (ConfiguredBy != null)
                                        {
                                            mCustomRules.Value = ConfiguredBy.Value;
                                        }
                                    }

                                    mcoCustomRules.Add(mCustomRules);
                                }
                            }
                            // The rule lists are added in document order. Each list keeps the
                            // template's field order, not the order of the XML children.
                            customRules.Add(mcoCustomRules);

                        }

                        // The rules are stored as a List<List<Mco>>, not the Collection<List<Mco>>
                        // the request processors read.
                        mco.Value = customRules;
                    }

                    // Add this services Mco to response
                    mcoResponse.AddMcoResponse(mco, new McoResponseResult { ResultCode = mcoRes.Value.ResultCode, ResultReason = mcoRes.Value.ResultReason, ResultDetails = mcoRes.Value.ResultDetails });

                    // The dummy is removed only after the new item has been added, so the response
                    // ends up holding FirewallServices and no longer holds the dummy.
                    mcoResponse.RemoveMcoResponse(mcoRes.Key);
                    return true;
                }
                else if (dummyMcoResponse.Value != null)
                {
                    // The message is null when ResultDetails is null or when the FailureDetails
                    // entry is not a string.
                    string message= dummyMcoResponse.Value.ResultDetails?["FailureDetails"] as string;
                    // The three checks are independent, so more than one can apply. Each check
                    // sets the same code and reason.
                    if (dummyMcoResponse.Key.ParametersDictionary.Keys.Contains("services"))
                    {
                        dummyMcoResponse.Value.ResultCode = McoResultCode.Failed;
                        dummyMcoResponse.Value.ResultReason = McoResultReason.InvalidInput;
                        dummyMcoResponse.Value.ResultDetails.Add("ResultReason", "The provided Name is already present on device");
                        PipelineLog.Debug(string.Format("DAT mcoresponse RequestOperation {0} mcoName= {1} mcoResultCode= {2} mcoResultReason = {3}", operationType, mcoName, dummyMcoResponse.Value.ResultCode, dummyMcoResponse.Value.ResultReason));
                    }
                    // This parameter key marks a request whose device already reported 40
                    // services. The result gets an InvalidInput failure with a text reason.
                    if (dummyMcoResponse.Key.ParametersDictionary.Keys.Contains("servicesID"))
                    {
                        dummyMcoResponse.Value.ResultCode = McoResultCode.Failed;
                        dummyMcoResponse.Value.ResultReason = McoResultReason.InvalidInput;
                        dummyMcoResponse.Value.ResultDetails.Add("ResultReason", "max length is 40, Cannot add more than 40 services.");
                        PipelineLog.Debug(string.Format("DAT mcoresponse RequestOperation {0} mcoName= {1} mcoResultCode= {2} mcoResultReason = {3}", operationType, mcoName, dummyMcoResponse.Value.ResultCode, dummyMcoResponse.Value.ResultReason));
                    }
                    // A failure detail that contains BadRequest sets Failed and InvalidInput but
                    // adds no ResultReason text.
                    if(message!=null && message.Contains("BadRequest")){
                        dummyMcoResponse.Value.ResultCode = McoResultCode.Failed;
                        dummyMcoResponse.Value.ResultReason = McoResultReason.InvalidInput;
                        PipelineLog.Debug(string.Format("DAT mcoresponse RequestOperation {0} mcoName= {1} mcoResultCode= {2} mcoResultReason = {3}", operationType, mcoName, dummyMcoResponse.Value.ResultCode, dummyMcoResponse.Value.ResultReason));
                    }

                }
            }
            return true;
        }
        #endregion
    }
}
