using System;
using System.Linq;
using EapNetworkLib;
using McoTranslation.Message;
using McoTranslation.Utility;
using MelteRo;
using McoCommonLib.MCObjectModel;

namespace McoTranslation.CustomProcessors.Supplies
{
    /// <summary>
    /// Helpers to process supply mcos.
    /// </summary>
    public class SuppliesMcoRequestProcessorForOz : McoRequestProcessor
    {
        /// <summary>
        /// Initializes the SuppliesMcoRequestProcessorForOz
        /// </summary>
        /// <param name="mcoRequest">McoRequest to process</param>
        /// <param name="operationType">the operation of request</param>
        public SuppliesMcoRequestProcessorForOz(McoDeviceRequest mcoRequest, RequestOperationType operationType) : base(mcoRequest, operationType)
        {
        }

        /// <summary>
        /// Processes supplies request
        /// </summary>
        /// <returns>true if processing was completed successfully. Otherwise, false.</returns>
        public override bool Process(string mcoName)
        {
            var deviceUsageCountersSubMco = McoHelper.GetMcos(MCFamily.AllDevices).Single(m => m.Name.Equals("DeviceUsageCountersForSupplies"));
            // The same guard as the non-Oz processor, so the counters MCO appears at most once
            // from this step.
            if (!mcoRequest.Mcos.Any(x => x.Name == "DeviceUsageCountersForSupplies"))
            {
                mcoRequest.AddMco(deviceUsageCountersSubMco);
            }
            var prtMarkerSuppliesSubMco = McoHelper.GetMcos(MCFamily.AllDevices).Single(m => m.Name.Equals("PrtMarkerSupplies"));
            mcoRequest.AddMco(prtMarkerSuppliesSubMco);

            // This MCO comes from the EnterpriseLegacyMfp family, not AllDevices. Single throws
            // unless that family defines it exactly once.
            var manufacturerSubMco = McoHelper.GetMcos(MCFamily.EnterpriseLegacyMfp).Single(m => m.Name.Equals("ManufacturerSupplies"));
            mcoRequest.AddMco(manufacturerSubMco);           
            // Unlike the non-Oz processor, the Supplies MCO is left in the request here.
            return true;
        }
    }
}
