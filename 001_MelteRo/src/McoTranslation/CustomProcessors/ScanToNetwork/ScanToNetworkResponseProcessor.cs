/*
 * Adjusts the device reply for "ScanToNetworkFolder" on both Get and Set. On Get, Process splits
 * the "ScanToNetworkResourceURI" response value on '|' into XML fragments, and xmlParse turns each
 * fragment into setting name to display text, covering scan, attachment and destination folder
 * settings. AssignValuesAllImpressions and UpdateImpressionsCounter write those values into the
 * sub-list of the folder Mco at the same position, and the helper URI entry is then removed from
 * the response. On Set, a failure whose details mention "BadRequest" is rewritten as invalid
 * input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using EapNetworkLib;
using MelteRo;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.CustomProcessors;
using System.Xml.Linq;
using System.Xml.XPath;

namespace McoTranslation.CustomProcessors.ScanToNetwork
{
    public class ScanToNetworkResponseProcessor : McoResponseProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;
        public ScanToNetworkResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
        { }

        public override bool Process(string mcoName)
        {
            List<string> values = new List<string>();
            // The Get and Set blocks test distinct operation types, so at most one of them runs;
            // other types leave the response unchanged.
            if (this.operationType == RequestOperationType.Get)
            {
                Mco ssmco = this.mcoResponse.McoResponses.Keys.FirstOrDefault(mco => mco.Name == "ScanToNetworkFolder");
                // Takes the whole key/value pair rather than only the key, because the result's
                // ResultReason decides the else branch below.
                var resultKeyValuePair = this.mcoResponse.McoResponses.FirstOrDefault(kvp => kvp.Key.Name.Equals("ScanToNetworkResourceURI"));

                if (resultKeyValuePair.Key.Value != null)
                {
                    // The folder Mco's value is read as one Mco list per destination entry; the
                    // cast gives null for any other type.
                    var subMcos = ssmco.Value as Collection<List<Mco>>;

                    if (resultKeyValuePair.Key.Value.ToString() is String resultValue)
                    {
                        // Each '|'-separated piece is one XML fragment: "<A/>|<B/>" gives fragment
                        // 0 for subMcos[0] and fragment 1 for subMcos[1].
                        values = resultValue.Split('|').ToList();

                        for (int i = 0; i < subMcos.Count; i++)
                        {
                            // Pairs by position: sub-lists without a matching fragment stay
                            // unchanged and surplus fragments are ignored.
                            if (i < values.Count)
                            {
                                AssignValuesAllImpressions(subMcos[i], "ScanToNetworkFolder", xmlParse(values[i]));
                            }
                        }
                    }
                }
                else if (resultKeyValuePair.Value.ResultReason == McoResultReason.ValueNotPresent)
                {
                    // Reached only when the URI query itself reported ValueNotPresent; with any
                    // other reason the folder entry's result is left as it was.
                    this.mcoResponse.UpdateMcoResponse(ssmco, new McoResponseResult() { ResultCode = McoResultCode.Success, ResultReason = McoResultReason.ValueNotPresent });
                }
                // Runs whether or not a value was present, so the helper URI entry never reaches
                // the caller on Get.
                this.mcoResponse.RemoveMcoResponse(resultKeyValuePair.Key);
            }
            if (this.operationType == RequestOperationType.Set)
            {
                // On Set only the folder entry's own result is inspected.
                var resultValue = this.mcoResponse.McoResponses.FirstOrDefault(kvp => kvp.Key.Name.Equals("ScanToNetworkFolder"));

                // Proceeds only when the folder entry has a result whose details hold a
                // FailureDetails text.
                if (resultValue.Value?.ResultDetails?["FailureDetails"] != null)
                {
                    string failureDetailsMessage = resultValue.Value.ResultDetails?["FailureDetails"];

                    // The check is a case-sensitive substring match; failure texts without
                    // "BadRequest" are left as the device reported them.
                    if (failureDetailsMessage.Contains("BadRequest"))
                    {
                        // Changes the result object in place, so the response entry itself now
                        // reports Failed with InvalidInput.
                        resultValue.Value.ResultCode = McoResultCode.Failed;
                        resultValue.Value.ResultReason = McoResultReason.InvalidInput;
                        // The raw failure text is kept only in the debug log.
                        EapLog.McoTranslationLog.Debug(failureDetailsMessage);
                    }
                }
            }
            // Returns true for every operation type.
            return true;
        }


        /// <summary>
        /// Parses one XML fragment into setting name to text for each XPath in li that finds an
        /// element; absent elements produce no key. Known device tokens are replaced by display
        /// labels. Any exception is logged, and the entries gathered before it are returned, so XML
        /// that cannot be parsed yields an empty dictionary.
        /// </summary>
        public Dictionary<string, string> xmlParse(string xml)
        {
            Dictionary<string, string> li1 = new Dictionary<string, string>();
            // Setting name to namespace-agnostic XPath. Besides scan and attachment settings it
            // reads the destination folder path and credentials; XPathSelectElement takes the
            // first match in document order, so only the first SendFolderDestination is read.
            // DomainName requires SendFolderDestination as a direct child of
            // SendFolderDestinations, unlike the other three destination paths.
            Dictionary<string, string> li = new Dictionary<string, string>
            {
                { "Darkness", "//*[local-name()='ScanSettings']//*[local-name()='Exposure']" },
                { "OriginalContentOrientation", "//*[local-name()='ScanSettings']//*[local-name()='OriginalContentOrientation']" },
                { "ScanMediaSize", "//*[local-name()='ScanSettings']//*[local-name()='ScanMediaSize']" },
                { "ScanPlexMode", "//*[local-name()='ScanSettings']//*[local-name()='ScanPlexMode']" },
                { "DSAttachmentSize", "//*[local-name()='AttachmentSettings']/*[local-name()='DSAttachmentSize']" },
                { "DSColorPreference", "//*[local-name()='AttachmentSettings']/*[local-name()='DSColorPreference']" },
                { "DSFileType", "//*[local-name()='AttachmentSettings']/*[local-name()='DSFileType']" },
                { "DSImageResolution", "//*[local-name()='AttachmentSettings']/*[local-name()='DSImageResolution']" },
                { "FileName", "//*[local-name()='AttachmentSettings']/*[local-name()='FileName']" },
                { "EncryptAttachment", "//*[local-name()='AttachmentSettings']/*[local-name()='EncryptAttachment']" },
                { "CompressAttachment", "//*[local-name()='AttachmentSettings']/*[local-name()='CompressAttachment']" },
                { "ColorGrayscaleTiffCompression", "//*[local-name()='AttachmentSettings']/*[local-name()='ColorGrayscaleTiffCompression']" },
                { "MonochromeTiffCompression", "//*[local-name()='AttachmentSettings']/*[local-name()='MonochromeTiffCompression']" },
                { "FileNameIsEditable", "//*[local-name()='AttachmentSettings']/*[local-name()='FileNameIsEditable']" },
                { "FileNamePrefix", "//*[local-name()='AttachmentSettings']/*[local-name()='FileNamePrefix']" },
                { "FileNameSuffix", "//*[local-name()='AttachmentSettings']/*[local-name()='FileNameSuffix']" },
                { "DSFileTypeIsEditable", "//*[local-name()='AttachmentSettings']/*[local-name()='DSFileTypeIsEditable']" },
                { "UNCPath", "//*[local-name()='SendFolderDestinations']//*[local-name()='SendFolderDestination']//*[local-name()='UNCPath']" },
                { "CredentialType", "//*[local-name()='SendFolderDestinations']//*[local-name()='SendFolderDestination']//*[local-name()='AuthenticationSettings']//*[local-name()='CredentialType']" },
                { "UserName", "//*[local-name()='SendFolderDestinations']//*[local-name()='SendFolderDestination']//*[local-name()='AuthenticationSettings']//*[local-name()='WindowsAuthenticationSettings']//*[local-name()='UserName']" },
                { "DomainName", "//*[local-name()='SendFolderDestinations']/*[local-name()='SendFolderDestination']//*[local-name()='AuthenticationSettings']//*[local-name()='WindowsAuthenticationSettings']//*[local-name()='DomainName']" }
            };


            // Device token to display label, matched exactly and case-sensitively, e.g.
            // "na_ledger_11x17in" becomes "Ledger (11x17 in)" and "grayscale" becomes
            // "Black/Gray".
            Dictionary<string, string> value = new Dictionary<string, string>
            {
                { "monochrome", "Black" },
                { "grayscale", "Black/Gray" },
                { "color", "Color" },
                { "any", "Automatic" },
                { "a4", "A4 (210x297 mm)" },
                { "letter", "Letter (8.5x11)" },
                { "legal", "Legal (8.5x14)" },
                { "na_executive_7.25x10.5in", "Executive (7.25x10.5)" },
                { "na_invoice_5.5x8.5in", "Statement (5.5x8.5)" },
                { "na_legal_8.5x13in", "Oficio (8.5x13)" },
                { "na_legal_216x340mm", "Oficio (216x340 mm)" },
                { "na_index-3x5_3x5in", "3x5" },
                { "na_index-4x6_4x6in", "4x6" },
                { "iso_a5_148x210mm", "A5 (148x210 mm)" },
                { "iso_a6_105x148mm", "A6 (105x148.5 mm)" },
                { "jis_b5_182x257mm", "B5 (182x257 mm)" },
                { "jis_b6_128x182mm", "B6 (128x182 mm)" },
                { "om_photo_89x127mm", "L (89x127 mm)" },
                { "om_small-photo_100x150mm", "10x15 cm" },
                { "iso_a3_297x420mm", "A3 (297x420 mm)" },
                { "na_index-5x7_5x7in", "5x7" },
                { "na_index-5x8_5x8in", "5x8" },
                { "prc_16k_195x270mm", "16K (195x270 mm)" },
                { "prc_16k_184x260mm", "16K (184x260 mm)" },
                { "prc_16k_197x273mm", "16K (197x273 mm)" },
                { "jpn_hagaki_100x148mm", "Postcard JIS - Hagaki(100x148 mm)" },
                { "jpn_oufuku_148x200mm", "Pstcard JIS (148x200 mm)" },
                { "na_number-10_4.125x9.5in", "Envelope #10" },
                { "iso_b5_176x250mm", "Envelope B5" },
                { "iso_c5_162x229mm", "Envelope C5" },
                { "iso_c6_114x162mm", "Envelope C6" },
                { "na_monarch_3.875x7.5in", "Envelope Monarch" },
                { "iso_dl_110x220mm", "Envelope DL" },
                { "jpn_chou3_120x235mm", "Envelope Chou #3" },
                { "jpn_chou4_90x205mm", "Envelope Chou #4" },
                { "na_ledger_11x17in", "Ledger (11x17 in)" },
                { "Simplex", "1-Sided Original" },
                { "Duplex", "2-Sided Original" },
                { "small", "Low" },
                { "standard", "Medium" },
                { "large", "High" },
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
                // Throws on text that is not one well-formed XML element, which is handled by the
                // catch below.
                XElement element = XElement.Parse(xml);
                foreach (var kvp in li)
                {
                    XElement k = element.XPathSelectElement(kvp.Value);
                    if (k != null)
                    {

                        // Free text such as a UNC path or user name is not a table key and passes
                        // through unchanged.
                        if (value.ContainsKey(k.Value))
                        {
                            // No label equals any key, so at most one replacement is made per
                            // element.
                            foreach (KeyValuePair<string, string> kvp1 in value)
                            {
                                if ((k.Value == kvp1.Key))
                                {
                                    // "disabled"/"enabled" become "Normal"/"High" only under
                                    // CompressAttachment; under EncryptAttachment or the
                                    // editability flags they stay as they are.
                                    if ((k.Value == "disabled" || k.Value == "enabled"))
                                    {
                                        if (kvp.Key == "CompressAttachment")
                                        {
                                            k.Value = kvp1.Value;
                                        }
                                    }
                                    else
                                    {
                                        // Writes the label back into the parsed element so the Add
                                        // below reads translated text.
                                        k.Value = kvp1.Value;
                                    }
                                }
                            }

                        }
                        // Stored after translation, e.g. DSFileType "pdfa" is stored as "PDF/A".
                        li1.Add(kvp.Key, k.Value);
                    }
                }
            }
            catch (Exception e)
            {
                // Swallowing the error lets Process go on with the other fragments.
                Log.Error("Error Occured in ScanToNetworkResponseProcessor: exceptionType= " + e.GetType().Name + ", exceptionMessage= " + e.Message);
            }
            return li1;
        }
        /// <summary>
        /// Copies every parsed setting into one sub-list, only when subMcoName is
        /// "ScanToNetworkFolder"; any other name leaves the list as it is.
        /// </summary>
        private void AssignValuesAllImpressions(List<Mco> subMco, string subMcoName, Dictionary<string, string> dictValue)
        {
            if (subMcoName.Equals("ScanToNetworkFolder"))
            {
                foreach (KeyValuePair<String, String> kvp in dictValue)
                {
                    UpdateImpressionsCounter(subMco, kvp.Key, kvp.Value);
                }
            }
        }
        /// <summary>
        /// Upserts one named Mco: updates the existing entry or appends a Simple Mco.
        /// SingleOrDefault throws InvalidOperationException when two entries share the name.
        /// </summary>
        private void UpdateImpressionsCounter(List<Mco> subMcoList, String mcoName, Object value)
        {
            Mco computedMco = subMcoList.Where(x => x.Name == mcoName).SingleOrDefault();
            if (computedMco == null)
            {
                subMcoList.Add(new Mco(mcoName, value, McoType.Simple));
                // After an append, every entry still without metadata gets it from
                // GetMetaDataForDouble, not only the new one.
                foreach (Mco mco in subMcoList)
                {
                    if (mco.Metadata == null)
                    {
                        mco.Metadata = ReturnValueForItemNotSupported.ReturnMetadata.GetMetaDataForDouble(mco);
                    }
                }
            }
            else
            {
                // Overwrites the previous value with the string from xmlParse; existing metadata
                // is kept, and it is only filled in when missing.
                computedMco.Value = value;
                if (computedMco.Metadata == null)
                {
                    computedMco.Metadata = ReturnValueForItemNotSupported.ReturnMetadata.GetMetaDataForDouble(computedMco);
                }
            }
        }
    }
}
