/*
 * Prepares a supplies request by adding the sub-MCOs it depends on before the request is sent. It
 * looks both sub-MCOs up in the McoHelper catalog for the AllDevices family and changes the
 * inherited mcoRequest in place. The Supplies MCO itself is dropped when its response processor is
 * the EN variant.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using MelteRo;
using EapNetworkLib;
using IXVEVO.JamServices.Libraries.Wpp;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace McoTranslation.CustomProcessors.Supplies
{
    /// <summary>
    /// Helpers to process supply mcos.
    /// </summary>
    public class SuppliesMcoRequestProcessor : McoRequestProcessor
    {
        /// <summary>
        /// Initializes the SuppliesMcoRequestProcessor
        /// </summary>
        /// <param name="mcoRequest">McoRequest to process</param>
        /// <param name="operationType">the operation of request</param>
        public SuppliesMcoRequestProcessor(McoDeviceRequest mcoRequest, RequestOperationType operationType) : base(mcoRequest, operationType)
        {
        }

        /// <summary>
        /// Processes supplies request
        /// </summary>
        /// <returns>true if processing was completed successfully. Otherwise, false.</returns>
        public override bool Process(string mcoName)
        {
            // Single throws unless the catalog holds exactly one MCO with this name.
            var deviceUsageCountersSubMco = McoHelper.GetMcos(MCFamily.AllDevices).Single(m => m.Name.Equals("DeviceUsageCountersForSupplies"));
            // Skips adding the counters sub-MCO when the request already contains it, so it is not
            // listed twice.
            if (!mcoRequest.Mcos.Any(x => x.Name == "DeviceUsageCountersForSupplies"))
            {
                mcoRequest.AddMco(deviceUsageCountersSubMco);
            }

            var prtMarkerSuppliesSubMco = McoHelper.GetMcos(MCFamily.AllDevices).Single(m => m.Name.Equals("PrtMarkerSupplies"));
            // Added with no presence check, unlike the counters sub-MCO.
            mcoRequest.AddMco(prtMarkerSuppliesSubMco);

            // The request must contain a Supplies MCO, because the next line reads from the result
            // without a null check.
            var supplies = mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("Supplies"));
            if (supplies.CustomProcessors.McoResponseProcessorName.Equals("Supplies.SuppliesMcoResponseProcessorForEN"))
            {
                // Only the Supplies entry is removed, and the sub-MCOs added above stay in the
                // request.
                mcoRequest.mcos.Remove(supplies);
            }
            // Returns true whenever no exception was thrown.
            return true;
        }
    }
}
