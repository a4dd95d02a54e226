/*
 * Builds the read-only Supplies collection MCO for a device response from two entries already in
 * that response. The first is PrtMarkerSupplies, whose rows are flattened into a four-column
 * string table. The second is DeviceUsageCountersForSupplies, raw XML from which a Supplies
 * document nested inside a usage envelope is extracted. The supply and agent elements of that
 * document go to SuppliesHelper.ParseSupplies along with the table, the shared supplyResponse
 * collection and the namespace manager that the extraction step fills in. Signature and page-count
 * adjustments then run over supplyResponse before it becomes the value of the Supplies result, and
 * the raw usage MCO is removed from the response.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using MelteRo;
using McoCommonLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;
using MCVersion = McoCommonLib.MCVersion;
using static EapNetworkLib.EapLog;

namespace McoTranslation.CustomProcessors.Supplies
{
    /// <summary>
    /// The SuppliesMcoResponseProcessorForEN.
    /// </summary>
    public class SuppliesMcoResponseProcessorForEN : McoResponseProcessor
    {
        /// <summary>
        /// The ns mgr.
        /// </summary>
        private XmlNamespaceManager nsMgr;

        /// <summary>
        /// Shared by ProcessSupplies, the helper calls and UpdateCartridgeDigitalSignature, and it
        /// becomes the value of the Supplies result. Nothing here clears it, so a later Process
        /// call on the same instance starts from what an earlier call left.
        /// </summary>
        private Collection<Mco> supplyResponse = new Collection<Mco>();
        /// <summary>
        /// Initializes a new instance of the <see cref="SuppliesMcoResponseProcessorForEN" /> class.
        /// </summary>
        /// <param name="mcoResponse">The MCO response.</param>
        /// <param name="operationType">Type of the operation.</param>
        public SuppliesMcoResponseProcessorForEN(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        /// <summary>
        /// Processes the specified MCO name.
        /// </summary>
        /// <param name="mcoName">Name of the MCO.</param>
        /// <returns>Returns whether process is successful.</returns>
        public override bool Process(string mcoName)
        {
            // Any exception from the supplies path ends up here and is reported as false instead
            // of propagating. Examples are Single finding no Supplies definition or several, or a
            // table row overflowing its four columns.
            try
            {
                this.ProcessSupplies(mcoName);
                return true;
            }
            catch (Exception ex)
            {
                McoTranslationLog.Error(
                    "model=" + mcoResponse.ResolvedDeviceInformation?.ModelName + ", serial=" +
                    mcoResponse.ResolvedDeviceInformation?.SerialNumber + ", processor=" + this.GetType().Name +
                    ", item=" + mcoName + ", exception=" + ex.GetType().Name + ", exception message=" +
                    ex.Message);

                return false;
            }
        }

        /// <summary>
        /// Processes the Supplies.
        /// </summary>
        /// <param name="mcoName">Name of the MCO.</param>
        private void ProcessSupplies(string mcoName)
        {
            // rows starts at zero only as a placeholder; it is reset from the marker row count
            // once the filtered marker list exists.
            int rows = 0;
            int columns = 4;

            string[,] suppliesArray = new string[rows, columns];
            // PrtMarkerSupplies is looked up by key name; if it is missing or its value is not a
            // Collection<List<Mco>>, marker is null and the table ends up with zero rows.
            Collection<List<Mco>> marker = mcoResponse.McoResponses.Keys
                .FirstOrDefault(key => key.Name == "PrtMarkerSupplies")?.Value as Collection<List<Mco>>;
            Collection<List<Mco>> marker_updated = new Collection<List<Mco>>();
            List<Mco> subSubMco2 = new List<Mco>();
            if (marker != null)
            {
                foreach (List<Mco> SubLstMco1 in marker)
                {
                    subSubMco2 = new List<Mco>();
                    foreach (Mco subdubMco in SubLstMco1)
                    {
                        // The index entry is dropped so each remaining row holds only the values
                        // that go into the table; the copied lists still reference the same Mco
                        // objects as the response.
                        if (subdubMco.Name != "PrtMarkerIndex")
                        {
                            subSubMco2.Add(subdubMco);
                        }
                    }
                    marker_updated.Add(subSubMco2);
                }
            }

            // Single throws when the EnterpriseMfp family has no Supplies definition or more than
            // one; its Value is the definition collection handed to the parser.
            Mco mcosuppliesmgr = McoHelper.GetMcos(MCFamily.EnterpriseMfp).Single(m => m.Name.Equals("Supplies"));
            var MCoCollection = mcosuppliesmgr.Value;
            // SingleOrDefault yields null when the device usage entry is absent, which selects the
            // not-supported reply below, and throws if that key appears twice.
            Mco mco = (from x in mcoResponse.McoResponses.Keys where x.Name == "DeviceUsageCountersForSupplies" select x).SingleOrDefault();
            Mco mco_result = new Mco("Supplies", null, McoType.Complex);
            mco_result.Metadata = new McoMetadata(new Metadata()
            {
                Identifier = new Identifier()
                {
                    relative = true,
                    relativeSpecified = true,
                    Value = "NoIdentifier"
                },
                Category = new Category()
                {
                    relative = true,
                    relativeSpecified = true,
                    Value = "Device.Supplies"
                },
                MCVersion = new MCVersion()
                {
                    Start = "0.0"
                },
                Capability = new Capability()
                {
                    Access = CapabilityAccess.ReadOnly,
                    ValueType = CapabilityValueType.McoCollection
                }
            });
            // marker_updated is always constructed above, so this block always runs; with no
            // marker rows it produces a zero-row array.
            if (marker_updated != null)
            {
                foreach (List<Mco> SubMco1 in marker_updated)
                {
                    // Every pass assigns the same count, so rows ends as the number of marker
                    // rows, e.g. 3 marker rows give a 3 by 4 array.
                    rows = marker_updated.Count();
                }
                suppliesArray = new string[rows, columns];
                // The outer i and j loops run just once because of the breaks below; the inner
                // foreach does the filling, advancing j per value and i per marker row. For rows
                // [a,b,c,d] and [e,f,g,h], row 0 gets a to d and row 1 gets e to h. A row with
                // more than four values raises IndexOutOfRangeException, which Process logs.
                for (int i = 0; i < rows; i++)
                {
                    for (int j = 0; j < columns; j++)
                    {

                        foreach (List<Mco> SubMco1 in marker_updated)
                        {
                            foreach (Mco SubsubMco2 in SubMco1)
                            {
                                // Leading and trailing NUL characters are stripped from the Mco
                                // value itself, so the trimmed text also replaces the value inside
                                // the PrtMarkerSupplies response entry.
                                SubsubMco2.Value = SubsubMco2.Value?.ToString().Trim(Convert.ToChar(0x00));
                                SubsubMco2.Value = SubsubMco2.Value?.ToString().Trim(Convert.ToChar(0x00));
                                suppliesArray[i, j] = SubsubMco2.Value?.ToString();
                                j++;
                            }
                            i++;
                            j = 0;
                        }
                        break;
                    }
                    break;
                }
            }

            // Without the device usage entry there is nothing to parse, so the Supplies result is
            // reported as not supported by firmware and the method returns before any parsing.
            if (mco == null)
            {
                // respond "not supported".
                this.mcoResponse.AddMcoResponse(
                    mco_result,
                    new McoResponseResult()
                    {
                        ResultCode = McoResultCode.McoNotSupported,
                        ResultReason = McoResultReason.NotSupportedByFirmware
                    });
                return;
            }
            else
            {

                if (mco.Value != null)
                {
                    // Get Supplies data from Device usage raw data
                    var docSupplies = this.GetSuppliesTicketFromDeviceUsage(mco.Value.ToString());

                    // nsMgr was built by GetSuppliesTicketFromDeviceUsage just above, so these
                    // queries must follow that call; when it returned null both queries yield null
                    // and no parsing happens.
                    var supplies = docSupplies?.XPathSelectElements(
                        "/supplies:Supplies/supplies:SupplyList/sup:Supply", nsMgr);

                    var agents = docSupplies?.XPathSelectElements(
                        "/supplies:Supplies/supplies:AgentList/sup:Agent", nsMgr);

                    if (supplies != null)
                    {
                        // The same helper handles supplies and agents; only the XPath set differs,
                        // and both calls receive supplyResponse and the same marker table.
                        if (supplies.Any())
                        {
                            // Extract and process Supplies data from xml using helper 'ParseSupplies' function 
                            SuppliesHelper.ParseSupplies(supplies, null, MCoCollection, SuppliesConstants.SupplySubMcosXPaths, nsMgr, supplyResponse, suppliesArray);
                        }
                    }
                    if (agents != null)
                    {
                        if (agents.Any())
                        {
                            // Extract and process Supplies agents data from xml using helper 'ParseSupplies' function 
                            SuppliesHelper.ParseSupplies(agents, null, MCoCollection, SuppliesConstants.AgentSubMcosXPaths, nsMgr, supplyResponse, suppliesArray);
                        }
                    }
                }

                // Check if call was success, in case of error and device usage mco value null then mco.
                var data =
                    this.mcoResponse.McoResponses.FirstOrDefault(kvp => kvp.Key.Name.Equals(mcoName));
                // data is a default pair when no entry is named mcoName, so its Value is null and
                // the check fails. Only a failed request with no usage data copies its code and
                // reason onto the Supplies result and ends early, still removing the usage entry.
                if (data.Value?.ResultCode == McoResultCode.Failed && mco.Value == null)
                {
                    this.mcoResponse.AddMcoResponse(mco_result, new McoResponseResult() { ResultCode = data.Value.ResultCode, ResultReason = data.Value.ResultReason });
                    this.mcoResponse.RemoveMcoResponse(mco);
                    return;
                }

                // Runs before the pages-printed update and before supplyResponse is assigned, so
                // the result carries the adjusted signatures.
                UpdateCartridgeDigitalSignature();
                // Update cartridge pages printed using legacy device usage using marker counters.
                SuppliesHelper.UpdateCartridgePagesPrinted(mcosuppliesmgr, supplyResponse);
                mco_result.Value = supplyResponse;
                // A usage entry with a null value but no failure still reaches here and reports
                // success with whatever supplyResponse holds.
                this.mcoResponse.AddMcoResponse(mco_result, new McoResponseResult() { ResultCode = McoResultCode.Success, ResultReason = McoResultReason.None });

                //remove MCO Device usage
                this.mcoResponse.RemoveMcoResponse(mco);
            }
        }

        /// <summary>
        /// Updates the Cartridge Digital Signature From Consumable Manufacturing Signatures
        /// </summary>
        private void UpdateCartridgeDigitalSignature()
        {
            // Get Cartridgelist under current instance
            foreach (var supply in supplyResponse)
            {
                // Each supply's value is read as its collection of child MCOs, searched below by
                // name.
                Collection<Mco> cartridgeInstanceChildrenMcos = supply.Value as Collection<Mco>;

                // Get ConsumableManufacturingSignature MCO value
                var consumableManufacturingSignature = cartridgeInstanceChildrenMcos.Where(x => x.Name == "ConsumableManufacturingSignature").SingleOrDefault();

                // If value is valid, check for CartridgeDigitalSignature mco to update the value
                if (consumableManufacturingSignature != null && (!consumableManufacturingSignature.Value.Equals("03") && !consumableManufacturingSignature.Value.Equals("3")))
                {
                    // Only reached when a manufacturing signature exists and is neither "03" nor
                    // "3"; for "01" the cartridge signature becomes "01", while "03" leaves it
                    // unchanged.
                    var cartridgeDigitalSignature = cartridgeInstanceChildrenMcos.Where(x => x.Name == "CartridgeDigitalSignature").SingleOrDefault();

                    // Update CartridgeDigitalSignature value
                    if (cartridgeDigitalSignature != null)
                    {
                        cartridgeDigitalSignature.Value = consumableManufacturingSignature.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the supplies ticket from device usage.
        /// </summary>
        /// <param name="deviceUsageValue">The device usage value.</param>
        /// <returns>The XDocument containing the supplies ticket.</returns>
        private XDocument GetSuppliesTicketFromDeviceUsage(string deviceUsageValue)
        {
            XElement docSupplies = null;
            // The outer document is the usage collection XML; the namespace manager reuses the
            // reader's name table and maps ns to the UsageCollection namespace.
            using (XmlReader reader = XmlReader.Create(new StringReader(deviceUsageValue)))
            {
                var documentMco = XDocument.Load(reader);
                this.nsMgr = new XmlNamespaceManager(reader.NameTable);
                this.nsMgr.AddNamespace("ns", "UsageCollection");

                var innerSupplies = documentMco.XPathSelectElement("/ns:UsageCollection/ns:Asset/ns:Result/ns:WsUsage/ns:DeviceSupplies",
                                                                   this.nsMgr);

                if (innerSupplies != null)
                {
                    // The DeviceSupplies element's text content is itself a serialized XML
                    // document with an s-prefixed Envelope, so it is parsed a second time.
                    var docDeviceSupplies = XDocument.Load(new StringReader(innerSupplies.Value));
                    // The s, supplies and sup prefixes used in this method and in ProcessSupplies
                    // resolve through nsMgr, which this helper is given together with the inner
                    // document.
                    SuppliesHelper.CreateNamespaceManagerFromDocument(docDeviceSupplies, this.nsMgr);

                    docSupplies = docDeviceSupplies.XPathSelectElement("/s:Envelope/s:Body/supplies:Supplies",
                                                                       this.nsMgr);
                }
            }

            // Reparsing the Supplies element as its own document makes it the root, which the
            // absolute /supplies:Supplies paths in ProcessSupplies need; a missing or empty
            // element yields null.
            return !string.IsNullOrEmpty(docSupplies?.ToString()) ? XDocument.Load(new StringReader(docSupplies.ToString())) : null;
        }
    }
}
