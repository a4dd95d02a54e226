/*
 * Builds the MCO requests for total impressions counts, with one request processor per device
 * family. Each Process ignores its mcoName argument, adds MCOs picked by exact name from a
 * McoHelper family catalog to the shared mcoRequest, and always returns true.
 */
using McoCommonLib.MCObjectModel;
using McoTranslation.CustomProcessors.ImpressionsCountsByMediaSize;
using McoTranslation.Message;
using McoTranslation.Utility;
using System.Linq;

namespace McoTranslation.CustomProcessors.TotalImpressionsCounts
{
    public class TicMcoRequestProcessor: McoRequestProcessor
    {
        public TicMcoRequestProcessor(McoDeviceRequest mcoRequest, MelteRo.RequestOperationType operationType) : base(mcoRequest, operationType)
        {
        }

        public override bool Process(string mcoName)
		{
            // Single throws if the EnterpriseMfp catalog holds no MCO with this exact name, or
            // more than one, so a catalog mismatch surfaces as an exception rather than an empty
            // request.
            Mco microMeteringMco = McoHelper.GetMcos(MCFamily.EnterpriseMfp)
            .Single(m => m.Name.Equals("ImpressionsCountsByMediaSize"));
            mcoRequest.AddMco(microMeteringMco);
            return true;
        }
    }
    
    internal class TicMcoRequestProcessorForFleetAware : McoRequestProcessor
    {
        public TicMcoRequestProcessorForFleetAware(McoDeviceRequest mcoRequest, MelteRo.RequestOperationType operationType) : base(mcoRequest, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            Mco colorMco = McoHelper.GetMcos(MCFamily.EnterpriseLegacyMfp)
            .Single(m => m.Name.Equals("ColourSupport"));
            mcoRequest.AddMco(colorMco);
            // The match ignores case and looks for a substring, so any model name containing
            // DesignJet in any casing also gets the helper MCO.
            if (mcoRequest.ModelName.ToLowerInvariant().Contains("designjet"))
            {
                Mco mco = McoHelper.GetMcos(MCFamily.FleetAwareMfp)
                                 .Single(m => m.Name.Equals("TotalImpressionsCountsHelper"));
                mcoRequest.AddMco(mco);
            }
            return true;
        }
    }

    public class TicMcoRequestProcessorForOZ : McoRequestProcessor
    {
        public TicMcoRequestProcessorForOZ(McoDeviceRequest mcoRequest, MelteRo.RequestOperationType operationType) : base(mcoRequest, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            Mco counterMco = McoHelper.GetMcos(MCFamily.EnterpriseLegacyMfp)
            .Single(m => m.Name.Equals("ImpressionsCountsByMediaSize"));
            // The OZ media-size processor runs on the same request before counterMco is added, so
            // whatever it adds comes ahead of the counter and colour MCOs.
            new IcbmsMcoRequestProcessorForOZ(mcoRequest, operationType).Process
                ("ImpressionsCountsByMediaSize");
            mcoRequest.AddMco(counterMco);

            Mco colorMco = McoHelper.GetMcos(MCFamily.EnterpriseLegacyMfp)
            .Single(m => m.Name.Equals("ColourSupport"));
            mcoRequest.AddMco(colorMco);

            return true;
        }
    }
}
