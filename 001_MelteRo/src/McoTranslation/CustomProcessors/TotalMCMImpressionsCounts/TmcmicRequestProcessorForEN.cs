using System.Linq;
using MelteRo;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;

namespace McoTranslation.CustomProcessors.TotalMCMImpressionsCounts
{
    using System;

    /// <summary>
    /// Request for TotalMCM ImpressionsCount
    /// </summary>
    public class TmcmicRequestProcessorForEN : McoRequestProcessor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TmcmicRequestProcessorForEN"/> class.
        /// Constructor
        /// </summary>
        /// <param name="mcoRequest"> request for mco operation(s) </param>
        /// <param name="operationType"> The operation type to request to the device. </param>
        public TmcmicRequestProcessorForEN(McoDeviceRequest mcoRequest, RequestOperationType operationType) : base(mcoRequest, operationType)
        {
        }

        /// <summary>
        /// Default process method, it should be implemented if there is a custom request processor.
        /// </summary>
        /// <param name="mcoName"> The MCO name. </param>
        public override bool Process(string mcoName)
        {
            // Requests McmImpressionsCountsByMediaSize from the EnterpriseMfp family, whatever
            // mcoName is. Single throws if the family has no such item or has more than one, and
            // nothing here catches it.
            Mco mcoItem = McoHelper.GetMcos(MCFamily.EnterpriseMfp).Single(m => m.Name.Equals("McmImpressionsCountsByMediaSize"));
            mcoRequest.AddMco(mcoItem);
            return true;
        }
    }
}
