/*
 * Asks the device for impression counts split by auto-sense print mode by adding the
 * ImpressionsCountsByAutoSensePrintMode MCO from the EnterpriseMfp family to the request; Single
 * throws unless exactly one such MCO exists there.
 */
using MelteRo;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;
using System.Linq;

namespace McoTranslation.CustomProcessors.TotalAutoSensePrintModeImpressionsCounts
{
    public class TaspmicMcoRequestProcessor : McoRequestProcessor
    {
        public TaspmicMcoRequestProcessor(McoDeviceRequest mcoRequest, RequestOperationType operationType) : base(mcoRequest, operationType)
        {
        }

        public override bool Process(string mcoName)
        {

            var impressionsCountsByAutoSensePrintMode = McoHelper.GetMcos(MCFamily.EnterpriseMfp).Single(m => m.Name.Equals("ImpressionsCountsByAutoSensePrintMode"));
            mcoRequest.AddMco(impressionsCountsByAutoSensePrintMode);
            return true;
        }
    }
}
