/*
 * Prepares edit-quick-set-shortcut requests for a CDM device by building an updateUrlDynamic
 * parameter from the device's shortcut URL and the request's resourceURI parameter. For Get, a
 * query string chosen by the MCO name is added to that URL to select shortcuts by scan
 * destination. For Set, ResourceURI children in the MCO's collection that are empty or differ from
 * the resourceURI parameter are overwritten with it. The URL base comes from
 * GetCdmUrlRequestProcessor.GetCdmUrl, called with the shortcut ticket key.
 */
using MelteRo;
using McoCommonLib.MCObjectModel;
using McoTranslation.CustomProcessors.GetCdmUrl;
using McoTranslation.Message;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Net.Http;

namespace McoTranslation.CustomProcessors.EditCdmQuickSet
{
    public class EditQuickSetShortCutRequestProcessorCdm : McoRequestProcessor
    {
        /// <summary>
        /// Query strings appended on Get to select single-job scan shortcuts by destination; the
        /// switch below picks one of them per call.
        /// </summary>
        private readonly string scanToUsbUrl = "?type=singleJob&source=scan&destination=usb";
        private readonly string scanToCopyUrl = "?type=singleJob&source=scan&destination=copy";
        private readonly string scanToEmailUrl = "?type=singleJob&source=scan&destination=email";
        private readonly string scanToNetworkFolderUrl = "?type=singleJob&source=scan&destination=networkFolder";
        private readonly string scanToSharePointUrl = "?type=singleJob&source=scan&destination=sharePoint";
        private readonly string ticketInfo = "shortcut.shortcut";
        public EditQuickSetShortCutRequestProcessorCdm(McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base(mcoRequest, operationType)
        {

        }

        public override bool Process(string mcoName)
        {
            var mco = McoRequest.Mcos.FirstOrDefault(x => x.Name.Equals(mcoName));
            string resourceUriValue = mco.ParametersDictionary.FirstOrDefault(x => x.Key.Equals("resourceURI")).Value?.ToString();
            
            var content=GetCdmUrlRequestProcessor.GetCdmUrl(mcoRequest, ticketInfo);
            // Keeps only the text before the first '{', so a templated URL such as
            // "a/shortcuts/{id}" becomes "a/shortcuts/" before the resourceURI is appended.
            int index = content.IndexOf('{');
            if (index >= 0)
            {
                content = content.Substring(0, index);
            }

            string newValue = content + resourceUriValue;
            if(resourceUriValue!=null)
            mco.AddParameter("updateUrlDynamic", newValue);
           

            if (operationType == RequestOperationType.Get)
            {
                string destinationUrl = string.Empty;
                switch (mcoName)
                {
                    case "EditScanToCopyShortcuts":
                        destinationUrl = scanToCopyUrl;
                        break;
                    case "EditScanToNetworkFolderShortcuts":
                        destinationUrl = scanToNetworkFolderUrl;
                        break;
                    case "EditScanToSharePointShortcuts":
                        destinationUrl = scanToSharePointUrl;
                        break;
                    case "EditScanToEmailShortcuts":
                        destinationUrl = scanToEmailUrl;
                        break;
                    case "EditScanToUSBShortcuts":
                        destinationUrl = scanToUsbUrl;
                        break;
                    default:
                        break;
                }
                // Trailing slashes are trimmed before the query string is added, so "a/shortcuts/"
                // with the copy string gives
                // "a/shortcuts?type=singleJob&source=scan&destination=copy". An unmatched name
                // leaves only the trimmed URL, and unlike the earlier call this runs even when
                // resourceURI is null.
                newValue = newValue.TrimEnd('/') + destinationUrl;
                mco.AddParameter("updateUrlDynamic", newValue);
            }




            if (operationType == RequestOperationType.Set)
            {
                var valueCollection = mco.Value as Collection<List<Mco>>;
                foreach (var mcoList in valueCollection)
                {
                    foreach (var mcoInstance in mcoList)
                    {
                        if (mcoInstance.Name.Equals("ResourceURI"))
                        {
                            // The break leaves only the inner loop, so in each list at most the
                            // first ResourceURI needing a change is rewritten.
                            if (mcoInstance.Value.Equals("") || !mcoInstance.Value.Equals(resourceUriValue))
                            {
                                mcoInstance.Value = resourceUriValue;
                                break;
                            }
                        }
                    }
                }
            }

            return true;
        }
    }
}
