/*
 * Sets the update URL for scan quickset shortcut Mcos. The Mco name picks a query string that asks
 * for single-job scan shortcuts with a given destination. That query string is appended to the CDM
 * shortcut URL, with its template part removed, and stored as updateUrlDynamic on both Get and
 * Set. On Set, it also turns each Href under JobTicketId into a full job-ticket path.
 */
namespace McoTranslation.CustomProcessors.CdmQuickset
{
    using MelteRo;
    using EapNetworkLib;
    using McoCommonLib.MCObjectModel;
    using McoTranslation.CustomProcessors.GetCdmUrl;
    using McoTranslation.Message;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;


    /// <summary>
    /// CDM Quickset RequestProcessor
    /// </summary>
    public class CdmQuicksetRequestProcessor : McoRequestProcessor
    {
        /// <summary>
        /// These query strings are appended after the base shortcut path, which has its trailing
        /// slashes removed.
        /// </summary>
        private readonly string scanToUsbUrl = "?type=singleJob&source=scan&destination=usb";
        private readonly string scanToCopyUrl = "?type=singleJob&source=scan&destination=print";
        private readonly string scanToEmailUrl = "?type=singleJob&source=scan&destination=email";
        private readonly string scanToNetworkFolderUrl = "?type=singleJob&source=scan&destination=networkFolder";
        private readonly string scanToSharePointUrl = "?type=singleJob&source=scan&destination=sharepoint";
        /// <summary>
        /// The key passed to GetCdmUrl to look up the shortcut endpoint.
        /// </summary>
        private readonly string ticketInfo = "shortcut.shortcut";

        /// <summary>
        /// Quickset RequestProcessor constructor
        /// </summary>
        /// <param name="mcoRequest">Mco Device Request</param>
        /// <param name="operationType">Operation Type</param>
        public CdmQuicksetRequestProcessor(McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base(mcoRequest, operationType)
        {
        }

        /// <summary>
        /// Mco switch statement that adds the QuicksetURL based on the Mco Name and get or set the QuicksetURL based on the
        /// operation type.
        /// </summary>
        /// <param name="mcoName">Mco Name</param>
        /// <returns>Bolean value return type as true</returns>
        public override bool Process(string mcoName)
        {
            var mcoValue = this.McoRequest.Mcos.FirstOrDefault(x => x.Name.Equals(mcoName));
            string quicksetUrl = string.Empty;
            Log.Debug("Entering into the quickset switch statement based on the shortcuts type");

                // Any name not listed here leaves quicksetUrl empty, so the bare base URL is
                // stored.
                switch (mcoName)
                {
                    case "ScanToUSBShortcuts":
                        quicksetUrl = this.scanToUsbUrl;
                        break;
                    case "ScanToCopyShortcuts":
                        quicksetUrl = this.scanToCopyUrl;
                        break;
                    case "ScanToNetworkFolderShortcuts":
                        quicksetUrl = this.scanToNetworkFolderUrl;
                        break;
                    case "ScanToSharePointShortcuts":
                        quicksetUrl = this.scanToSharePointUrl;
                        break;
                    case "ScanToEmailShortcuts":
                        quicksetUrl = this.scanToEmailUrl;
                        break;
                }

            // Keeps only the text before the first '{' and trims trailing slashes. For example,
            // "/x/shortcuts/{id}" becomes
            // "/x/shortcuts?type=singleJob&source=scan&destination=usb" for ScanToUSBShortcuts.
            var updateUrl = GetCdmUrlRequestProcessor.GetCdmUrl(this.mcoRequest, this.ticketInfo).ToString().Split('{')[0].TrimEnd('/') + quicksetUrl;
            mcoValue.AddParameter("updateUrlDynamic", updateUrl);
            if (this.operationType == RequestOperationType.Set)
            {
                // The value is a collection of submco lists. JobTicketId holds its own collection
                // of lists, which contains the Href entries.
                var val = mcoValue.Value as Collection<List<Mco>>;
                foreach (var submco in val)
                {
                    foreach (var submco1 in submco)
                    {
                        if (submco1.Name.Equals("JobTicketId"))
                        {
                            var val1 = submco1.Value as Collection<List<Mco>>;
                            foreach (var value in val1)
                            {
                                foreach (var value1 in value)
                                {
                                    if (value1.Name == "Href")
                                    {
                                        // Turns a bare ticket id into a job-ticket path; for
                                        // example, "42" becomes "/cdm/jobTicket/v1/tickets/42". A
                                        // null value leaves the path ending in a slash.
                                        value1.Value = "/cdm/jobTicket/v1/tickets/" + value1.Value?.ToString();
                                    }
                                }
                            }
                        }
                    }
                }
          }
            // Returns true in every case that gets this far; nothing in this method reports
            // failure.
            return true;
        }

        /// <summary>
        /// Logger for the Mco translation
        /// </summary>
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;
    }
}
