using System.Linq;
using MelteRo;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;

namespace McoTranslation.CustomProcessors.TotalMCMImpressionsCounts
{
    using static EapNetworkLib.EapLog;
    using System;

    /// <summary>
    /// Asks DistributedEnterpriseInkMfp devices for the media-size counters that the TMCM response
    /// processor sums. The same item is requested whatever mcoName is.
    /// </summary>
    class TmcmicRequestProcessorForDI : McoRequestProcessor
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="mcoRequest"> request for mco operation(s) </param>
        /// <param name="operationType"> The operation type to request to the device. </param>
        public TmcmicRequestProcessorForDI(McoDeviceRequest mcoRequest, RequestOperationType operationType) : base(mcoRequest, operationType)
        {
        }

        /// <summary>
        /// Default process method, it should be implemented if there is a custom request processor.
        /// </summary>
        /// <param name="mcoName"> The MCO name. </param>
        public override bool Process(string mcoName)
        {
            // Single throws if the family has no McmImpressionsCountsByMediaSize item or has more
            // than one. There is no try/catch here.
            Mco mcoItem = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("McmImpressionsCountsByMediaSize"));
            mcoRequest.AddMco(mcoItem);
            return true;
        }
    }
}
