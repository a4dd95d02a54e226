/*
 * Builds the device request for EnterpriseMfp devices by looking up the
 * McmImpressionsCountsByMediaSize item in that family's catalogue and adding it to the shared
 * request.
 */
using MelteRo;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;
using System;
using System.Linq;


namespace McoTranslation.CustomProcessors.TotalLargeMcmImpressionsCounts
{
    public class TotalLargeMcmCountsMcoRequestProcessorForEN : McoRequestProcessor
    {
        public TotalLargeMcmCountsMcoRequestProcessorForEN(McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base(mcoRequest, operationType)
        {
        }
        public override bool Process(string mcoName)
        {

            // Single throws if the catalogue has no item of this name, or more than one. The
            // mcoName argument is not read, so this item is added whatever was asked for.
            Mco mco = McoHelper.GetMcos(McoCommonLib.MCObjectModel.MCFamily.EnterpriseMfp).Single(m => m.Name.Equals("McmImpressionsCountsByMediaSize"));
            mcoRequest.AddMco(mco);
            return true;
        }
    }



}
