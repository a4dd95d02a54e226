/*
 * Builds the per-ticket update URL for a CDM quickset MCO and stores it on the MCO as the
 * "updateUrlDynamic" parameter. For a Get, it marks the MCO's value type as McoSet. For a Set on
 * EditScanToEmail, it splits the MCO's sub-MCOs into those that stay with it and those that belong
 * to a separate EmailToList MCO. It then points that EmailToList MCO at the first contact link
 * read from the device's toList resource and adds it to the request.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using EapNetworkLib;
using MelteRo;
using IXVEVO.JamServices.Libraries.Wpp;

using log4net;
using System.IO.Compression;

using McoTranslation.Message;
using McoCommonLib.MCObjectModel;
using McoTranslation.Utility;
using Newtonsoft.Json.Linq;
using McoTranslation.CustomProcessors.GetCdmUrl;
using ValueType = McoCommonLib.MCObjectModel.ValueType;

namespace McoTranslation.CustomProcessors.EditCdmQuickSet
{
    public class EditCdmQuicksetRequestProcessor : McoRequestProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;
        /// <summary>
        /// Holds the dependency's attribute list while UseHttpPostAlways is removed; only Process
        /// fills it.
        /// </summary>
        List<McoAttribute> mcoAttributes = new List<McoAttribute>();

        public EditCdmQuicksetRequestProcessor(McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base(mcoRequest, operationType)
        {
        }
        public override bool Process(string mcoName)
        {
            Mco mco = McoRequest.Mcos.FirstOrDefault(x => x.Name.Equals(mcoName));
            Log.Debug("Entered the request processor EditCdmQuicksetRequestProcessor");

            // The jobTicketId parameter must be present, since the code calls ToString on the
            // matched entry's Value without checking it.
            string jobTicketId = mco.ParametersDictionary.FirstOrDefault(x => x.Key.Equals("jobTicketId")).Value.ToString();

            string urlToQuickSet = GetCdmUrlRequestProcessor.GetCdmUrl(mcoRequest, "jobTicket.ticketCreation");
            //Remove the parameters
            int pos = urlToQuickSet.IndexOf('?');
            // Only the path before any query string is kept. For example, "base/tickets?x=1" with
            // jobTicketId "42" becomes "base/tickets/42".
            if (pos >= 0)
            {
                urlToQuickSet = urlToQuickSet.Substring(0, pos);
            }
            string getUrl = urlToQuickSet + "/" + jobTicketId;
            mco.AddParameter("updateUrlDynamic", getUrl);


            // For Mco Get when we have updated values in delegation will populate them
            if (operationType == RequestOperationType.Get)
            {
                // A Get reports its value as a set of MCOs rather than a single value.
                mco.Metadata.Capabilities["ValueType"] = ValueType.McoSet;
            }
            //Adding the dependency Mco For EditSendToEmail
            if (operationType == RequestOperationType.Set && mcoName.Equals("EditScanToEmail"))
            {

                Log.Debug("Proceeding to include the dependency mco EmailToList as the CI is EditScanToEmail");
                // Single throws unless the CDM family has exactly one MCO named EmailToList.
                Mco dependency = McoHelper.GetMcos(MCFamily.Cdm).Single(m => m.Name.Equals("EmailToList"));
                GetCdmUrlRequestProcessor.GetCdmUrl(mcoRequest, "jobTicket.toList");
                #region Removing Dependency and poupulating in the Main mco

                // Creating a List which holds only  EmailToList related Mco's in the "Value" attribute in ScanToEmail
                Collection<List<Mco>> corpValue = mco?.Value as Collection<List<Mco>>;
                List<Mco> ListForScanToEmail = new List<Mco>();
                List<Mco> ListForEmailToList = new List<Mco>();
                // Each sub-MCO goes to exactly one of the two lists. EmailToList entries
                // contribute only their ContactDetails rows, and everything that is neither
                // EmailToList nor ToRecipientsEditable stays with ScanToEmail.
                corpValue.ToList().ForEach(submcos =>
                {
                    submcos.ToList().ForEach(submco =>
                    {
                        if (submco.Name.Equals("EmailToList"))
                        {
                            (submco.Value as List<Mco>).ToList().ForEach(value =>
                            {
                                if (value.Name.Equals("ContactDetails"))
                                {
                                    Collection<List<Mco>> corpValueEmailList = value.Value as Collection<List<Mco>>;
                                    // Only the first row of ContactDetails is kept, and it is
                                    // added alongside any ToRecipientsEditable entry.
                                    ListForEmailToList.AddRange(corpValueEmailList.FirstOrDefault() ?? new List<Mco>());
                                }
                            });
                        }
                        else
                        {
                            // The return only ends this lambda call, so the loop carries on with
                            // the next sub-MCO.
                            if (submco.Name.Equals("ToRecipientsEditable"))
                            {
                                //Do Not include it in ScanToEmail capabilities 
                                ListForEmailToList.Add(submco);
                                return;
                            }
                            ListForScanToEmail.Add(submco);
                        }
                    });
                });
                // The rows of the original value are merged into a single row, so the MCO's value
                // always ends up with exactly one row.
                corpValue = new Collection<List<Mco>> { ListForScanToEmail };

                mco.Value = corpValue;

                string jsonOp = GetCdmUrlRequestProcessor.GetValuesFromDevice(getUrl + "/toList", mcoRequest);
                var getJson = JObject.Parse(jsonOp);
                // This is null when the device reply has no first contact or link, and that null
                // becomes the dependency's update URL.
                var getHref = getJson.SelectToken("contactsDetails[0].links[0].href")?.ToString();

                dependency.Value = ListForEmailToList;
                dependency.AddParameter("updateUrlDynamic", getHref);

                mcoAttributes = dependency.McoAttributes.ToList();
                // ToList gives a new list, which then replaces the dependency's attributes without
                // UseHttpPostAlways.
                mcoAttributes.Remove(McoAttribute.UseHttpPostAlways);
                dependency.McoAttributes = mcoAttributes;

                // The dependency joins the same request, so it is handled along with the edited
                // MCO.
                mcoRequest.AddMco(dependency);
                #endregion

            }

             // Process returns true whenever it gets this far. Failures show up only as
             // exceptions.
             return true;
        }
    }



}
