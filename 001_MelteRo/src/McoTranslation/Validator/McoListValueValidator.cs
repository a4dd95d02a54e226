/*
 * Validates an Mco whose value is a list of child Mcos. The value must be a List or Collection of
 * Mco, the count must pass the inherited size check, and each child must pass ValidateSubMco. Any
 * failure leaves the result at Failed with ValueNotSupported.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using EapNetworkLib;
using MCObjectModel = McoCommonLib.MCObjectModel;
using McoTranslation.Message;

namespace McoTranslation.Validator
{
    internal class McoListValueValidator : CollectionValueValidator
    {
        private static readonly IEapLogger Log = EapLog.McoTranslationLog;

        public override McoResponseResult Validate(MCObjectModel.Mco mco)
        {
            bool result = true;
            McoResponseResult mcoResponseResult = new McoResponseResult { ResultCode = McoResultCode.Failed, ResultReason = McoResultReason.ValueNotSupported };
            if (mco != null)
            {
                var mcoResponses = mco.Value as List<MCObjectModel.Mco>;
                if (mcoResponses == null)
                {
                    // A Collection is copied into a new List so that the size check and the loop
                    // work on one type. Any other value type fails at once.
                    var mcoResponseCollection = mco.Value as Collection<MCObjectModel.Mco>;
                    if (mcoResponseCollection == null)
                    {
                        return mcoResponseResult;
                    }

                    mcoResponses = new List<MCObjectModel.Mco>();
                    mcoResponses.AddRange(mcoResponseCollection);
                }

                if (!ValidateCollectionSize(mcoResponses, mco.Metadata))
                {
                    return mcoResponseResult;
                }

                // The loop does not stop at the first failure, so snap details from every child
                // are gathered. An empty list that passes the size check succeeds.
                foreach (MCObjectModel.Mco subMco in mcoResponses)
                {
                    McoResponseResult subMcoResult = ValidateSubMco(subMco);
                    // Only child results that carry a SnapDetails entry have their details copied
                    // into this result.
                    if (subMcoResult.ResultDetails?["SnapDetails"] != null)
                    {
                        mcoResponseResult.ResultDetails.Add(subMcoResult.ResultDetails);
                    }

                    if (subMcoResult.ResultCode != McoResultCode.Success)
                    {
                        result = false;
                    }
                }

                if (result)
                {
                    mcoResponseResult.ResultCode = McoResultCode.Success;
                    mcoResponseResult.ResultReason = McoResultReason.None;
                }
            }
            // A null mco also ends here and adds a detail entry with a null value.
            if (mcoResponseResult.ResultCode == McoResultCode.Failed)
            {
                mcoResponseResult.ResultDetails.Add("ValueNotSupported for the value", mco?.Value?.ToString());
                Log.InfoFormat("Validation of mco failed in McoListValueValidator, ValueNotSupported " + mco?.Value?.ToString());
            }

            return mcoResponseResult;
        }
    }
}
