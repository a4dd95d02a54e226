/*
 * For Get responses, fills each row of the "ScanToCopy" collection from the
 * "ScanToCopyResourceURI" value. That value is split on '|' into XML documents, and the i-th
 * document belongs to the i-th row. Each document is parsed by xmlParse into display names with
 * readable values. UpdateImpressionsCounter then writes each pair into the row, adding a field
 * when the row lacks it. The resource entry is always removed afterwards; if its value was null,
 * ScanToCopy is marked Success/ValueNotPresent instead.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using McoCommonLib.MCObjectModel;
using System.Xml.Linq;
using System.Xml.XPath;
using McoTranslation.Message;
using EapNetworkLib;

namespace McoTranslation.CustomProcessors.ScanToCopy
{
    public class ScanToCopyResponseProcessor : McoResponseProcessor
    {
        /// <summary>
        /// Used only to record exceptions caught while parsing a settings document.
        /// </summary>
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;
        public ScanToCopyResponseProcessor(Message.McoDeviceResponse mcoResponse, MelteRo.RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {

        }
        public override bool Process(string mcoName)
        {
            List<string> lstScanToCopy = new List<string>();
            // For any other operation type the response is returned untouched.
            if (operationType == MelteRo.RequestOperationType.Get)
            {
                Mco mcoScanToCopy = mcoResponse.McoResponses.Keys.FirstOrDefault(mco => mco.Name == "ScanToCopy");
                Mco mcoScantoCopyResource = mcoResponse.McoResponses.Keys.FirstOrDefault(mco => mco.Name == "ScanToCopyResourceURI");
                if (mcoScantoCopyResource.Value != null)
                {
                    var colscantocopy = mcoScanToCopy.Value as Collection<List<Mco>>;
                    string scanToCopy = mcoScantoCopyResource.Value.ToString();
                    if (scanToCopy != null)
                    {
                        // Example: "<a/>|<b/>" gives two documents, for rows 0 and 1.
                        lstScanToCopy = scanToCopy.Split('|').ToList();

                        // Rows beyond the number of documents are left unchanged, and documents
                        // beyond the number of rows are ignored.
                        for (int i = 0; i < colscantocopy.Count; i++)
                        {
                            if (i < lstScanToCopy.Count)
                            {
                                AssignValuesAllImpressions(colscantocopy[i], "ScanToCopy", xmlParse(lstScanToCopy[i]));
                            }
                        }
                    }
                }
                else
                {
                    mcoResponse.UpdateMcoResponse(mcoScanToCopy, new Message.McoResponseResult() { ResultCode = Message.McoResultCode.Success, ResultReason = Message.McoResultReason.ValueNotPresent });
                }
                // Removed in both branches, so the caller never sees the resource entry.
                mcoResponse.RemoveMcoResponse(mcoScantoCopyResource);
            }
            return true;
        }
        /// <summary>
        /// Returns a map from display name to value for each XPath that matches in the given XML.
        /// Settings that are absent from the document are left out. On any exception, such as
        /// malformed XML, the error is logged and the pairs collected so far are returned.
        /// </summary>
        public Dictionary<string, string> xmlParse(string xml)
        {
            Dictionary<string, string> dr = new Dictionary<string, string>();
            // local-name() matches elements whatever their namespace. The AttachmentSettings paths
            // use "/" and so take only direct children, while the others use "//" and match at any
            // depth.
            Dictionary<string, string> xPath = new Dictionary<string, string>()
            {
                {"Darkness","//*[local-name()='CopySettings']//*[local-name()='LighterDarker']"},
                { "NoOfCopies","//*[local-name()='ScanSettings']//*[local-name()='NumberOfCopies']"},
                {"ScanMediaSize","//*[local-name()='ScanSettings']//*[local-name()='ReduceEnlarge']"},
                {"ReduceEnlargeCustom","//*[local-name()='ScanSettings']//*[local-name()='ReduceEnlargeCustom']"},
                {"TraySize","//*[local-name()='AttachmentSettings']/*[local-name()='TraySelect']"},
                {"CopyCollate","//*[local-name()='AttachmentSettings']/*[local-name()='Collation']"},
                {"CopyQuality","//*[local-name()='AttachmentSettings']/*[local-name()='CopyQuality']"},
                {"BindingMargin","//*[local-name()='AttachmentSettings']/*[local-name()='MarginOff']"},
                {"ScanPlexMode","//*[local-name()='AttachmentSettings']/*[local-name()='CopySides']"}
            };
            // One token map is shared by every setting, and Dictionary.Add throws on a duplicate
            // key. Any setting other than NumberOfCopies whose raw text is a key is mapped. For
            // example, NumberOfCopies "3" stays "3", as does "12".
            Dictionary<string, string> colorMap = new Dictionary<string, string>();
            colorMap.Add("original", "Original");
            colorMap.Add("fitToPage", "Fit To Page");
            colorMap.Add("fullPage", "Full Page");
            colorMap.Add("legalToLetter", "Legal To Letter");
            colorMap.Add("2PagesPerSheet", "2 on 1");
            colorMap.Add("letterToA4", "Letter To A4");
            colorMap.Add("a4ToLetter", "A4 To Letter");
            colorMap.Add("custom", "Custom");
            colorMap.Add("Tray1", "Tray 1");
            colorMap.Add("Tray2", "Tray 2");
            colorMap.Add("Tray3", "Tray 3");
            colorMap.Add("Tray4", "Tray 4");
            colorMap.Add("Tray5", "Tray 5");
            colorMap.Add("Tray6", "Tray 6");
            colorMap.Add("PrinterSelect", "Automatically Select");
            // Digit codes are raised by one for every setting except NoOfCopies. Example:
            // LighterDarker "4" becomes "5", and TraySelect "Tray2" becomes "Tray 2".
            colorMap.Add("0", "1");
            colorMap.Add("1", "2");
            colorMap.Add("2", "3");
            colorMap.Add("3", "4");
            colorMap.Add("4", "5");
            colorMap.Add("5", "6");
            colorMap.Add("6", "7");
            colorMap.Add("7", "8");
            colorMap.Add("8", "9");
            colorMap.Add("disabled", "Off");
            colorMap.Add("enabled", "On");
            colorMap.Add("normal", "Professional");
            colorMap.Add("draft", "General Office");
            colorMap.Add("best", "Presentation");
            colorMap.Add("simplexToSimplex", "1-Sided Original");
            colorMap.Add("simplexToDuplex", "1-Sided Original to 2-Sided");
            colorMap.Add("duplexToSimplex", "2-Sided Original");
            colorMap.Add("duplexToDuplex", "2-Sided Original to 2-Sided");
            try
            {
                // A parse failure throws before any pair is added, so the result is empty.
                XElement doc = XElement.Parse(xml);
                foreach (KeyValuePair<string, string> entry in xPath)
                {
                    // XPathSelectElement returns the first matching element only.
                    XElement node = doc.XPathSelectElement(entry.Value);
                    if (node != null)
                    {
                        // Walks the map until it reaches the key equal to the node text, rewrites
                        // the text and breaks. If the text is not a key, or the setting is
                        // NoOfCopies, the text is left as is.
                        foreach (KeyValuePair<string, string> map in colorMap)
                        {
                            if (!entry.Key.Equals("NoOfCopies") && colorMap.ContainsKey(node.Value))
                            {

                                if (node.Value.Equals(map.Key))
                                {
                                    // BindingMargin maps the other way: "disabled" becomes "On"
                                    // and "enabled" becomes "Off".
                                    if (entry.Key.Equals("BindingMargin"))
                                    {
                                        if (node.Value.Equals("disabled"))
                                        {
                                            node.Value = "On";
                                            break;
                                        }
                                        else if (node.Value.Equals("enabled"))
                                        {
                                            node.Value = "Off";
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // The rewrite changes the parsed element's text, which is
                                        // then read into the result below.
                                        node.Value = map.Value;
                                        break;
                                    }
                                }
                            }

                        }
                        // The xPath keys are distinct and each is visited once, so this Add never
                        // meets a duplicate key.
                        dr.Add(entry.Key, node.Value);
                    }
                }

            }
            catch (Exception ex)
            {
                Log.Error("Error Occured in ScanToCopyResponseProcessor: exceptionType= " + ex.GetType().Name + ", exceptionMessage= " + ex.Message);
            }
            return dr;
        }

        /// <summary>
        /// Writes every parsed pair into one row. It acts only when subMcoName is "ScanToCopy",
        /// which is the only name Process passes.
        /// </summary>
        private void AssignValuesAllImpressions(List<Mco> subMco, string subMcoName, Dictionary<string, string> dictValue)
        {
            if (subMcoName.Equals("ScanToCopy"))
            {
                foreach (KeyValuePair<string, string> item in dictValue)
                {
                    UpdateImpressionsCounter(subMco, item.Key, item.Value);
                }
            }
        }
        /// <summary>
        /// Sets the field named mcoName in the row, or appends it as a simple entry when the row
        /// lacks it. SingleOrDefault throws if the row holds two fields with that name.
        /// </summary>
        private void UpdateImpressionsCounter(List<Mco> subMcoList, string mcoName, object value)
        {
            Mco mcoElement = subMcoList.Where(x => x.Name == mcoName).SingleOrDefault();
            if (mcoElement == null)
            {
                subMcoList.Add(new Mco(mcoName, value, McoType.Simple));
                // After an append, every field in the row that has no metadata gets some, not only
                // the new field.
                foreach (Mco item in subMcoList)
                {
                    if (item.Metadata == null)
                        item.Metadata = ReturnValueForItemNotSupported.ReturnMetadata.GetMetaDataForDouble(item);
                }
            }
            else
            {
                // An existing field keeps its metadata; metadata is filled in only when it was
                // null.
                mcoElement.Value = value;
                if (mcoElement.Metadata == null)
                    mcoElement.Metadata = ReturnValueForItemNotSupported.ReturnMetadata.GetMetaDataForDouble(mcoElement);
            }
        }
    }
}
