/*
 * Appends two helper items from the EnterpriseLegacyMfp catalogue to every request:
 * ImpressionsCountsHelper, which carries the raw per-media-size counters, and
 * ImpressionBasedDuplexCountSupported, which picks how duplex counts are combined. The matching
 * response processor reads both, builds the Impressions rows from them and then removes them.
 */
using System;
using System.Linq;
using McoCommonLib.MCObjectModel;
using MelteRo;
using EapNetworkLib;
using McoTranslation.Message;
using McoTranslation.Utility;

namespace McoTranslation.CustomProcessors.ImpressionsCountsByMediaSize
{
    /// <summary>
    /// Impressions Counts By MediaSize Custom Request Processor Class
    /// </summary>
    public class IcbmsMcoRequestProcessorForOZ : McoRequestProcessor
    {
        /// <summary>
        /// IcbmsMcoRequestProcessorForOZ Constructor
        /// </summary>
        /// <param name="mcoRequest">MCO Request</param>
        /// <param name="operationType">Request Operation Type</param>
        public IcbmsMcoRequestProcessorForOZ(McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base(mcoRequest, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            // Single throws if the catalogue holds no item with this name, or more than one. The
            // exception is not caught here.
            Mco mCount = McoHelper.GetMcos(MCFamily.EnterpriseLegacyMfp).Single(m => m.Name.Equals("ImpressionsCountsHelper"));
            mcoRequest.AddMco(mCount);
            
            Mco mDuplex = McoHelper.GetMcos(MCFamily.EnterpriseLegacyMfp).Single(m => m.Name.Equals("ImpressionBasedDuplexCountSupported"));
            mcoRequest.AddMco(mDuplex);
            return true;
        }
    }
}
