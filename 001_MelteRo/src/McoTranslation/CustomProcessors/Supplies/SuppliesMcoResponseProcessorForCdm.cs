/*
 * Builds the complex "Supplies" MCO in a response from the PrtMarkerSupplies MCO that the request
 * processor filled in. An "HttpAuthFailed" parameter yields a Failed result, and a missing
 * "suppliesValue" parameter yields McoNotSupported. Otherwise the MCO's OID rows are flattened
 * into a string table by CreateSuppliesOidCdm, and SupplierHelperCdm.ParseSuppliesCdm builds the
 * Supplies value from that table and the response. A "Wpp" parameter removes the PrtMarkerSupplies
 * entry before Supplies is added with Success.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MelteRo;
using EapNetworkLib;
using McoCommonLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using MCVersion = McoCommonLib.MCVersion;

namespace McoTranslation.CustomProcessors.Supplies
{
    public class SuppliesMcoResponseProcessorForCdm : McoResponseProcessor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SuppliesMcoResponseProcessorForCdm"/> class.
        /// </summary>
        /// <param name="mcoResponse">The mco response object</param>
        /// <param name="operationType">Type of the operation. Possible values are Get, Set.</param>
        public SuppliesMcoResponseProcessorForCdm(McoDeviceResponse mcoResponse, RequestOperationType operationType) :
            base(mcoResponse, operationType) { }

        /// <summary>
        /// Holds the raw supplies text from the "suppliesValue" parameter; here it is only tested
        /// for null.
        /// </summary>
        private string SuppliesMco;

        public override bool Process(string mcoName)
        {
            object supplyMco = null;
            int numOfSupplies = 0;
            int numOfOidValues = 4;
            // Starts as an empty 0 by 4 table and is replaced by CreateSuppliesOidCdm when OID
            // rows exist.
            string[,] SuppliesHelper = new string[numOfSupplies, numOfOidValues];

            var suppliesOid = mcoResponse.McoResponses.Keys.FirstOrDefault(mco => mco.Name == "PrtMarkerSupplies");
            var supplyOidDictionary = suppliesOid.ParametersDictionary.ToList();

            // Every return path below adds this MCO to the response, each with its own result
            // code.
            var parentMco = (new Mco("Supplies", null, McoType.Complex));
            parentMco.Metadata = new McoMetadata(new Metadata
            {
                Identifier = new Identifier { relative = false, Value = "cdm-path:SupplyPublicCdm:$..suppliesList" },
                Category = new Category { relative = false, relativeSpecified = true, Value = "Device.Supplies" },
                MCVersion = new MCVersion { Start = "0.0" },
                Capability = new Capability
                {
                    Access = CapabilityAccess.ReadOnly,
                    ValueType = CapabilityValueType.McoCollection
                }
            });

            // Authorization failure is checked before any other parameter is read.
            foreach (var entry in supplyOidDictionary)
            {
                if (entry.Key.Equals("HttpAuthFailed"))
                {
                   mcoResponse.AddMcoResponse(parentMco, new McoResponseResult { ResultCode = McoResultCode.Failed, ResultReason = McoResultReason.HttpAuthorizationFailed });
                    return true;
                }
            }

            // A missing key gives a default pair whose Value is null, so SuppliesMco stays null.
            SuppliesMco = supplyOidDictionary.FirstOrDefault(x => x.Key.Equals("suppliesValue")).Value?.ToString();

            if (suppliesOid != null)
            {
                // Both ref arguments are overwritten when the OID value holds rows.
                CreateSuppliesOidCdm(ref numOfSupplies, numOfOidValues, ref SuppliesHelper, suppliesOid);
            }

            // No supplies text was fetched, so Supplies is reported as not supported by the
            // firmware.
            if (SuppliesMco == null)
            {
                mcoResponse.AddMcoResponse(parentMco, new McoResponseResult { ResultCode = McoResultCode.McoNotSupported, ResultReason = McoResultReason.NotSupportedByFirmware });
                return true;
            }

            if (SuppliesMco != null)
            {
                supplyMco = SupplierHelperCdm.ParseSuppliesCdm(mcoName, mcoResponse, SuppliesConstants.SuppliesInfoXpathCdm, SuppliesHelper);
            }

            // A default pair with a null Value comes back when no response matches mcoName, hence
            // the null-conditional access below.
            var responseResult = mcoResponse.McoResponses.FirstOrDefault(kvp => kvp.Key.Name.Equals(mcoName));

            if (responseResult.Value?.ResultCode == McoResultCode.Failed && SuppliesMco == null)
            {
                mcoResponse.AddMcoResponse(parentMco, new McoResponseResult { ResultCode = responseResult.Value.ResultCode, ResultReason = responseResult.Value.ResultReason });
                return false;
            }

            parentMco.Value = supplyMco;

            // "Wpp" is set by the request processor for WPP devices.
            supplyOidDictionary.ToList().ForEach(wppParam =>
            {
                if (wppParam.Key.Equals("Wpp"))
                {
                    mcoResponse.RemoveMcoResponse(suppliesOid);
                }
            });

            mcoResponse.AddMcoResponse(parentMco, new McoResponseResult { ResultCode = McoResultCode.Success, ResultReason = McoResultReason.None });
            return true;
        }

        /// <summary>
        /// Expects the MCO value as a Collection of Lists, one List per supply; anything else
        /// leaves the ref arguments unchanged. PrtMarkerIndex children are dropped and the rest
        /// fill one row each in order. For 2 supplies each with an index and 3 values, the result
        /// is a 2 by 4 table with columns 0 to 2 set and column 3 null.
        /// </summary>
        private static void CreateSuppliesOidCdm(ref int numOfSupplies, int numOfOidValues, ref string[,] SuppliesHelper, Mco suppliesOid)
        {
            var parentOidValues = suppliesOid?.Value as Collection<List<Mco>>;
            if (parentOidValues == null)
            {
                return;
            }

            var mcosWithOutIndex = new Collection<List<Mco>>();

            foreach (var childOidParam in parentOidValues)
            {
                var oidsWithoutIndex = new List<Mco>();
                foreach (var childOid in childOidParam)
                {
                    if (childOid.Name != "PrtMarkerIndex")
                    {
                        oidsWithoutIndex.Add(childOid);
                    }
                }
                mcosWithOutIndex.Add(oidsWithoutIndex);
            }

            if (mcosWithOutIndex != null)
            {
                numOfSupplies = mcosWithOutIndex.Count();
                SuppliesHelper = new string[numOfSupplies, numOfOidValues];
                var suppliesCount = 0;
                var oidsCount = 0;

                if (numOfSupplies > 0 && numOfOidValues > 0)
                {
                    foreach (var supply in mcosWithOutIndex)
                    {
                        foreach (var supplyItems in supply)
                        {
                            // Trim('\0') strips leading and trailing NUL characters from the value
                            // text.
                            SuppliesHelper[suppliesCount, oidsCount] = (supplyItems?.Value.ToString().Trim('\0').Trim('\0')).ToString();
                            oidsCount++;
                        }
                        suppliesCount++;
                        // The column index restarts at 0 for each supply row.
                        oidsCount = 0;
                    }
                }
            }
        }
    }
}
