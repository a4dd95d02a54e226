/*
 * Turns the device reply for a Get of "ScanToEmail" into per-entry settings. Process reads the
 * "ScanToEmailResourceURI" response value, splits it on '|' into XML fragments, and hands fragment
 * i to xmlParse. The resulting map of setting name to text is written into the i-th sub-list of
 * the ScanToEmail Mco by AssignValuesAllImpressions and UpdateImpressionsCounter. The helper URI
 * entry is then removed from the response whether or not it had a value. xmlParse picks each
 * setting with a namespace-agnostic XPath and swaps known device tokens for display labels.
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

namespace McoTranslation.CustomProcessors.ScanToEmail
{
    public class ScanToEmailResponseProcessor : McoResponseProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;
        public ScanToEmailResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
        { }

        /// <summary>
        /// Acts only on Get; for any other operation type the response is left as it is, and true
        /// is returned either way.
        /// </summary>
        public override bool Process(string mcoName)
        {
            List<string> values = new List<string>();
            if (this.operationType == RequestOperationType.Get)
            {
                // Both entries are found among the response keys by exact, case-sensitive name.
                Mco ssmco = this.mcoResponse.McoResponses.Keys.FirstOrDefault(mco => mco.Name == "ScanToEmail");
                Mco uriMco = this.mcoResponse.McoResponses.Keys.FirstOrDefault(mco => mco.Name == "ScanToEmailResourceURI");

                if (uriMco.Value != null)
                {
                    // Binds the value's string form; this branch is skipped only if ToString
                    // returns null.
                    if (uriMco.Value.ToString() is String resultValue)
                    {
                        // Each '|'-separated piece is one XML document for one sub-list, in order:
                        // a value "<A/>|<B/>" gives two fragments, fragment 0 for subMcos[0] and
                        // fragment 1 for subMcos[1].
                        values = resultValue.Split('|').ToList();
                        // The ScanToEmail value is read as a collection of Mco lists, one list per
                        // entry; the cast gives null for any other type.
                        var subMcos = ssmco.Value as Collection<List<Mco>>;
                        for (int i = 0; i < subMcos.Count; i++)
                        {
                            // Pairs by position: with 3 sub-lists and 2 fragments, subMcos[2] is
                            // left unchanged, and fragments beyond the sub-list count are ignored.
                            if (i < values.Count)
                            {
                                // Each fragment is parsed independently, so a malformed fragment
                                // only leaves its own sub-list without new values.
                                AssignValuesAllImpressions(subMcos[i], "ScanToEmail", xmlParse(values[i]));
                            }
                        }
                    }
                }
                else
                {
                    // With no URI value there is nothing to parse, so ScanToEmail is reported as a
                    // success whose value is not present.
                    this.mcoResponse.UpdateMcoResponse(ssmco, new McoResponseResult() { ResultCode = McoResultCode.Success, ResultReason = McoResultReason.ValueNotPresent });
                }
                // Runs in both branches, so only ScanToEmail and not the helper URI entry stays in
                // the response passed on.
                this.mcoResponse.RemoveMcoResponse(uriMco);
            }
            return true;
        }

        /// <summary>
        /// Parses one XML fragment and returns setting name to text for each XPath in li that finds
        /// an element; a setting whose element is absent gets no key. Known device tokens are
        /// replaced by display labels from value. Any exception is logged, and whatever was
        /// gathered before it is returned, so XML that cannot be parsed yields an empty dictionary.
        /// </summary>
        public Dictionary<string, string> xmlParse(string xml)
        {
            // Result map; its keys come from li, whose keys are unique, so Add never meets a
            // duplicate within one call.
            Dictionary<string, string> li1 = new Dictionary<string, string>();
            // Maps each output setting name to an XPath. local-name() matches elements whatever
            // their XML namespace; '//' allows any depth, while '/' needs a direct child. When
            // several elements match, XPathSelectElement takes the first in document order, so
            // only the first ToAddress is read.
            Dictionary<string, string> li = new Dictionary<string, string>
            {
                {"Darkness", "//*[local-name()='ScanSettings']//*[local-name()='Exposure']" },
                {"OriginalContentOrientation", "//*[local-name()='ScanSettings']//*[local-name()='OriginalContentOrientation']" },
                {"ScanMediaSize", "//*[local-name()='ScanSettings']//*[local-name()='ScanMediaSize']" },
                {"ScanPlexMode", "//*[local-name()='ScanSettings']//*[local-name()='ScanPlexMode']" },
                {"DSAttachmentSize", "//*[local-name()='AttachmentSettings']/*[local-name()='DSAttachmentSize']" },
                {"DSColorPreference", "//*[local-name()='AttachmentSettings']/*[local-name()='DSColorPreference']" },
                {"DSFileType", "//*[local-name()='AttachmentSettings']/*[local-name()='DSFileType']" },
                {"DSImageResolution", "//*[local-name()='AttachmentSettings']/*[local-name()='DSImageResolution']" },
                {"FileName", "//*[local-name()='AttachmentSettings']/*[local-name()='FileName']" },
                {"EncryptAttachment", "//*[local-name()='AttachmentSettings']/*[local-name()='EncryptAttachment']" },
                {"CompressAttachment", "//*[local-name()='AttachmentSettings']/*[local-name()='CompressAttachment']" },
                {"ColorGrayscaleTiffCompression", "//*[local-name()='AttachmentSettings']/*[local-name()='ColorGrayscaleTiffCompression']" },
                {"MonochromeTiffCompression", "//*[local-name()='AttachmentSettings']/*[local-name()='MonochromeTiffCompression']" },
                {"FileNameIsEditable", "//*[local-name()='AttachmentSettings']/*[local-name()='FileNameIsEditable']" },
                {"FileNamePrefix", "//*[local-name()='AttachmentSettings']/*[local-name()='FileNamePrefix']" },
                {"FileNameSuffix", "//*[local-name()='AttachmentSettings']/*[local-name()='FileNameSuffix']" },
                {"DSFileTypeIsEditable", "//*[local-name()='AttachmentSettings']/*[local-name()='DSFileTypeIsEditable']" },
                {"UserMustSelectFromAddressBook", "//*[local-name()='EmailSettings']//*[local-name()='UserMustSelectFromAddressBook']" },
                {"ValidateEmailAddresses", "//*[local-name()='EmailSettings']//*[local-name()='ValidateEmailAddresses']" },
                {"UseSignedInUserAsSender", "//*[local-name()='EmailSettings']//*[local-name()='UseSignedInUserAsSender']" },
                {"EmailFromAddress", "//*[local-name()='EmailSettings']//*[local-name()='FromAddress']//*[local-name()='EmailAddress']" },
                {"EmailFromAddressName", "//*[local-name()='EmailSettings']/*[local-name()='FromAddress']//*[local-name()='DisplayName']" },
                {"FromAddressEditable", "//*[local-name()='EmailSettings']/*[local-name()='FromAddressEditable']" },
                {"EmailCopy", "//*[local-name()='EmailSettings']/*[local-name()='EmailCopy']" },
                {"EmailToAddress", "//*[local-name()='EmailSettings']/*[local-name()='ToAddresses']/*[local-name()='ToAddress']/*[local-name()='EmailAddress']" },
                {"EmailToAddressName", "//*[local-name()='EmailSettings']/*[local-name()='ToAddresses']/*[local-name()='ToAddress']/*[local-name()='DisplayName']" },
                {"ToRecipientsEditable", "//*[local-name()='EmailSettings']/*[local-name()='ToRecipientsEditable']" },
                {"EmailSubject", "//*[local-name()='EmailSettings']/*[local-name()='EmailSubject']" },
                {"EmailSubjectEditable", "//*[local-name()='EmailSettings']/*[local-name()='EmailSubjectEditable']" },
                {"EmailBodyText", "//*[local-name()='EmailSettings']/*[local-name()='EmailBodyText']" },
                {"BodyTextEditable", "//*[local-name()='EmailSettings']/*[local-name()='BodyTextEditable']" }
            };

            // Device token to display label, e.g. "Duplex" becomes "2-Sided Original" and "300dpi"
            // becomes "300 dpi". Keys are compared exactly and case-sensitively, so "PDF" is not
            // translated while "pdf" is.
            Dictionary<string, string> value = new Dictionary<string, string>();
            value.Add("monochrome", "Black");
            value.Add("grayscale", "Black/Gray");
            value.Add("color", "Color");
            value.Add("any", "Automatic");
            value.Add("a4", "A4 (210x297 mm)");
            value.Add("letter", "Letter (8.5x11)");
            value.Add("legal", "Legal (8.5x14)");
            value.Add("na_executive_7.25x10.5in", "Executive (7.25x10.5)");
            value.Add("na_invoice_5.5x8.5in", "Statement (5.5x8.5)");
            value.Add("na_legal_8.5x13in", "Oficio (8.5x13)");
            value.Add("na_legal_216x340mm", "Oficio (216x340 mm)");
            value.Add("na_index-3x5_3x5in", "3x5");
            value.Add("na_index-4x6_4x6in", "4x6");
            value.Add("iso_a5_148x210mm", "A5 (148x210 mm)");
            value.Add("iso_a6_105x148mm", "A6 (105x148.5 mm)");
            value.Add("jis_b5_182x257mm", "B5 (182x257 mm)");
            value.Add("jis_b6_128x182mm", "B6 (128x182 mm)");
            value.Add("om_photo_89x127mm", "L (89x127 mm)");
            value.Add("om_small-photo_100x150mm", "10x15 cm");
            value.Add("iso_a3_297x420mm", "A3 (297x420 mm)");
            value.Add("na_index-5x7_5x7in", "5x7");
            value.Add("na_index-5x8_5x8in", "5x8");
            value.Add("prc_16k_195x270mm", "16K (195x270 mm)");
            value.Add("prc_16k_184x260mm", "16K (184x260 mm)");
            value.Add("prc_16k_197x273mm", "16K (197x273 mm)");
            value.Add("jpn_hagaki_100x148mm", "Postcard JIS - Hagaki(100x148 mm)");
            value.Add("jpn_oufuku_148x200mm", "Pstcard JIS (148x200 mm)");
            value.Add("na_number-10_4.125x9.5in", "Envelope #10");
            value.Add("iso_b5_176x250mm", "Envelope B5");
            value.Add("iso_c5_162x229mm", "Envelope C5");
            value.Add("iso_c6_114x162mm", "Envelope C6");
            value.Add("na_monarch_3.875x7.5in", "Envelope Monarch");
            value.Add("iso_dl_110x220mm", "Envelope DL");
            value.Add("jpn_chou3_120x235mm", "Envelope Chou #3");
            value.Add("jpn_chou4_90x205mm", "Envelope Chou #4");
            value.Add("na_ledger_11x17in", "Ledger (11x17 in)");
            value.Add("Simplex", "1-Sided Original");
            value.Add("Duplex", "2-Sided Original");
            value.Add("small", "Low");
            value.Add("standard", "Medium");
            value.Add("large", "High");
            value.Add("jpeg", "JPEG");
            value.Add("pdf", "PDF");
            value.Add("tiff", "TIFF");
            value.Add("pdfa", "PDF/A");
            value.Add("xps", "XPS");
            value.Add("75dpi", "75 dpi");
            value.Add("150dpi", "150 dpi");
            value.Add("200dpi", "200 dpi");
            value.Add("300dpi", "300 dpi");
            value.Add("400dpi", "400 dpi");
            value.Add("600dpi", "600 dpi");
            value.Add("disabled", "Normal");
            value.Add("enabled", "High");
            try
            {
                // XElement.Parse throws when the text is not a single well-formed XML element,
                // which lands in the catch below.
                XElement element = XElement.Parse(xml);
                foreach (var kvp in li)
                {
                    XElement k = element.XPathSelectElement(kvp.Value);
                    if (k != null)
                    {

                        // Text absent from the table, such as a file name, address or subject,
                        // passes through unchanged.
                        if (value.ContainsKey(k.Value))
                        {
                            // Scans the table for the key equal to the element text; no label
                            // equals any key, so each element is rewritten at most once.
                            foreach (KeyValuePair<string, string> kvp1 in value)
                            {
                                if ((k.Value == kvp1.Key))
                                {
                                    // "disabled"/"enabled" appear under several settings, and only
                                    // CompressAttachment turns them into labels:
                                    // CompressAttachment "enabled" becomes "High", while
                                    // EncryptAttachment "enabled" stays "enabled".
                                    if ((k.Value == "disabled" || k.Value == "enabled"))
                                    {
                                        if (kvp.Key == "CompressAttachment")
                                        {
                                            k.Value = kvp1.Value;
                                        }
                                    }
                                    else
                                    {
                                        // Writes the label back into the parsed element, so the
                                        // Add below reads the translated text.
                                        k.Value = kvp1.Value;
                                    }
                                }
                            }

                        }
                        // Stored after translation; e.g. ScanPlexMode "Simplex" is stored as
                        // "1-Sided Original".
                        li1.Add(kvp.Key, k.Value);
                    }
                }
            }
            catch (Exception e)
            {
                // Swallowing the error lets Process keep filling the remaining sub-lists from the
                // other fragments.
                Log.Error("Error Occured in ScanToEmailResponseProcessor: exceptionType= " + e.GetType().Name + ", exceptionMessage= " + e.Message);
            }
            return li1;
        }

        /// <summary>
        /// Writes every parsed setting into one sub-list, and only when subMcoName is
        /// "ScanToEmail"; any other name leaves the list untouched.
        /// </summary>
        private void AssignValuesAllImpressions(List<Mco> subMco, string subMcoName, Dictionary<string, string> dictValue)
        {
            if (subMcoName.Equals("ScanToEmail"))
            {
                foreach (KeyValuePair<String, String> kvp in dictValue)
                {
                    UpdateImpressionsCounter(subMco, kvp.Key, kvp.Value);
                }
            }
        }

        /// <summary>
        /// Upserts one named Mco in the list, setting the value of the existing entry or appending
        /// a new Simple Mco. SingleOrDefault throws InvalidOperationException if the list holds two
        /// entries with that name.
        /// </summary>
        private void UpdateImpressionsCounter(List<Mco> subMcoList, String mcoName, Object value)
        {
            Mco computedMco = subMcoList.Where(x => x.Name == mcoName).SingleOrDefault();
            if (computedMco == null)
            {
                // A new entry is appended with no metadata of its own.
                subMcoList.Add(new Mco(mcoName, value, McoType.Simple));
                // After an append, every entry in the list that lacks metadata, not just the new
                // one, gets metadata from GetMetaDataForDouble.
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
                // Replaces whatever the entry held with the string produced by xmlParse.
                computedMco.Value = value;
                if (computedMco.Metadata == null)
                {
                    // An existing entry keeps its metadata; it is only filled in when missing.
                    computedMco.Metadata = ReturnValueForItemNotSupported.ReturnMetadata.GetMetaDataForDouble(computedMco);
                }
            }
        }
    }
}
