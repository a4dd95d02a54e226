/*
 * Two request processors add named MCO definitions to the device request held by the base class,
 * and both return true. Each looks up definitions by exact name in a family list from McoHelper
 * and adds them in a fixed order; neither reads the mcoName argument. The first always adds three
 * legacy-family items. The fleet-aware one always adds the colour item and, only for models whose
 * name contains "designjet", also adds a helper from the fleet-aware family.
 */
using MelteRo;
using EapNetworkLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;
using System;
using System.Linq;

namespace McoTranslation.CustomProcessors.A4EquivalentImpressionsCounts
{
    /// <summary>
    /// A4EquivalentImpressionsMcoRequestProcessor
    /// </summary>
    /// <seealso cref="McoTranslation.CustomProcessors.McoRequestProcessor" />
    internal class A4EquivalentImpressionsMcoRequestProcessor : McoRequestProcessor
    {
        public A4EquivalentImpressionsMcoRequestProcessor(McoDeviceRequest mcoRequest, RequestOperationType operationType) : base(mcoRequest, operationType) { }

        public override bool Process(string mcoName)
        {
            // Single throws if the family list has no item of this name or more than one; nothing
            // here catches it, so the exception reaches the caller.
            var ImpressionsCountsMco = McoHelper.GetMcos(MCFamily.EnterpriseLegacyMfp).Single(m => m.Name.Equals("ImpressionsCountsHelper"));
            mcoRequest.AddMco(ImpressionsCountsMco);

            var ImpressionsBasedDuplexSupportedMco = McoHelper.GetMcos(MCFamily.EnterpriseLegacyMfp).Single(m => m.Name.Equals("ImpressionBasedDuplexCountSupported"));
            mcoRequest.AddMco(ImpressionsBasedDuplexSupportedMco);

            var despSupportedColorModeMco = McoHelper.GetMcos(MCFamily.EnterpriseLegacyMfp).Single(m => m.Name.Equals("ColourSupport"));
            mcoRequest.AddMco(despSupportedColorModeMco);

            return true;
        }
    }

    /// <summary>
    /// A4EquivalentImpressionsMcoRequestProcessorForFleetAware
    /// </summary>
    /// <seealso cref="McoTranslation.CustomProcessors.McoRequestProcessor" />
    internal class A4EquivalentImpressionsMcoRequestProcessorForFleetAware : McoRequestProcessor
    {

        public A4EquivalentImpressionsMcoRequestProcessorForFleetAware(McoDeviceRequest mcoRequest, RequestOperationType operationType) : base(mcoRequest, operationType) { }

        public override bool Process(string mcoName)
        {
            var despSupportedColorModeMco = McoHelper.GetMcos(MCFamily.EnterpriseLegacyMfp).Single(m => m.Name.Equals("ColourSupport"));
            mcoRequest.AddMco(despSupportedColorModeMco);
            // The match ignores case and finds the text anywhere in the name, so "DESIGNJET"
            // inside a longer name qualifies; a null ModelName throws here.
            if (mcoRequest.ModelName.ToLowerInvariant().Contains("designjet"))
            {
                // This helper comes from the fleet-aware family list, unlike the colour item
                // above, which comes from the legacy list.
                var impressionsCountMcoforFA = McoHelper.GetMcos(MCFamily.FleetAwareMfp).Single(m => m.Name.Equals("A4EquivalentTotalImpressionsCountsHelper"));
                mcoRequest.AddMco(impressionsCountMcoforFA);
            }
            return true;
        }
    }
}
