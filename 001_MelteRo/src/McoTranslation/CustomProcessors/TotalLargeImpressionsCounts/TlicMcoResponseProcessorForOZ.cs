/*
 * Fills the total large impressions answer for EnterpriseLegacyMfp devices. First the
 * ImpressionsCountsByMediaSize response processor runs on the same response. Then the response
 * entry named by mcoName gets three zeroed sub-items: colour, monochrome and total impressions.
 * The entry is marked successful before the enterprise-legacy helper in ImpressionsCountsMcoHelper
 * finishes it. The sub-item list is edited in place, so the entry and this code share one list.
 */
using MelteRo;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;
using System;
using System.Collections.Generic;
using McoTranslation.CustomProcessors.TotalImpressionsCounts;
using McoTranslation.CustomProcessors.ImpressionsCountsByMediaSize;
using System.Linq;

namespace McoTranslation.CustomProcessors.TotalLargeImpressionsCounts
{
    public class TlicMcoResponseProcessorForOZ : McoResponseProcessor
    {
        public TlicMcoResponseProcessorForOZ(McoDeviceResponse mcoResponse, RequestOperationType operationType)
              : base(mcoResponse, operationType)
        {
        }
        public override bool Process(string mcoName)
        {
            // This must run before the lookup below, so the by-media-size data is already in the
            // shared response when the legacy helper reads it. Its return value is not checked.
            IcbmsMcoResponseProcessorForOZ mcoImpressionsProcessor = new IcbmsMcoResponseProcessorForOZ(mcoResponse, operationType);
            mcoImpressionsProcessor.Process("ImpressionsCountsByMediaSize");
            // Matches on the key's Name. If no entry answers to mcoName, the method skips all the
            // work and still returns true.
            var result = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == mcoName);
            if (result != null)
            {
                // The entry's Value becomes the list of sub-items. When Value is null, a new empty
                // list is created and stored back on the entry, so later additions show up in the
                // response.
                var subMcos = result?.Value as List<Mco>;
                if (result?.Value == null)
                {
                    subMcos = new List<Mco>();
                    if(result != null)
                        result.Value = subMcos;
                }
                
                // Each call either sets an existing sub-item of this name to 0 or appends a new
                // one with 0. The order of the three calls only affects the order in which new
                // items are appended.
                subMcos = ValidateandAssignMCOValue("ImpressionsColorImpressions", ref subMcos,0);

                subMcos = ValidateandAssignMCOValue("ImpressionsMonochromeImpressions", ref subMcos, 0);
                
                subMcos = ValidateandAssignMCOValue("ImpressionsTotalImpressions", ref subMcos, 0);

                // The success code is written before the helper runs, so the helper sees the entry
                // as successful. The helper's result becomes this method's result.
                mcoResponse.UpdateMcoResponse(result, new McoResponseResult { ResultCode = McoResultCode.Success, ResultReason = McoResultReason.None });
                return ImpressionsCountsMcoHelper.TicMcoResponseProcessorForEnterpriseLegacy(mcoName, mcoResponse, operationType);
            }
            return true;
        }
        /// <summary>
        /// Sets the sub-item named McoName to counterValue, or appends one if it is absent, and
        /// returns the same list instance. The list is passed by ref but never replaced.
        /// </summary>
        private List<Mco>ValidateandAssignMCOValue (string McoName,ref List<Mco> subMcos, double counterValue)
        {
            // SingleOrDefault throws if two sub-items share this name. If exactly one matches,
            // only its value changes, and metadata is added only when it has none.
            if (subMcos != null && subMcos.SingleOrDefault(r => r.Name.Equals(McoName)) != null)
            {
                 var impressionsSubMco = subMcos.SingleOrDefault(r => r.Name.Equals(McoName));
                 impressionsSubMco.Value = counterValue;
                if (impressionsSubMco.Metadata == null)
                {
                    impressionsSubMco.Metadata = ReturnValueForItemNotSupported.ReturnMetadata.GetMetaDataForDouble(impressionsSubMco);
                }
            }
            else
            {
                 // New sub-items are Simple Mcos. After the append, every item in the list that
                 // lacks metadata gets double-typed metadata, not only the new one.
                 subMcos.Add(new Mco(McoName, counterValue, McoType.Simple));
                 foreach (Mco responseitem in subMcos)
                 {
                    if (responseitem.Metadata == null)
                    {
                        responseitem.Metadata = ReturnValueForItemNotSupported.ReturnMetadata.GetMetaDataForDouble(responseitem);
                    }
                 }
            }
            return subMcos;
        }
    }
}
