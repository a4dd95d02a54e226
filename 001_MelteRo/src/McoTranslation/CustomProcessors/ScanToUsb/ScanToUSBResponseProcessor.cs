/*
 * Fills each entry of the ScanToUSB Mco in a Get response from XML held in the
 * ScanToUsbResourceURI Mco. Process splits the URI value on '|' and hands segment i, parsed by
 * xmlParse, to list i of the ScanToUSB collection. xmlParse reads scan and attachment settings by
 * XPath and translates known device keywords into display text. AssignValuesAllImpressions and
 * UpdateImpressionsCounter then update or create the matching Mcos in that list. The URI Mco, when
 * found, is removed from the response at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Xml.Linq;
using System.Xml.XPath;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using MelteRo;
using EapNetworkLib;

namespace McoTranslation.CustomProcessors.ScanToUsb
{
    public class ScanToUSBResponseProcessor : McoResponseProcessor
    {
        /// <summary>
        /// Used here only by xmlParse to log failures.
        /// </summary>
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;
        public ScanToUSBResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        { }
        /// <summary>
        /// Only Get is handled, and the result is true in every case, so callers cannot detect a
        /// parse problem from the return value.
        /// </summary>
        public override bool Process(string mcoName)
        {
            List<string> identifyingResourcesList = new List<string>();
            if (operationType == RequestOperationType.Get)
            {
                // Note the differing case: the main Mco is "ScanToUSB", while the URI Mco is
                // "ScanToUsbResourceURI", the name ScanToUSBRequestProcessor adds.
                Mco scanToUSBMco = mcoResponse.McoResponses.Keys.FirstOrDefault(mco => mco.Name == "ScanToUSB");
                Mco scanToUSBResourceURIMco = mcoResponse.McoResponses.Keys.FirstOrDefault(mco => mco.Name == "ScanToUsbResourceURI");
                // A missing URI Mco and a URI Mco with no value are treated alike: the ScanToUSB
                // Mco is reported as Success with reason ValueNotPresent.
                if (scanToUSBResourceURIMco != null && scanToUSBResourceURIMco.Value != null)
                {
                    // Each element of the collection is one destination's Mco list; a value of
                    // another type makes the as-cast null.
                    var Collection = scanToUSBMco.Value as System.Collections.ObjectModel.Collection<List<Mco>>;
                    var resourceurivalue = scanToUSBResourceURIMco.Value.ToString();
                    if (resourceurivalue != null)
                    {
                        // One XML document per segment. For example, "<x/>|<y/>" yields two
                        // segments, for lists 0 and 1.
                        identifyingResourcesList = resourceurivalue.Split('|').ToList();
                        // Position decides the pairing. Extra segments beyond the number of lists
                        // are skipped, and lists beyond the number of segments keep their current
                        // Mcos.
                        for (int index = 0; index < Collection.Count; index++)
                        {
                            if (index < identifyingResourcesList.Count)
                            {
                                // A segment that fails to parse contributes an empty or partial
                                // dictionary, which affects only its own list.
                                AssignValuesAllImpressions(Collection[index], "ScanToUSB", xmlParse(identifyingResourcesList[index]));
                            }
                        }
                    }
                }
                else
                {
                    mcoResponse.UpdateMcoResponse(scanToUSBMco, new McoResponseResult { ResultCode = McoResultCode.Success, ResultReason = McoResultReason.ValueNotPresent });
                }
                // Removal is guarded because the URI Mco may be absent; when present, it is
                // dropped whether or not it held a value.
                if (scanToUSBResourceURIMco != null)
                {
                    mcoResponse.RemoveMcoResponse(scanToUSBResourceURIMco);
                }
            }
            return true;
        }
        /// <summary>
        /// Turns one XML segment into a setting-name to value dictionary. It covers only
        /// ScanSettings and AttachmentSettings values, with no destination or authentication
        /// fields. Settings without a matching element are omitted, and any exception is logged,
        /// leaving the entries gathered up to that point.
        /// </summary>
        public Dictionary<string, string> xmlParse(string xml)
        {
            var dictXMLValues = new Dictionary<string, string>();

            // XPaths use local-name() so namespaces are ignored. ScanSettings children are matched
            // at any depth, but AttachmentSettings values must be immediate children. The unique
            // keys guarantee the Add below never meets a duplicate.
            var xpathParams = new Dictionary<string, string>
            {
                { "Darkness",                           "//*[local-name()='ScanSettings']//*[local-name()='Exposure']"}, //1
                { "OriginalContentOrientation",         "//*[local-name()='ScanSettings']//*[local-name()='OriginalContentOrientation']"}, //2
                { "ScanMediaSize",                      "//*[local-name()='ScanSettings']//*[local-name()='ScanMediaSize']"},
                { "ScanPlexMode",                       "//*[local-name()='ScanSettings']//*[local-name()='ScanPlexMode']"}, //3
                { "DSAttachmentSize",                   "//*[local-name()='AttachmentSettings']/*[local-name()='DSAttachmentSize']"}, //6
                { "DSColorPreference",                  "//*[local-name()='AttachmentSettings']/*[local-name()='DSColorPreference']"}, //4
                { "DSFileType",                         "//*[local-name()='AttachmentSettings']/*[local-name()='DSFileType']"},//5
                { "DSImageResolution",                  "//*[local-name()='AttachmentSettings']/*[local-name()='DSImageResolution']"},//7
                { "FileName",                           "//*[local-name()='AttachmentSettings']/*[local-name()='FileName']"},//8
                { "EncryptAttachment",                  "//*[local-name()='AttachmentSettings']/*[local-name()='EncryptAttachment']"},//9
                { "CompressAttachment",                 "//*[local-name()='AttachmentSettings']/*[local-name()='CompressAttachment']"},//10
                { "ColorGrayscaleTiffCompression",      "//*[local-name()='AttachmentSettings']/*[local-name()='ColorGrayscaleTiffCompression']"},//11
                { "MonochromeTiffCompression",          "//*[local-name()='AttachmentSettings']/*[local-name()='MonochromeTiffCompression']"},//12
                { "FileNameIsEditable",                 "//*[local-name()='AttachmentSettings']/*[local-name()='FileNameIsEditable']"},//13
                { "FileNamePrefix",                     "//*[local-name()='AttachmentSettings']/*[local-name()='FileNamePrefix']"},//14
                { "FileNameSuffix",                     "//*[local-name()='AttachmentSettings']/*[local-name()='FileNameSuffix']"},//15
                { "DSFileTypeIsEditable",               "//*[local-name()='AttachmentSettings']/*[local-name()='DSFileTypeIsEditable']"},//16
            };

            // Lookup from device keyword to display text, compared case-sensitively against the
            // whole element text. Order is irrelevant, since only ContainsKey and an equality scan
            // are used. For example, "300dpi" becomes "300 dpi", and "Duplex" becomes "2-Sided
            // Original".
            var parsingDictionary = new Dictionary<string, string>
            {
                { "monochrome", "Black"},
                { "grayscale", "Black/Gray"},
                { "color", "Color"},
                { "any", "Automatic"},
                { "a4", "A4 (210x297 mm)"},
                { "letter", "Letter (8.5x11)"},
                { "legal", "Legal (8.5x14)"},
                { "na_executive_7.25x10.5in", "Executive (7.25x10.5)"},
                { "na_invoice_5.5x8.5in", "Statement (5.5x8.5)"},
                { "na_legal_8.5x13in", "Oficio (8.5x13)"},
                { "na_legal_216x340mm", "Oficio (216x340 mm)"},
                { "iso_a3_297x420mm", "A3 (297x420 mm)"},
                { "iso_a5_148x210mm", "A5 (148x210 mm)"},
                { "iso_a6_105x148mm", "A6 (105x148.5 mm)"},
                { "jis_b5_182x257mm", "B5 (182x257 mm)"},
                { "jis_b6_128x182mm", "B6 (128x182 mm)"},
                { "om_photo_89x127mm", "L (89x127 mm)"},
                { "na_index-5x7_5x7in", "5x7"},
                { "na_index-5x8_5x8in", "5x8"},
                { "prc_16k_195x270mm", "16K (195x270 mm)"},
                { "prc_16k_184x260mm", "16K (184x260 mm)"},
                { "prc_16k_197x273mm", "16K (197x273 mm)"},
                { "na_number-10_4.125x9.5in", "Envelope #10"},
                { "iso_b5_176x250mm", "Envelope B5"},
                { "iso_c5_162x229mm", "Envelope C5"},
                { "iso_c6_114x162mm", "Envelope C6"},
                { "na_monarch_3.875x7.5in", "Envelope Monarch"},
                { "iso_dl_110x220mm", "Envelope DL"},
                { "jpn_chou3_120x235mm", "Envelope Chou #3"},
                { "jpn_chou4_90x205mm", "Envelope Chou #4"},
                { "na_ledger_11x17in", "Ledger (11x17 in)"},
                { "om_small-photo_100x150mm", "10x15 cm"},
                { "jpn_hagaki_100x148mm", "Postcard JIS - Hagaki(100x148 mm)"},
                { "jpn_oufuku_148x200mm", "Postcard JIS (148x200 mm)"},
                { "na_index-3x5_3x5in", "3x5"},
                { "na_index-4x6_4x6in", "4x6"},
                { "Simplex", "1-Sided Original"},
                { "Duplex", "2-Sided Original"},
                { "small", "Low"},
                { "standard", "Medium"},
                { "large", "High"},
                { "jpeg", "JPEG" },
                { "pdf", "PDF" },
                { "tiff", "TIFF" },
                { "pdfa", "PDF/A" },
                { "xps", "XPS" },
                { "75dpi", "75 dpi" },
                { "150dpi", "150 dpi" },
                { "200dpi", "200 dpi" },
                { "300dpi", "300 dpi" },
                { "400dpi", "400 dpi" },
                { "600dpi", "600 dpi" },
                { "disabled", "Normal" },
                { "enabled", "High" }
            };
            try
            {
                // Malformed XML throws here and the catch returns an empty dictionary.
                var xmlData = XElement.Parse(xml);

                foreach (var param in xpathParams)
                {
                    // Picks the first element matching the path, or null if there is none.
                    var element = xmlData.XPathSelectElement(param.Value);                   

                    if (element != null)
                    {
                        // Skips translation for values not in the table. For a listed value, the
                        // scan below finds its entry and overwrites element.Value in this private
                        // parsed tree.
                        if (parsingDictionary.ContainsKey(element.Value))
                        {
                            foreach (KeyValuePair<string, string> entry in parsingDictionary)
                            {
                                if (element.Value == entry.Key)
                                {
                                    // "enabled"/"disabled" map to "High"/"Normal" only under
                                    // CompressAttachment. EncryptAttachment and both TIFF
                                    // compression keys keep the raw word, so
                                    // ColorGrayscaleTiffCompression=disabled stays "disabled".
                                    if (element.Value == "disabled" || element.Value == "enabled")
                                    {
                                        // Quality is common value for both MonochromeTiffCompression and ColorGrayScaleTiffCompression properties
                                        // So, directly appended the CompressAttachment to the dictionary
                                        if(param.Key == "CompressAttachment")
                                        {
                                            element.Value = entry.Value;   
                                        }
                                    }
                                    else
                                    {
                                        element.Value = entry.Value;
                                    }                                   
                                }
                            }
                        }                        

                        // Stores the translated text when a mapping applied, or the element's text
                        // as found otherwise.
                        dictXMLValues.Add(param.Key, element.Value);
                    }
                }
            }
            catch (Exception exception)
            {
                Log.Error("Error Occured in ScanToUSBResponseProcessor: exceptionType= " + exception.GetType().Name + ", exceptionMessage= " + exception.Message);
            }

            return dictXMLValues;
        }

        /// <summary>
        /// Applies each parsed setting to a single destination list. The guard on "ScanToUSB"
        /// always passes for calls from Process.
        /// </summary>
        private void AssignValuesAllImpressions(List<Mco> subMco, string subMcoName, Dictionary<string, string> dictValue)
        {
            // Any other subMcoName leaves the list untouched.
            if (subMcoName.Equals("ScanToUSB"))
            {
                foreach (var item in dictValue)
                {
                    UpdateImpressionsCounter(subMco, item.Key, item.Value);
                }
            }
        }

        /// <summary>
        /// Updates the named Mco's value, or appends a new Simple Mco, and fills Metadata from
        /// ReturnMetadata.GetMetaDataForDouble wherever it is missing.
        /// </summary>
        private void UpdateImpressionsCounter(List<Mco> subMcoList, string mcoName, object value)
        {
            // Throws InvalidOperationException when two Mcos share this name; the exception
            // propagates out of Process.
            var subMco = subMcoList.Where(x => x.Name == mcoName).SingleOrDefault();
            if (subMco == null)
            {
                subMcoList.Add(new Mco(mcoName, value, McoType.Simple));
                // The sweep covers every entry in the list, not only the one just appended.
                foreach (Mco item in subMcoList)
                {
                    if (item.Metadata == null)
                    {
                        item.Metadata = CustomProcessors.ReturnValueForItemNotSupported.ReturnMetadata.GetMetaDataForDouble(item);
                    }
                }
            }
            else
            {
                // Existing entries get the new string value but keep any Metadata they already
                // carry.
                subMco.Value = value;
                if (subMco.Metadata == null)
                {
                    subMco.Metadata = CustomProcessors.ReturnValueForItemNotSupported.ReturnMetadata.GetMetaDataForDouble(subMco);
                }
            }
        }
    }
}
