/*
 * Fills in the job-ticket URLs for scan quickset Mcos in a device request. On Get, it builds the
 * update URL from the CDM ticket-creation address and the jobTicketId parameter already on the
 * Mco, then marks the Mco as a set. On Set, it picks a fixed JSON ticket template by Mco name and
 * posts it to the device through GetTicketId. It then builds the update URL from the returned
 * ticketId. For ScanToEmail it also moves the recipient data into a separate EmailToList Mco, adds
 * that Mco to the same request, and gives it its own toList URL under the new ticket.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;


namespace McoTranslation.CustomProcessors.CdmQuickset
{
    using MelteRo;
    using McoCommonLib.MCObjectModel;
    using McoTranslation.CustomProcessors.GetCdmUrl;
    using McoTranslation.Message;
    using McoTranslation.Utility;
    using System;
    using System.Collections.Generic;
    using EapNetworkLib;

    /// <summary>
    /// CDM JobTicket RequestProcessor
    /// </summary>
    public class CdmQuicksetJobTicketRequestProcessor : McoRequestProcessor
    {
        /// <summary>
        /// Each template names scan as its source and exactly one destination. The copy template
        /// carries no pipelineOptions. The chosen string is posted unchanged as the body of the
        /// ticket-creation request.
        /// </summary>
        private readonly string scanToUsbJson = "{\"src\":{\"scan\": {}},\"pipelineOptions\":{\"imageModifications\":{},\"sendFileAttributes\":{}},\"dest\":{\"usb\":{}}}";
        private readonly string scanToCopyJson = "{\"src\":{\"scan\": {}},\"dest\":{\"print\":{}}}";
        private readonly string scanToEmailJson = "{\"src\":{\"scan\": {}},\"pipelineOptions\":{\"imageModifications\":{},\"sendFileAttributes\":{}},\"dest\":{\"email\":{}}}";
        private readonly string scanToNetworkFolderJson = "{\"src\":{\"scan\": {}},\"pipelineOptions\":{\"imageModifications\":{},\"sendFileAttributes\":{}},\"dest\":{\"folder\":{}}}";
        private readonly string scanToSharePointJson = "{\"src\":{\"scan\": {}},\"pipelineOptions\":{\"imageModifications\":{},\"sendFileAttributes\":{}},\"dest\":{\"sharePoint\":{}}}";
   

        /// <summary>
        /// JobTicket RequestProcessor constructor
        /// </summary>
        /// <param name="mcoRequest">Mco Device Request</param>
        /// <param name="operationType">Operation Type</param>
        public CdmQuicksetJobTicketRequestProcessor(McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base(mcoRequest, operationType)
        {
        }

        /// <summary>
        /// Process Method called for all Mco requests during the Get or Set. This method adds UpdateUrlDynamic for
        /// JobTicket Mco and its submcos. 
        /// </summary>
        /// <param name="mcoName">Name of the Mco </param>
        public override bool Process(string mcoName)
        {

            Log.Debug("Entered the request processor CdmQuicksetJobTicketRequestProcessor");
            // Takes the first Mco in the request whose name matches mcoName exactly.
            var mcoValue = this.McoRequest.Mcos.FirstOrDefault(x => x.Name.Equals(mcoName));
            var updateUrl = GetCdmUrlRequestProcessor.GetCdmUrl(this.mcoRequest, "jobTicket.ticketCreation");
            // The query string is cut off, so the ticket POST and the per-ticket URLs use the bare
            // path. For example, a URL ending in "tickets?a=b" becomes "tickets", which gives
            // "tickets/42" for ticket 42.
            int temp_val = updateUrl.IndexOf('?');
            //Remove ? from the updateURL
            if (temp_val >= 0)
            {
                updateUrl = updateUrl.Substring(0, temp_val);
            }

            if ((this.operationType == RequestOperationType.Get))
            {
                // Reads the ticket id from the Mco's own jobTicketId parameter. Get never creates
                // a ticket.
                var ticketId = mcoValue.ParametersDictionary.FirstOrDefault(x => x.Key.Equals("jobTicketId")).Value?.ToString();
                var updateHref = updateUrl + "/" + ticketId;
                mcoValue.AddParameter("updateUrlDynamic", updateHref);
                mcoValue.Metadata.Capabilities["ValueType"] = McoCommonLib.MCObjectModel.ValueType.McoSet;
            }
                // This is a separate check, not an else branch, but only one branch runs because
                // operationType holds a single value.
                if (this.operationType == RequestOperationType.Set)
                {
                   string ticket = string.Empty;
                   // Any name not listed here leaves ticket empty, and that empty body is still
                   // posted to the device.
                   switch (mcoName)
                   {
                    case "ScanToUSB":
                        ticket = this.scanToUsbJson;
                        break;
                    case "ScanToCopy":
                        ticket = this.scanToCopyJson;
                        break;
                    case "ScanToNetworkFolder":
                        ticket = this.scanToNetworkFolderJson;
                        break;
                    case "ScanToSharePoint":
                        ticket = this.scanToSharePointJson;
                        break;
                    case "ScanToEmail":
                        ticket = this.scanToEmailJson;
                        break;
                }

                // On Set a new ticket is created on the device for every call; if creation fails
                // the request is reported as not processed.
                string ticketId = GetTicketId(ticket, updateUrl, this.mcoRequest);
                if (string.IsNullOrEmpty(ticketId))
                {
                    Log.Debug("Ticket creation failed in CdmQuicksetJobTicketRequestProcessor");
                    return false;
                }
                var updateHref = updateUrl + "/" + ticketId;
                mcoValue.AddParameter("updateUrlDynamic", updateHref);

                // Only ScanToEmail has a dependent Mco whose data must be split out and sent to
                // its own URL.
                if (mcoName.Equals("ScanToEmail"))
                {
                    Log.Debug("Proceeding to include the dependency mco EmailToList as the CI is ScanToEmail");
                    // Single throws unless the CDM family has exactly one Mco named EmailToList.
                    var emailToListMco = McoHelper.GetMcos(MCFamily.Cdm).Single(m => m.Name.Equals("EmailToList"));

                    var updateEmailUrl = GetCdmUrlRequestProcessor.GetCdmUrl(this.mcoRequest, "jobTicket.toList");

                    var val = mcoValue?.Value as Collection<List<Mco>>;
                    var ListForScanToEmail = new List<Mco>();
                    var ListForEmailToList = new List<Mco>();
                    // Routes every submco in every list. Contact details inside EmailToList are
                    // flattened into the recipient list. ToRecipientsEditable is kept whole in
                    // that list. Anything else stays with ScanToEmail.
                    val.ToList().ForEach(submcos => submcos.ToList().ForEach(submco =>
                    {
                        if (submco.Name.Equals("EmailToList"))
                        {
                            (submco.Value as List<Mco>).ToList().ForEach(value =>
                            {
                                if (value.Name.Equals("ContactDetails"))
                                {
                                    // Only the first list of the ContactDetails collection is
                                    // used. An empty collection adds nothing.
                                    var value1 = value.Value as Collection<List<Mco>>;
                                    // The contact details are appended to the list, so
                                    // ToRecipientsEditable entries added before the EmailToList
                                    // entry are kept.
                                    ListForEmailToList.AddRange(value1.FirstOrDefault() ?? new List<Mco>());
                                }
                            });
                        }
                        else if (submco.Name.Equals("ToRecipientsEditable"))
                        {
                            ListForEmailToList.Add(submco);
                        }
                        else
                        {
                            ListForScanToEmail.Add(submco);
                        }
                    }));
                    // Replaces the original value with one list of the remaining submcos, so the
                    // recipient data is no longer sent with ScanToEmail.
                    val = new Collection<List<Mco>> { ListForScanToEmail };
                    mcoValue.Value = val;
                    emailToListMco.Value = ListForEmailToList;
                    // For ticket 42, ".../42" becomes ".../42/toList".
                    var updateEmailToListUrlDynamic = updateHref + "/toList";
                    emailToListMco.AddParameter("updateUrlDynamic", updateEmailToListUrlDynamic);

                    mcoRequest.AddMco(emailToListMco);
                }
            }

            return true;
        }

       /// <summary>
       /// Posts the ticket JSON to the device at url, parses the response and returns its ticketId.
       /// Any exception, including a response without ticketId, gives null, and Process treats null
       /// as a failed Set.
       /// </summary>
       private string GetTicketId(string ticket, string url, McoDeviceRequest mcoRequest)
        {
            if (mcoRequest.PcConnectedAccess != null)
            {
                // With PC-connected access, the path is prefixed with "/" and LedmPrefixUUID. For
                // example, prefix "abc" and url "/cdm/x" give "/abc/cdm/x".
                url = string.Format("/{0}" + url, mcoRequest.PcConnectedAccess.LedmPrefixUUID);
            }

            XmlRestManager restManager = new XmlRestManager(null);
            var setting = new XmlRestSetting(url, ".");
            if (mcoRequest.PcConnectedAccess != null)
            {
                // A positive proxy port is copied into setting.Port and stored back unchanged.
                // Otherwise the stored port becomes 0 and setting.Port is left as created.
                mcoRequest.PcConnectedAccess.LedmProxyPort = mcoRequest
                    .PcConnectedAccess.LedmProxyPort > 0 ? setting.Port = mcoRequest.PcConnectedAccess.LedmProxyPort : 0;
            }

            setting.DeviceCredentials = mcoRequest.DeviceCredentials.NetworkLibraryCredentials;
            DeviceAddress deviceAddress = new DeviceAddress { HostAddress = mcoRequest.DeviceAddress };

            try
            {
                var data =
                    restManager.SetRawData(deviceAddress, setting, ticket);

                var responseObject =
                    restManager.ParsePCConnectedDeviceResponse(data.Content);

                JToken responseToken = JObject.Parse(responseObject);
                // If the response has no ticketId, SelectToken yields null and ToString throws;
                // the catch below then returns null.
                return responseToken.SelectToken("ticketId").ToString();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Logger for the Mco translation
        /// </summary>
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;
    }
}
